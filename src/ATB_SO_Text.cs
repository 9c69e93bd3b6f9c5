/*
 * Drives floating texts from a pool of ATB_Text_Data. Create takes an instance, sizes it by camera
 * distance and launches it with a randomized velocity. UpdateAll, called each frame, applies
 * gravity, drag and a life-time size curve, then returns and hides texts whose life time runs out.
 * The pool is emptied when the asset is enabled and again by Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "DFH_Text_Data", menuName = "DFH/SO/Text", order = -1)]
public class ATB_SO_Text : ScriptableObject
{
	[Header("VALUES")]

	public Vector3 gravity;

	public AnimationCurve sizeByLifeTimeCurve;
	public AnimationCurve sizeByDistanceCurve;
	public Vector2 sizeRandomness;
	public float sizeMultiplier;

	public float lifeTimeMax;

	[Header("PRESETUP VELOCITY")]

	public Vector2 velocityUP;
	public Vector2 velocitySideways;
	public Vector2 velocityForward;
	public float targetVelocityMultiplier;

	public float velocityDrag;

	[Header("TEXTS")]

	public ATB_FOXPool <ATB_Text_Data> textDataFP;

	private void OnEnable ()
	{
		FOX.Log ("TEXTSO --> ON ENABLE() --> RESETS");

		textDataFP.Empty ();
	}

	public void UpdateAll (float _deltaTime)
	{
		Vector3 camPos = Camera.main.transform.position;

		List <ATB_Text_Data> dataS = textDataFP.activeS;

		// Iterating backward lets Return swap-remove index t without skipping an element.
		for (int t = dataS.Count - 1; t > -1; t--)
		{
			ATB_Text_Data specificData = dataS [t];

			specificData.velocity += gravity * _deltaTime;

			specificData.lifeTime -= _deltaTime;

			specificData.trans.position += specificData.velocity * _deltaTime;

			// The curve is sampled at the seconds remaining, which run from lifeTimeMax down to
			// zero.
			specificData.trans.localScale = Vector3.one * sizeByLifeTimeCurve.Evaluate (specificData.lifeTime) * specificData.sizeMultiplier;
			specificData.trans.rotation = Quaternion.LookRotation (specificData.trans.position - camPos);

			// Raising drag to the frame time makes it a per-second factor, so 0.5 halves velocity
			// over one second.
			specificData.velocity *= Mathf.Pow (velocityDrag, Time.deltaTime);

			if (specificData.lifeTime < 0)
			{
				// RESET DATA
				textDataFP.Return (specificData, t);

				// OFF THE GO
				specificData.go.SetActive (false);
			}
		}
	}

	public void Create (string _text, Vector3 _position, Color _color, Vector3 _velocity)
	{
		ATB_Text_Data textData = textDataFP.Take ();

		Vector3 camPos = Camera.main.transform.position;

		float dist = (camPos - _position).magnitude;
		// Size grows with distance: a multiplier of 0.05 at 10 units with a random factor of 1
		// gives 0.5.
		float newSize = sizeMultiplier * dist * Random.Range (sizeRandomness.x, sizeRandomness.y);

		if (_color == Color.red)
		{
			newSize *= 2;
		}

		// CLAMP
		float newVelocitySizeMultiplier = Mathf.Min (newSize, 1.25f);

		Vector3 newVelocityUP = Vector3.up * Random.Range (velocityUP.x, velocityUP.y) * newVelocitySizeMultiplier;
		Vector3 newVelocitySideways = Vector3.right * Random.Range (velocitySideways.x, velocitySideways.y) * newVelocitySizeMultiplier;
		Vector3 newVelocityForward = Vector3.forward * Random.Range (velocityForward.x, velocityForward.y) * Mathf.Lerp (newVelocitySizeMultiplier, 1, 0.5f);

		Vector3 newVelocityLocal = newVelocityUP + newVelocitySideways + newVelocityForward;

		textData.trans.position = _position;
		textData.trans.rotation = Quaternion.LookRotation (_position - camPos);
		textData.trans.localScale = Vector3.one * newSize;

		textData.sizeMultiplier = newSize;

		// Rotating the local launch vector by the text's look rotation makes up, sideways and
		// forward relative to the camera's view of the text.
		textData.velocity = _velocity * targetVelocityMultiplier + textData.trans.rotation * newVelocityLocal;

		textData.text.text = _text;
		textData.text.color = _color;

		textData.lifeTime = lifeTimeMax;
			
		textData.go.SetActive (true);
	}

	public bool CheckIfNoActive ()
	{
		if (textDataFP.activeS.Count == 0)
		{
			return true;
		}

		return false;
	}

	public void Initialize ()
	{
		// Drops references to destroyed texts, then destroys the remaining ones and clears both
		// lists.
		textDataFP.Cleanup ();
		textDataFP.Empty ();
	}
}
