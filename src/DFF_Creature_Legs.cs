using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Physics movement for a creature, run as a small state machine of delegates in FixedUpdate.
/// </summary>
public class DFF_Creature_Legs: MonoBehaviour
{
	[Header("INPUT")]

	public Vector3 moveInput;
	public bool isSprint;
	public float speedMultiplierFromAnimationEvent;
	public float speedDebug;
	public float velocityDebug;

	[Header("STAMINA")]

	public float staminaCostWalk;
	public float staminaCostSprint;
	public float staminaCostJump;

	// REDUCED MOVEMENT WHEN RUNNING OUT OF STAMINA
	public float staminaReducedMoveThreshold;		// NOT USED HERE
	public float staminaReducedMoveMultiplier;		// NOT USED HERE
	public float staminaReducedMoveLerp;			// NOT USED HERE AS WELL
	public AnimationCurve staminaReducedMoveCurve;

	// OTHER OPTIONS FOR REDUCED MOVEMENT
	public AnimationCurve staminaReducedAnimSpeedCurve;
	public AnimationCurve staminaReducedDamageCurve;

	public float staminaReducedJumpLerp;

	public float speedWalkMultiplier;
	public float speedBackwardsMultiplier;

	[Header("MOVE")]

	public float moveVelocityMax;

	public float fullMass;
	public Vector3 gravity;
	public Vector3 railAxisValues;

	[Header("FRICTION")]

	public float groundFriction;
	public float airFriction;
	public float currentFriction;

	[Header("JUMP")]

	public float jumpMaxVelocity;
	public float jumpVelocity;

	public bool isJump;
	public bool isJumpPressed;
	public bool isJumpState;

	public float jumpNegationMultiplier;
	public float jumpButtonTimeLimit;
	float jumpButtonTime;

	[Header("FEETRAYCAST")]

	public Transform feetRaycastTrans;
	public LayerMask feetRayMask;
	public Vector3 feetPosition;
	public Vector3 groundVelocity;
	public float heightToesOffset;
	public float heightForceMultiplier;

	[Header("LAST COLLISION")]

	public Collider feetLastHitCollider; 
	public Collider bodyLastHitCollider;
	public int collisionCount;

	[Header("LANDING")]

	public AnimationCurve landingVelocityToVolumeCurve;
	public AnimationCurve landingFallDamageCurve;

	[Header("INPUT")]

	public InputActionReference inputActionJump;

	[Header("LINKS")]

	public Rigidbody mainRB;
	public Transform mainTrans;
	public Transform eyeCenter;
	public HAD_Creature creature;

	[Header("EXTERNAL LINKS")]

	public SO_ExternalLinks externalLinks;

	DynamicState stateCurrent;

	Vector3 railAxisMultipliers;

	DynamicState stateOnStart;
	DynamicState stateOnGround;
	DynamicState stateInAir;

	/// <summary>
	/// Jump callbacks are hooked here and removed in OnDestroy so they pair once per object.
	/// </summary>
	private void Awake ()
	{
		feetPosition = mainRB.transform.position;
		feetLastHitCollider = null;
		bodyLastHitCollider = null;
		creature.lastHitCollider = null;
		collisionCount = 0;

		speedMultiplierFromAnimationEvent = 1;

		inputActionJump.action.started += Input_Jump_Started;
		inputActionJump.action.canceled += Input_Jump_Canceled;
	}

	private void Start ()
	{
		railAxisMultipliers = Vector3.one;

		// Delegates are cached once so IsOnGround can compare stateCurrent against the same
		// instance.
		stateOnStart = State_OnStart;
		stateOnGround = State_OnGround;
		stateInAir = State_InAir;

		stateCurrent = stateOnStart;
	}

	private void OnDestroy ()
	{
		inputActionJump.action.started -= Input_Jump_Started;
		inputActionJump.action.canceled -= Input_Jump_Canceled;
	}

	private void OnEnable ()
	{
		inputActionJump.action.Enable ();
	}

	private void OnDisable ()
	{
		inputActionJump.action.Disable ();
	}

	/// <summary>
	/// Started fires once per press, so the hold timer restarts on each new press.
	/// </summary>
	public void Input_Jump_Started (InputAction.CallbackContext _ctx)
	{
		isJump = true;
		jumpButtonTime = 0;

		isJumpPressed = true;
	}

	public void Input_Jump_Canceled (InputAction.CallbackContext _ctx)
	{
		isJump = false;

		isJumpPressed = false;
	}

	private void Update ()
	{
		// STAMINA COST
		float staminaForMove = moveInput == Vector3.zero ? 0 : 1;

		float costPerSecond = isSprint ? staminaCostSprint : staminaCostWalk;

		creature.SpendStamina (staminaForMove * costPerSecond * Time.deltaTime);


		// A press only counts as a jump request for jumpButtonTimeLimit seconds, so a press made
		// just before landing still jumps.
		if (isJump == true)
		{
			jumpButtonTime += Time.deltaTime;

			if (jumpButtonTime > jumpButtonTimeLimit)
			{
				isJump = false;
			}
		}
	}

	private void FixedUpdate ()
	{
		// Order matters: state logic sets feetLastHitCollider before it is copied to the creature,
		// and forces are added before the combined velocity change.
		stateCurrent ();

		// UPDATE CURRENT COLLISION
		SetLastHitCollider ();

		// COMBINED VELOCITY OF ARMS & LEGS
		creature.FixedVelocityChange ();

		// DEBUG VELOCITY
		velocityDebug = mainRB.linearVelocity.magnitude;
	}

	void State_OnStart ()
	{
		stateCurrent = stateOnGround;
	}

	void State_OnGround ()
	{
		// FOR MOVEMENT VS Y VELOCITY FORCE
		float yForceUsed = 0;

		// CHECKING FOR HEIGHT DIFFERENCE BETWEEN ACTUAL POSITION & RAYCAST POSITION

		// ACTUAL HEIGHT
		float actualHeight = mainRB.transform.position.y + eyeCenter.localPosition.y;

		// RAY HEIGHT
		RaycastHit rayHit;

		// FEET POS
		Vector3 rayStart = feetRaycastTrans.position;
		// Ray starts at eye height above the feet so it still finds ground a step above the feet.
		rayStart.y = actualHeight;

		if (Physics.Raycast (rayStart, Vector3.down, out rayHit, eyeCenter.localPosition.y + heightToesOffset, feetRayMask))
		{
			float rayDistance = actualHeight - rayHit.point.y;

			// Positive when the ground is higher than standing height allows, meaning the body has
			// sunk and must be lifted.
			float heightDif = eyeCenter.localPosition.y - rayDistance;

			// GROUND VELOCITY
			if (rayHit.collider.attachedRigidbody != null)
			{
				groundVelocity = rayHit.collider.attachedRigidbody.linearVelocity;
			}
			else if (rayHit.collider.attachedArticulationBody != null)
			{
				groundVelocity = rayHit.collider.attachedArticulationBody.linearVelocity;
			}
			else
			{
				groundVelocity = Vector3.zero;
			}


			// CHECK IF DIFFERENCE IS TOO BIG (MORE THAN ZERO APPARENTLY)
			if (heightDif > 0)
			{
				// GRAVITY EFFECT IF IT'S NOT PERPENDICULAR VS THE GROUND
				float horizontalComponentVel = 0;

				// COMPONENT ADJUST VELOCITY BY DEGREE OF GROUND & VELOCITY COMPONENT
				Vector3 horizontalV = mainRB.linearVelocity - groundVelocity;
				horizontalV.y = 0;

				Quaternion rotV = Quaternion.FromToRotation (Vector3.up, rayHit.normal);

				Vector3 resultantV = rotV * horizontalV;

				if (resultantV.y < 0)
				{
					float heightUpV = horizontalV.magnitude;

					// Moving up a slope, the body needs extra upward speed: horizontal speed times
					// the tangent of the slope angle.
					horizontalComponentVel = heightUpV * Mathf.Tan (Vector3.Angle (horizontalV, resultantV) * Mathf.Deg2Rad);
				}


				// Speed needed to rise heightDif against gravity, v = sqrt(2gh), minus the upward
				// speed already present; never negative.
				float upwardAccel = Mathf.Clamp (Mathf.Sqrt (heightDif * gravity.y * -2) - (mainRB.linearVelocity.y - groundVelocity.y + horizontalComponentVel), 0, 100000);

				mainRB.AddForce ((upwardAccel * heightForceMultiplier) * fullMass * Vector3.up, ForceMode.Impulse);
				// Lift already applied this step is subtracted from the jump later, so lift and
				// jump do not stack.
				yForceUsed = upwardAccel * heightForceMultiplier;
			}



			// STICK TO GROUND STAGE
			feetPosition = rayHit.point;
			feetLastHitCollider = rayHit.collider;
			currentFriction = groundFriction;

			// ARTIFICIALLY MOVE ON THE SLOPE

			// ANGLE BETWEEN UP VECTOR & NORMAL OF GROUND
			float angle = Vector3.Angle (Vector3.up, rayHit.normal);

			// HOW MANY FORCES THAT WE HAVE TO COUNTER
			float normalMag = Mathf.Abs (gravity.y) * Mathf.Cos (angle * Mathf.Deg2Rad);		// OG DOT PRODUCT
			// Sine part of gravity is the pull along the slope, pushed back by railForce.
			float railMag = Mathf.Abs (gravity.y) * Mathf.Sin (angle * Mathf.Deg2Rad);			// ALTERNATIVE DOT PRODUCT (NORMAL X RIGHT)

			// DIRECTION AGAINST SLIDING OFF (UP THE SLOPE)
			Vector3 railDir = Vector3.Cross (Vector3.Cross (rayHit.normal, Vector3.up), rayHit.normal);

			// FINALIZED FORCE COMPENSATING GRAVITY WHEN WALKING ON SLOPE
			Vector3 railForce = fullMass * railMag * Vector3.Scale (railDir, railAxisMultipliers);

			// MOVEMENT CALCULATION

			Vector3 horizontalVelocity = Vector3.ProjectOnPlane (mainRB.linearVelocity - groundVelocity, Vector3.up);

			// CALCULATE CHANGE IN VELOCITY
			Vector3 deltaVelocity = moveVelocityMax * moveInput - horizontalVelocity;
			Vector3 deltaVelocityNormal = Vector3.Scale (deltaVelocity.normalized, railAxisMultipliers);

			// MAX FRICTION POSSIBLE 
			float fric = fullMass * normalMag * currentFriction;

			// worldDeltaMag * mass / dt
			float accMag = (deltaVelocity.magnitude * fullMass) / Time.deltaTime;
			// Per step, never add more than the change needed to reach the target speed, nor more
			// than friction allows.
			float accMagClamped = Mathf.Min (fric, accMag);

			// APPLY FORCE
			mainRB.AddForce ((deltaVelocityNormal * accMagClamped + railForce) * Time.deltaTime, ForceMode.Impulse);
		}
		else
		{
			stateCurrent = stateInAir;

			feetLastHitCollider = null;
			// Without a hit, the jump below uses flat ground as its normal.
			rayHit.normal = Vector3.up;
		}

		// JUMP VIA ALL METHODS AVAILABLE TO THIS COMPONENT
		if (isJump == true)
		{
			// ANGLE TO GROUND TO MAKE JUMP NORMAL
			float angleToGround = 1;

			// GROUND VELOCITY
			Vector3 moveVelocityDirection = mainRB.linearVelocity - groundVelocity;
			moveVelocityDirection.y = 0;
			moveVelocityDirection.Normalize ();

			Quaternion jumpRot = Quaternion.FromToRotation (Vector3.up, rayHit.normal);

			// Rotating the flat move direction onto the ground plane shows whether the body is
			// moving uphill.
			Vector3 resultantVelocity = jumpRot * moveVelocityDirection;

			if (resultantVelocity.y > 0)
			{
				resultantVelocity.y = 0;
				// Uphill, the jump is reduced by the flattened length of that direction, the
				// cosine of the slope.
				angleToGround = resultantVelocity.magnitude;
			}

			// FINDING BASE GROUND LOCATION
			float currentYVelocity = mainRB.linearVelocity.y - groundVelocity.y;

			// Upward speed is capped at jumpMaxVelocity, counting current and lift speed already
			// gained.
			float jumpGoal = Mathf.Max (0, jumpMaxVelocity - currentYVelocity - yForceUsed);

			float useJump = Mathf.Min (jumpVelocity, jumpGoal);

			// REDUCED
			float useReduceJump = Mathf.Lerp (1, creature.GetRelativeStamina (), staminaReducedJumpLerp);

			mainRB.AddForce (useJump * useReduceJump * angleToGround * fullMass * Vector3.up, ForceMode.Impulse);

			isJump = false;
			isJumpState = true;

			stateCurrent = stateInAir;
			feetLastHitCollider = null;

			// STAMINA SPEND FOR JUMP
			creature.SpendStamina (staminaCostJump * useReduceJump);
		}
	}

	void State_InAir ()
	{
		// MOVEMENT CHECK WHILE IN AIR
		// vdelta = vmax*input - vcur 

		Vector3 targetVelocity = Vector3.ProjectOnPlane (mainRB.linearVelocity - groundVelocity, Vector3.up);

		// CALCULATE CHANGE IN VELOCITY
		Vector3 deltaVelocity = moveInput * moveVelocityMax - targetVelocity;
		Vector3 deltaVelocityNormal = Vector3.Scale (deltaVelocity.normalized, railAxisMultipliers);

		// MAX FRICTION POSSIBLE 
		float fric = fullMass * Mathf.Abs (gravity.y) * airFriction;

		// worldDeltaMag * mass / dt
		float accMag = (deltaVelocity.magnitude * fullMass) / Time.deltaTime;
		float accMagClamped = Mathf.Min (fric, accMag);

		// APPLY FORCE
		mainRB.AddForce (accMagClamped * Time.deltaTime * deltaVelocityNormal, ForceMode.Impulse);

		// SYSTEM FOR VARIABLE JUMP HEIGHT
		if (mainRB.linearVelocity.y - groundVelocity.y > 0)
		{
			// Releasing jump while still rising adds extra gravity, which shortens the jump.
			if (isJumpState == true && isJumpPressed == false)
			{
				mainRB.AddForce (gravity.y * jumpNegationMultiplier * fullMass * Time.deltaTime * Vector3.up, ForceMode.Impulse);
			}
		}
		else
		{
			if (isJumpState == true)
			{
				isJumpState = false;
			}

			// ADD CHECK LIKE THE ONE DONE IN ONGROUND
			float actualHeight = mainRB.transform.position.y + eyeCenter.localPosition.y;

			// RAY HEIGHT
			RaycastHit rayHit;

			// FEET POS
			Vector3 rayStart = feetRaycastTrans.position;
			rayStart.y = actualHeight;

			if (Physics.Raycast (rayStart, Vector3.down, out rayHit, eyeCenter.localPosition.y + heightToesOffset, feetRayMask))
			{
				// Lands only once the ground is inside standing height, not just within toe reach,
				// to avoid switching back and forth.
				if (rayHit.distance < eyeCenter.localPosition.y)
				{
					// VELOCITY OF GROUND CALCULATION

					// REMOVE GROUND VELOCITY FOR PROJECTION
					Vector3 projectedVelocity = Vector3.ProjectOnPlane (mainRB.linearVelocity - groundVelocity, rayHit.normal);

					SetVelocity (projectedVelocity, false);

					stateCurrent = stateOnGround;

					feetPosition = rayHit.point;
					feetLastHitCollider = rayHit.collider;
				}
			}
		}
	}

	public void SetLastHitCollider ()
	{
		if (IsOnGround () == true)
		{
			creature.lastHitCollider = feetLastHitCollider;
		}
		else
		{
			creature.lastHitCollider = bodyLastHitCollider;
		}
	}

	private void OnCollisionEnter (Collision _collision)
	{
		collisionCount += 1;

		// Only the first contact is recorded.
		bodyLastHitCollider = _collision.GetContact (0).otherCollider;
	}

	private void OnCollisionExit (Collision _collision)
	{
		collisionCount -= 1;

		// Body collider is cleared only after every overlapping contact has exited.
		if (collisionCount == 0)
		{
			bodyLastHitCollider = null;
		}
	}

	public void SetVelocity (Vector3 _velocity, bool _isResetMoveInput = false)
	{
		mainRB.linearVelocity = _velocity;

		if (_isResetMoveInput == true)
		{
			moveInput = Vector3.zero;
		}
	}

	public bool IsOnGround ()
	{
		if (stateCurrent == stateOnGround)
		{
			return true;
		}

		return false;
	}

	// ****************

	// DATA

	delegate void DynamicState ();
}
