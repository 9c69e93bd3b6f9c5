/*
 * Handles the player's left-click raycast shot on a cooldown, and reports the charge values that
 * HAD_Creature reads to scale attack and block stamina costs.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class HAD_Player_Attack : MonoBehaviour
{
    [Header("DYNAMIC")]
    public float attackPressedTimer;
    public float attackChargedTime;
    public bool isAttackPressed;
    public float blockChargedTime;
    [Header("SETUP")]
    public float attackpressedTimerMax;
    public Vector2 attackChargeMinMax;
    [Header("GUN")]
    public float attackCooldown;
    public LayerMask bulletRayMask;
    public Transform rayStartTrans;
    public float gunDamage;
    public float gunForce;
    public float attackTime = 10;
    [Header("LINKS")]
    public HAD_Creature creature;
    public SO_ExternalLinks externalLinks;

    /// <summary>
    /// attackCooldown counts down until it drops below zero, then snaps to exactly 0 and clears the
    /// Attack animation bool; a shot is allowed only at exactly 0.
    /// </summary>
    void Update()
    {
        if (attackCooldown < 0)
        {
            attackCooldown = 0;
            creature.anim.SetBool("Attack", false);
        }
        else if (attackCooldown > 0)
        {
            attackCooldown -= Time.deltaTime;
        }

        if (Mouse.current.leftButton.wasPressedThisFrame && attackCooldown == 0)
        {
            attackCooldown = attackTime;
            creature.anim.SetBool("Attack", Mouse.current.leftButton.isPressed);

            // Casts up to 100 units along rayStartTrans against bulletRayMask; only a hit on a
            // rigidbody carrying HAD_Creature takes damage, with gunForce pushing along the ray.
            if (Physics.Raycast(rayStartTrans.position, rayStartTrans.forward, out RaycastHit hit, 100, bulletRayMask) && hit.rigidbody != null)
            {
                HAD_Creature hadCreature = hit.rigidbody.GetComponent<HAD_Creature>();

                if (hadCreature != null)
                {
                    hadCreature.TakeDamage(gunDamage, gunForce, rayStartTrans.forward);
                    return;
                }

                FOX.Log("HIT SOMETHING");
            }
        }
    }

    /// <summary>
    /// Gives charge as a 0..1 fraction of attackChargeMinMax.y; only the maximum is used.
    /// </summary>
    public float GetAttackCharge()
    {
        return Mathf.Clamp(attackChargedTime / attackChargeMinMax.y, 0, 1);
    }

    /// <summary>
    /// Block charge is in seconds capped at 1, so one second of charge gives the full block stamina
    /// cost.
    /// </summary>
    public float GetBlockCharge()
    {
        return Mathf.Clamp(blockChargedTime, 0, 1);
    }
}
