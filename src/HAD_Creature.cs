/*
 * Holds the shared health, stamina, melee and impact-damage logic for both the player and enemies,
 * with behaviour switched by isPlayer. Awake registers the creature in the shared SO_ExternalLinks
 * asset, either as the player or in the enemy list, and fills its starting state. AttackInput
 * starts the animation for the current combo stage, and Attack then scores the live targets in
 * range and damages only the best one through its TakeDamage. FixedVelocityChange, called each
 * physics step from a FixedUpdate such as HAD_Enemy_Move's, turns sudden velocity jumps into
 * damage for this creature and for the one it last touched. TakeDamage applies knockback,
 * blocking, stamina cost, health loss and death handling.
 */
using System.Collections.Generic;
using UnityEngine;

public class HAD_Creature : MonoBehaviour
{
    [Header("DYNAMIC")]
    public float hp;
    public float stamina;
    public bool isDead;
    public float massNatural;
    public Vector3 storedVelocity;
    public bool isVelocityChangeIgnoreNext;
    public float velocityChangeIgnoreTimeStart;
    public Collider lastHitCollider;
    public HAD_SO_AnimEventData animationEventData;
    [Header("SETUP")]
    public bool isPlayer;
    public float hpMax;
    public float staminaMax;
    public float staminaRegen;
    public float height;
    [Header("SO")]
    public SO_ItemTemplate attackSO;
    public SO_ItemTemplate blockSO;
    [Header("BLOCK")]
    public bool isBlock;
    [Header("ATTACK")]
    public Animator anim;
    public bool isAttackLocked;
    public int attackStageID;
    public int attackStagePlayingID;
    public string[] attackIDS;
    [Header("VELOCITY CHANGE")]
    public float velocityChangeVelocityThreshold;
    [Header("PLAYER")]
    public DFF_Player player;
    public HAD_Player_Attack playerAttack;
    [Header("ENEMY")]
    public HAD_Enemy_Move enemyMove;
    public SO_DropTable dropTable;
    [Header("INTERNAL LINKS")]
    public Transform mainTrans;
    public Rigidbody mainRB;
    public Collider colMain;
    public Collider colCreature;
    public Collider colDead;
    public GameObject[] disableOnDeathS;
    [Header("LINKS")]
    public SO_ExternalLinks externalLinks;
    public ATB_SO_Text damageTextSO;

    List<HAD_Creature> targetS;

    /// <summary>
    /// externalLinks is a shared asset: the player entry is overwritten by the player that wakes,
    /// and each enemy appends itself to enemieS, which the player's Attack and each enemy's
    /// avoidance later walk.
    /// </summary>
    void Awake()
    {
        if (isPlayer)
        {
            Cursor.lockState = CursorLockMode.Locked;

            externalLinks.player = this;

            externalLinks.mainCam = player.mainCam;
            externalLinks.dragSYS = player.dragSYS;
            externalLinks.inventorySYS = player.inventorySYS;
        }
        else
        {
            externalLinks.enemieS.Add(this);
            // Enemies start their mover here, so Initialize runs once per enemy at Awake.
            enemyMove.Initialize();
        }

        targetS = new List<HAD_Creature>();
        isAttackLocked = false;
        attackStageID = 0;
        // -1 means no stage is playing, so the first AttackInput passes the same-stage check.
        attackStagePlayingID = -1;

        // The mass at start is the reference for impact damage; FixedVelocityChange scales by mass
        // / massNatural, so a body made heavier later both takes and deals more.
        massNatural = mainRB.mass;
        isVelocityChangeIgnoreNext = false;
        velocityChangeIgnoreTimeStart = Time.time;

        hp = hpMax;
        stamina = staminaMax;
        isDead = false;
        storedVelocity = Vector3.zero;
    }

    /// <summary>
    /// Returns true only when an attack animation was started; the checks run in order: mandatory
    /// stamina, block, attack lock, then whether this stage is already playing.
    /// </summary>
    public bool AttackInput()
    {
        SO_ItemTemplate weaponSO = GetWeaponSO();

        if (weaponSO.isAttackStaminaMandatory && stamina < weaponSO.attackStaminaCost)
        {
            return false;
        }

        if (isBlock)
        {
            return false;
        }

        if (isAttackLocked)
        {
            return false;
        }

        // Blocks re-triggering the stage already in progress; it passes again once AttackStageSet
        // moves attackStageID on or AttackLockSet unlocks and resets attackStagePlayingID to -1.
        if (attackStageID == attackStagePlayingID)
        {
            return false;
        }

        // Plays the state named for the current stage with a 0.1 s blend, so attackStageID must be
        // a valid index into attackIDS.
        anim.CrossFade(attackIDS[attackStageID], 0.1f);
        attackStagePlayingID = attackStageID;

        return true;
    }

    public void AttackStageSet(int _id)
    {
        attackStageID = _id;
    }

    /// <summary>
    /// Any nonzero value locks. While blocking the lock is always cleared, and unlocking frees the
    /// current stage to be played again.
    /// </summary>
    public void AttackLockSet(int _isLocked)
    {
        if (isBlock)
        {
            isAttackLocked = false;
            return;
        }

        isAttackLocked = _isLocked != 0;

        if (!isAttackLocked)
        {
            attackStagePlayingID = -1;
        }
    }

    public void SetAnimationData(HAD_SO_AnimEventData _animationEventData)
    {
        animationEventData = _animationEventData;

        if (animationEventData.isSetSpeedMultiplier)
        {
            if (isPlayer)
            {
                player.legs.speedMultiplierFromAnimationEvent = animationEventData.speedMultiplier;
            }
            else
            {
                enemyMove.speedMultiplierFromAnimationEvent = animationEventData.speedMultiplier;
            }
        }
    }

    /// <summary>
    /// Ignored while an attack is locked, so a block cannot cut into a locked swing; a repeat call
    /// with the same value does nothing.
    /// </summary>
    public void SetBlock(bool _isBlock)
    {
        if (isAttackLocked)
        {
            return;
        }

        if (isBlock == _isBlock)
        {
            return;
        }

        isBlock = _isBlock;

        anim.SetBool("Block", _isBlock);

        if (_isBlock)
        {
            anim.SetTrigger("BlockStart");

            // Entering block drops the combo back to stage 0 with nothing playing.
            isAttackLocked = false;

            attackStageID = 0;
            attackStagePlayingID = -1;
        }
    }

    /// <summary>
    /// Players use the main-hand item or, when the hand is empty, the unarmed template; enemies use
    /// attackSO.
    /// </summary>
    public SO_ItemTemplate GetWeaponSO()
    {
        SO_ItemTemplate weaponSO;

        if (isPlayer)
        {
            if (player.inventorySYS.mainHand != null)
            {
                weaponSO = player.inventorySYS.mainHand.itemSO;
            }
            else
            {
                weaponSO = player.inventorySYS.unarmedSO;
            }
        }
        else
        {
            weaponSO = attackSO;
        }

        return weaponSO;
    }

    /// <summary>
    /// Resolves one swing: spends stamina, collects candidates, scores them and damages only the
    /// single best-scoring target.
    /// </summary>
    public void Attack(HAD_SO_AnimEventData _animationEventData = null)
    {
        SO_ItemTemplate weaponSO = GetWeaponSO();

        HAD_Creature targetClosest = null;
        float targetScore = 0;

        float distanceLimitSquared = weaponSO.attackDistanceMax * weaponSO.attackDistanceMax;
        Vector3 attackerPos = mainRB.transform.position;
        Vector3 attackerForward = mainRB.transform.rotation * Vector3.forward;
        attackerForward.y = 0;
        // The player's damage is scaled by a curve over relative stamina; enemies keep a
        // multiplier of 1.
        float staminaDamageMultiplier = 1;
        if (isPlayer)
        {
            staminaDamageMultiplier *= player.legs.staminaReducedDamageCurve.Evaluate(GetRelativeStamina());
        }
        float staminaUsageMultiplier = 1;
        // A first-stage player attack costs less when charged: full charge gives Lerp(1, 0.5, 1) =
        // 0.5, so half the stamina.
        if (isPlayer && attackStageID == 0)
        {
            staminaUsageMultiplier = Mathf.Lerp(1, 0.5f, playerAttack.GetAttackCharge());
        }

        // Stamina is spent even when no target is hit.
        SpendStamina(weaponSO.attackStaminaCost * staminaUsageMultiplier);

        // targetS is a reused scratch list that is cleared at the end of each call, so candidates
        // never carry over to the next swing.
        if (isPlayer)
        {
            for (int i = 0; i < externalLinks.enemieS.Count; i++)
            {
                targetS.Add(externalLinks.enemieS[i]);
            }
        }
        else
        {
            targetS.Add(externalLinks.player);
        }

        // Walks backwards so RemoveAt does not skip entries; distance and angle are measured on
        // the flat XZ plane. Example: attackDistanceMax 2 gives a limit of 4, and a target 1 away
        // at 30° with attackAngleMax 60 scores (1 - 1/4) * (0.5 * 0.5) = 0.1875.
        for (int i = targetS.Count - 1; i > -1; i--)
        {
            if (targetS[i].isDead)
            {
                continue;
            }

            Vector3 attackToTarget = (targetS[i].mainRB.transform.position - attackerPos);
            attackToTarget.y = 0;
            float distanceSquared = attackToTarget.sqrMagnitude;

            if (distanceSquared < distanceLimitSquared)
            {
                float angle = Vector3.Angle(attackerForward, attackToTarget);

                if (angle < weaponSO.attackAngleMax)
                {
                    float angleT = 1 - (angle / weaponSO.attackAngleMax);
                    float score = (1 - (distanceSquared / distanceLimitSquared)) * (angleT * angleT);

                    // Strictly greater, so a score of 0 never wins and a tie keeps the target
                    // found first in this backward walk.
                    if (score > targetScore)
                    {
                        targetClosest = targetS[i];
                        targetScore = score;
                    }
                }
                else
                {
                    targetS.RemoveAt(i);
                }
            }
            else
            {
                targetS.RemoveAt(i);
            }
        }

        if (targetClosest != null)
        {
            Debug.Log("HIT: " + targetClosest.name);
            // The hit direction comes from the animation event in local space and is rotated to
            // world; without event data it is zero, so the knockback impulse is zero.
            Vector3 direction = _animationEventData != null ? _animationEventData.direction : Vector3.zero;
            Vector3 directionWorld = (mainRB.transform.rotation * direction).normalized;
            float damageTotal = weaponSO.attackDamage * staminaDamageMultiplier;
            targetClosest.TakeDamage(damageTotal, weaponSO.attackForceMultiplier, directionWorld);
        }

        targetS.Clear();
    }

    /// <summary>
    /// Uses Time.deltaTime, so it expects one call per frame, and it reads player.legs for the
    /// animation speed curve, so the player link must be set. Holding a block drains stamina per
    /// second, regen refills up to staminaMax, and the player's gauges refresh only while
    /// refilling.
    /// </summary>
    public void UpdateStamina()
    {
        anim.speed = player.legs.staminaReducedAnimSpeedCurve.Evaluate(GetRelativeStamina());

        if (isBlock)
        {
            SpendStamina(blockSO.blockHoldStaminaCost * Time.deltaTime);
        }

        if (stamina < staminaMax)
        {
            stamina += staminaRegen * Time.deltaTime;

            if (stamina > staminaMax)
            {
                stamina = staminaMax;
            }

            if (isPlayer)
            {
                player.UpdateUIGauges();
            }
        }
    }
    /// <summary>
    /// A negative amount adds stamina; the result is clamped to 0..staminaMax either way.
    /// </summary>
    public void SpendStamina(float _staminaLost)
    {
        stamina -= _staminaLost;
        stamina = Mathf.Clamp(stamina, 0, staminaMax);

        if (isPlayer)
        {
            player.UpdateUIGauges();
        }
    }
    /// <summary>
    /// Gives the 0..1 fraction read by the damage, animation speed and block curves.
    /// </summary>
    public float GetRelativeStamina()
    {
        return stamina / staminaMax;
    }

    /// <summary>
    /// Turns a sudden change in velocity between physics steps into damage. Example: stored
    /// velocity zero, new velocity 10 down, mass 2, massNatural 1, threshold 5. Then 10 * 2 = 20
    /// passes the threshold, totalImpact is 20, the adjusted value is 20 / 1 - 5 = 15, and that is
    /// multiplied by the curve value at 15.
    /// </summary>
    public void FixedVelocityChange()
    {
        Vector3 velocityAcceleration = mainRB.linearVelocity - storedVelocity;
        float velocityMagnitude = velocityAcceleration.magnitude;
        // Stored before any early return so the next step always compares against this one.
        storedVelocity = mainRB.linearVelocity;

        if (velocityMagnitude * (mainRB.mass / massNatural) < velocityChangeVelocityThreshold)
        {
            return;
        }

        // A knockback from TakeDamage sets this flag, and the first large change within
        // velocityChangeIgnoreTimeMax afterwards is skipped so the creature is not also hurt by
        // its own knockback. The flag clears on the first large change whether or not it falls
        // inside the window.
        if (isVelocityChangeIgnoreNext)
        {
            isVelocityChangeIgnoreNext = false;

            if ((Time.time - velocityChangeIgnoreTimeStart) < externalLinks.velocityChangeIgnoreTimeMax)
            {
                FOX.Log("IGNORE VELOCITY CHANGE", Color.cyan);
                return;
            }
        }

        float totalImpact = velocityMagnitude * mainRB.mass;
        float velocityChangeVelocityAdjusted = totalImpact / massNatural - velocityChangeVelocityThreshold;
        velocityChangeVelocityAdjusted *= externalLinks.velocityChangeVelocityMultiplierCurve.Evaluate(velocityChangeVelocityAdjusted);
        FOX.Log($"VELOCITY CHANGE VELOCITY: {name} --> {velocityChangeVelocityAdjusted:F2} | vel: {velocityMagnitude:F2} | Imp: {totalImpact:F2} | Adj: {externalLinks.velocityChangeVelocityMultiplierCurve.Evaluate(velocityChangeVelocityAdjusted):F2}", Color.red);

        // Impact damage is unblockable and adds no force.
        TakeDamage(velocityChangeVelocityAdjusted, 0, Vector3.zero, false);

        // The body last touched takes damage from the same total impact, scaled by its own natural
        // mass and threshold; the creature is found on the rigidbody or through the
        // DFF_Creature_Legs on it.
        if (lastHitCollider != null && lastHitCollider.attachedRigidbody != null)
        {
            HAD_Creature lastHitCreature = lastHitCollider.attachedRigidbody.GetComponent<HAD_Creature>();

            if (lastHitCreature == null)
            {
                lastHitCreature = lastHitCollider.attachedRigidbody.GetComponent<DFF_Creature_Legs>().creature;
            }

            if (lastHitCreature != null)
            {
                float lastHitDamage = totalImpact / lastHitCreature.massNatural - lastHitCreature.velocityChangeVelocityThreshold;
                lastHitDamage *= externalLinks.velocityChangeVelocityMultiplierCurve.Evaluate(lastHitDamage);
                FOX.Log($"VELOCITY CHANGE DAMAGE TO HIT: {lastHitCreature.name} --> {lastHitDamage:F2}", Color.purple);
                lastHitCreature.TakeDamage(lastHitDamage, 0, Vector3.zero, false);
            }
        }
    }

    /// <summary>
    /// Blockable by default; impact damage passes false.
    /// </summary>
    public void TakeDamage(float _damage, float _forceMultiplier, Vector3 _attackDirection, bool _isBlockable = true)
    {
        if (isDead)
        {
            return;
        }

        float relativeStamina = GetRelativeStamina();

        float damageTotal = _damage;

        float keepForce = damageTotal * _forceMultiplier;

        // Knockback is damage times the force multiplier, and any positive impulse arms the
        // velocity-change ignore window first.
        if (keepForce > 0)
        {
            isVelocityChangeIgnoreNext = true;
            velocityChangeIgnoreTimeStart = Time.time;

            mainRB.AddForce(keepForce * _attackDirection, ForceMode.Impulse);
        }

        // Blocking absorbs at most blockMax scaled by relative stamina, and at most the stamina
        // left divided by the cost multiplier. Example: damage 30, blockMax 20 with multiplier 1
        // at half stamina caps at 10; stamina 50 with cost multiplier 2 caps at 25. So 10 is
        // blocked, 20 gets through, and the block costs 10 * 2 * timing multiplier in stamina.
        if (isBlock)
        {
            if (_isBlockable)
            {
                float blocked = Mathf.Min(damageTotal, blockSO.blockMax * blockSO.blockMaxMultiplier * relativeStamina);
                blocked = Mathf.Min(stamina / blockSO.blockStaminaCostMultiplier, blocked);
                damageTotal -= blocked;

                float blockTimingMultiplier = 1;

                if (isPlayer)
                {
                    // For the player the block's stamina cost scales with block charge from 0 to
                    // 1, so a block at zero charge costs nothing; enemies pay the full cost.
                    blockTimingMultiplier = Mathf.Lerp(0, 1, playerAttack.GetBlockCharge());
                }

                FOX.Log($"BLOCK CHARGE: {blockTimingMultiplier:F2} | {(isPlayer ? playerAttack.GetBlockCharge() : 1):F2} ");
                SpendStamina(blocked * blockSO.blockStaminaCostMultiplier * blockTimingMultiplier);
                anim.SetTrigger("BlockHit");
            }
        }

        // Truncates toward zero, so 0.9 becomes 0 and the hit is dropped: no health loss, no
        // damage text and no ReactionHit.
        damageTotal = (int)damageTotal;

        if (damageTotal < 1)
        {
            return;
        }

        hp -= damageTotal;
        if (hp < 0) { hp = 0; }

        damageTextSO.Create(damageTotal.ToString(), mainRB.transform.position + Vector3.up * height, isPlayer ? Color.red : Color.white, mainRB.linearVelocity);

        if (isPlayer)
        {
            player.UpdateUIGauges();
            player.SetupHitEffect();
        }

        if (hp <= 0)
        {
            Debug.Log("DEATH: " + name);

            isDead = true;

            // Player death resets the shared links and schedules Restart on cabAIGM after
            // deathTimeLenth seconds.
            if (isPlayer)
            {
                externalLinks.Reset();
                externalLinks.cabAIGM.Invoke("Restart", externalLinks.cabAIGM.deathTimeLenth);
            }
            else
            {
                // Enemy death swaps the live colliders for the dead one and counts the kill; the
                // enemy stays in enemieS flagged by isDead, which the target and avoidance loops
                // skip.
                anim.SetTrigger("Death");
                enemyMove.OnDeath();
                colMain.gameObject.SetActive(false);
                colCreature.gameObject.SetActive(false);

                for (int i = 0; i < disableOnDeathS.Length; i++)
                {
                    disableOnDeathS[i].SetActive(false);
                }

                colDead.gameObject.SetActive(true);

                externalLinks.cabAIGM.deathCount++;
            }
        }

        // Enemies play the hit reaction on every hit that deals at least 1, including the killing
        // one.
        if (!isPlayer)
        {
            anim.SetTrigger("ReactionHit");
        }
    }

    /// <summary>
    /// Drops loot from dropTable at head height.
    /// </summary>
    public void FinalDeath()
    {
        FOX.Log("FINAL DEATH", Color.red);
        dropTable.Drop(mainRB.transform.position + Vector3.up * height);
    }
}
