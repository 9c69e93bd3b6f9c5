/*
 * Runs the player's frame. It first advances damage texts, stamina and the hit flash. It then
 * either updates the inventory and drag systems or looks for a pickup in view. Last, it turns
 * mouse motion into camera yaw and pitch, and WASD keys into a camera-relative move vector handed
 * to the legs.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class DFF_Player : MonoBehaviour
{
	[Header("CAMERA")]

	public Transform mainTrans;
	public Camera mainCam;
	public Transform headTargetTrans;

	public Vector2 cameraRotXY;
	public Vector2 cameraDeltaMultiplierXY;
	public Vector2 cameraRotDirMultiplierXY;
	public Vector2 cameraRotYMinMax;

	[Header("UI")]

	public Transform uiHPTrans;
	public Transform uiStaminaTrans;

	public GameObject uiAimDotGO;
	public GameObject uiPickupTextGO;

	[Header("HIT EFFECT")]

	public SpriteRenderer[] hitEffectRendS;
	public float[] hitEffectPowerS;
	public bool isHitEffectOn;

	[Header("INTERNAL LINKS")]

	public HAD_Creature creature;
	public ATB_DragSYS dragSYS;
	public ATB_InventorySYS inventorySYS;

	[Header("LINKS")]

	public SO_ExternalLinks externalLinks;
	public DFF_Creature_Legs legs;

	public void Awake ()
	{
		creature.damageTextSO.Initialize ();

		inventorySYS.Initialize ();

		// CAMERA ROT FIX
		cameraRotXY.x = mainTrans.parent.eulerAngles.y;
		FOX.Log (string.Format ("CAMERA ROT X: {0:F2}", cameraRotXY.x), Color.cyan);

		// EFFECTS
		isHitEffectOn = false;
	}

	public void UpdateUIGauges ()
	{
		// HP
		Vector3 scale = uiHPTrans.localScale;
		// Bars show a fraction through X scale: hp 30 of hpMax 120 gives 0.25.
		scale.x = creature.hp / creature.hpMax;

		uiHPTrans.localScale = scale;

		// STAMINA
		scale.x = creature.stamina / creature.staminaMax;

		// The vector was read from the HP bar, so the stamina bar also takes the HP bar's Y and Z
		// scale.
		uiStaminaTrans.localScale = scale;
	}

	public void SetupHitEffect ()
	{
		isHitEffectOn = true;

		// The two layer alphas split one random amount and sum to 1, for example 0.7 and 0.3.
		float power = Random.Range (0f, 1f);
		hitEffectPowerS [0] = power;
		hitEffectPowerS [1] = 1 - power;

		// TRANSPARENCY A DIFFERENT CURVE EFFECT
		for (int t = 0; t < hitEffectRendS.Length; t++)
		{
			Color color = hitEffectRendS [t].color;
			// Both arrays are indexed by renderer, so hitEffectPowerS needs at least as many
			// entries as hitEffectRendS.
			color.a = hitEffectPowerS [t];
			hitEffectRendS [t].color = color;
		}
	}

	public void UpdateHitEffect ()
	{
		if (isHitEffectOn == false)
		{
			return;
		}

		// FADE OF HIT EFFECT
		if (hitEffectPowerS [0] > 0 || hitEffectPowerS [1] > 0)
		{
			// Both fade at one unit per second. With 0.7 and 0.3, the second is clear after 0.3 s
			// and the first after 0.7 s, and the next frame zeroes both and stops.
			hitEffectPowerS [0] -= Time.deltaTime;
			hitEffectPowerS [1] -= Time.deltaTime;
		}
		else
		{
			hitEffectPowerS [0] = 0;
			hitEffectPowerS [1] = 0;

			isHitEffectOn = false;
		}

		// TRANSPARENCY A DIFFERENT CURVE EFFECT
		for (int t = 0; t < hitEffectRendS.Length; t++)
		{
			Color color = hitEffectRendS [t].color;
			// Clamping hides the negative values left by the last decrement.
			color.a = Mathf.Clamp01 (hitEffectPowerS [t]);
			hitEffectRendS [t].color = color;
		}
	}

	public void Update ()
	{
		// INDIVIDUAL HIT EFFECT
		creature.damageTextSO.UpdateAll (Time.deltaTime);

		// UPDATE STAMINA
		creature.UpdateStamina ();

		// UPDATE HIT EFFECT
		UpdateHitEffect ();

		#region MOVEMENT INPUTS

		// MODE SWITCHES
		if (externalLinks.isInventorySYSActive == true)
		{
			dragSYS.UpdateDrag ();

			inventorySYS.UpdateInventorySYS ();
		}
		else
		{
			// ACTUAL INTERACTION IN CAST AREA
			ATB_Pickup currentPickup = null;
			RaycastHit rayHit;

			if (Physics.SphereCast (mainCam.transform.position, externalLinks.pickupRayRadius, mainCam.transform.forward, out rayHit, externalLinks.pickupRayDistance, externalLinks.pickupLayerMask))
			{
				// The component is looked up on the hit's Rigidbody object, not on the collider.
				currentPickup = rayHit.rigidbody.GetComponent <ATB_Pickup> ();

				if (currentPickup != null)
				{
					float dist = (currentPickup.centerMarker.position - mainCam.transform.position).magnitude;

					// Distance is measured to the pickup's centerMarker against pickupDistance, so
					// a cast hit can still be rejected.
					if (dist > externalLinks.pickupDistance)
					{
						currentPickup = null;
					}
				}
			}

			if (currentPickup != null)
			{
				uiPickupTextGO.SetActive (true);

				if (Keyboard.current.fKey.wasPressedThisFrame == true)
				{
					inventorySYS.Pickup (currentPickup);
				}
			}
			else
			{
				uiPickupTextGO.SetActive (false);
			}
		}

		// CAMERA MOVEMENT
		float saturateMultiplier = externalLinks.isInventorySYSActive == true ? externalLinks.inventoryCameraRotMultiplier : 1;

		// Mouse motion is scaled by inventoryCameraRotMultiplier while the inventory is open, and
		// by 1 otherwise.
		Vector2 deltaCameraRotXY = Mouse.current.delta.ReadValue () * 0.007f * saturateMultiplier;

		cameraRotXY.x += deltaCameraRotXY.x * cameraDeltaMultiplierXY.x * cameraRotDirMultiplierXY.x;
		cameraRotXY.y += deltaCameraRotXY.y * cameraDeltaMultiplierXY.y * cameraRotDirMultiplierXY.y;

		cameraRotXY.y = Mathf.Clamp (cameraRotXY.y, cameraRotYMinMax.x, cameraRotYMinMax.y);

		Quaternion camRotationX = Quaternion.AngleAxis (cameraRotXY.x, Vector3.up);
		Quaternion camRotationY = Quaternion.AngleAxis (cameraRotXY.y, Vector3.right);

		// Yaw is applied before pitch, so pitch tilts about the camera's own right axis.
		mainTrans.rotation = camRotationX * camRotationY;

		legs.mainTrans.rotation = camRotationX;

		mainTrans.position = headTargetTrans.position;

		// LEGS ROTATION TO CAMERA FORWARD
		Quaternion newRot = Quaternion.Euler (0, 0, -mainTrans.rotation.eulerAngles.y);


		// MOVEMENT INPUTS
		legs.isSprint = Keyboard.current.shiftKey.isPressed;

		Vector2 move = Vector2.zero;

		if (Keyboard.current.wKey.isPressed == true)
		{
			move += Vector2.up;
		}

		if (Keyboard.current.aKey.isPressed == true)
		{
			move += Vector2.left;
		}

		if (Keyboard.current.dKey.isPressed == true)
		{
			move += Vector2.right;
		}

		if (Keyboard.current.sKey.isPressed == true)
		{
			move += Vector2.down;
		}

		// DIRECTION CONSTRAINTS
		float forwardAngle = Vector2.Angle (Vector2.up, move);
		// Caps length by angle from forward. With speedBackwardsMultiplier 0.5, forward allows 1,
		// sideways 0.75 and backward 0.5, and a W+A diagonal of length 1.41 is cut to 0.875.
		move = Vector2.ClampMagnitude (move, 1 - (forwardAngle * ((1 - legs.speedBackwardsMultiplier) / 180)));


		// ADJUST SPEED FROM X STAMINA
		if (legs.isSprint == true)
		{
			// Sprint speed falls off with relative stamina through staminaReducedMoveCurve.
			move *= legs.staminaReducedMoveCurve.Evaluate (creature.GetRelativeStamina ());
		}

		// SPEED LIMITER FOR FACING TO THE SIDE OR FORWARD
		float animMultiplier = legs.speedMultiplierFromAnimationEvent;

		if (legs.isSprint == false)
		{
			// Walking caps the animation-event speed at speedWalkMultiplier.
			animMultiplier = Mathf.Min (animMultiplier, legs.speedWalkMultiplier);
		}

		move *= animMultiplier;

		legs.speedDebug = (int)(move.magnitude * 100) * 0.01f;

		// ACTUAL RELAY TO THE RIGIDBODY AFTERWARDS
		move = newRot * move;
		// newRot turned the key vector by minus the camera yaw about Z. Mapping its x,y to world
		// x,z makes W move along the camera's horizontal forward, so yaw 90 sends (0,1) to
		// (1,0,0).
		legs.moveInput = new Vector3 (move.x, 0, move.y);
		#endregion
	}
}
