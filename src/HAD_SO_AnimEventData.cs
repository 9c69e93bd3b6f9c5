using UnityEngine;

/// <summary>
/// Data that an animation event hands to HAD_Creature.Attack and SetAnimationData.
/// </summary>
[CreateAssetMenu(fileName = "HAD_SO_AnimEventData", menuName = "DFH/SO/AnimEventData", order = -1)]
public class HAD_SO_AnimEventData : ScriptableObject {
    [Header("SPEED")]
    public bool isSetSpeedMultiplier;
    public float speedMultiplier;

    [Header("HIT")]
    public Vector3 direction; // Local to the attacker
}
