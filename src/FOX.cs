using UnityEngine;

public static class FOX
{
	public static Color Default0 = new Color (0.4f, 0.4f, 0.4f);
	public static Color Default1 = new Color (0.7f, 0.7f, 0.7f);
	public static Color Default2 = new Color (1.0f, 1.0f, 1.0f);
	public static Color ColorDefaultOld = new Color (0.0f, 1.0f, 1.0f);

	public static Color Orange = new Color (1.0f, 0.66f, 0);
	public static Color DarkGray = new Color (0.3f, 0.3f, 0.3f);

	/// <summary>
	/// Scales how far a ratio is from 1 by _percentage, symmetric for ratios below 1: front 1, back
	/// 4, 50% gives 1/(3*0.5+1) = 0.4.
	/// </summary>
	public static float RelativeMultiplier (float _front, float _back, float _percentage)
	{
		float mult = _front / _back;

		// MULTIPLIER IS LESS THAN ONE
		if (mult < 1)
		{
			// Below one, the inverse is scaled so that halving and doubling are treated alike.
			return 1 / (((1 / mult) - 1) * _percentage + 1);
		}
		// MULTIPLIER IS GREATER THAN ONE
		else
		{
			return ((mult - 1) * _percentage) + 1;
		}
	}

	// TOOL METHODS
	public static int RollDice (int _d)
	{
		return Random.Range (1, _d + 1);
	}

	#region DEBUG STATIC METHODS

	/// <summary>
	/// Wraps text in a rich-text color tag for the Unity console.
	/// </summary>
	public static void Log (string _text, Color _color)
	{
		string code = ColorUtility.ToHtmlStringRGB (_color);

		Debug.Log ("<color=#" + code + ">" + _text + "</color>");
	}

	public static void Log (string _text)
	{
		string code = ColorUtility.ToHtmlStringRGB (Default0);

		Debug.Log ("<color=#" + code + ">" + _text + "</color>");
	}

	public static void Error (string _text, Color _color)
	{
		string code = ColorUtility.ToHtmlStringRGB (_color);

		Debug.LogError ("<color=#" + code + ">" + _text + "</color>");
	}

	#endregion

	/// <summary>
	/// Interpolates on a log scale: from 100 to 1 at 0.5 gives 10; both values must be non-zero
	/// with the same sign.
	/// </summary>
	static public float LogLerp (float _from, float _to, float _lerpValue)
	{
		return Mathf.Pow (10, Mathf.Log10 (_from / _to) * (1 - _lerpValue)) * _to;
	}


	// SERIALIZED STRUCTS AND ENUMS

	#region STATS - ELEMENTS

	public enum StatType
	{
		STR,		// STRENGTH => PHYSICAL ATTACK MULTIPLIER
		HIT,		// HIT RATE ⇒ PHYSICAL ACCURACY & DODGE MULTIPLIER
		DEF,        // DEFENCE => PHYSICAL DEFENCE MULTIPLIER
		CON,        // CONSTITUTION => HP MULTIPLIER

		POW,        // POWER => MAGICAL ATTACK MULTIPLIER
		INT,        // INTELLIGENCE => MAGICAL ACCURACY & DODGE MULTIPLIER
		FOC,        // FOCUS => MAGICAL DEFENCE MULTIPLIER
		RES,        // RESIST => STATUS ATTACK / DEFENCE MULTIPLIER

		DEX,		// DEXTERITY => ACTION SPEED MULTIPLIER
		PER,        // PERCEPTION => CRITICAL HIT MULTIPLIER
		SPD,        // SPEED => TURN DELAY MULTIPLIER

		None
	}

	public enum SecondaryStatType
	{
		Name,
		Level,

		XPMin,
		XPMax,

		HPMin,
		HPMax,

		StaminaMin,
		StaminaMax,

		Size,

		ArmorMin,
		ArmorMax,
	}

	public enum ElementType
	{
		// PHYSICAL
		Crush,      // GREY
		Slash,      // BLACK
		Impale,     // BROWN/RUST

		// MAGIC
		Red,        // FIRE
		Blue,       // WATER
		Green,      // PLANT
		White,      // LIGHT
		Black,      // DARK

		// SPECIAL
		Chaos,		// MULTI-ELEMENTAL HOLY
	}
	#endregion

	// STRUCT

	#region BATTLE STRUCTS

	// DAMAGE EFFECT
	[System.Serializable]
	public struct DamageEffect
	{
		public ElementType element;
		public StatType baseStat;
		public float damageMultiplier;
		public float damage;
	}

	// RESISTANCE
	[System.Serializable]
	public struct Resistance
	{
		public ElementType element;
		public float reduction;
		public float multiplier;
	}

	// BLOCK - THE STAT MODIFIER AS PART OF THE MODEL BLOCK CLASS
	[System.Serializable]
	public struct BlockStatModifier
	{
		public StatType statType;
		public float value;
	}

	#endregion
}
