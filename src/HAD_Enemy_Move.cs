/*
 * Drives an enemy's movement as a small state machine run from Update. Off waits for the player to
 * come within an activation distance, Idle wanders and switches to Combat when the player is near,
 * and Combat faces the player, keeps a fight distance and triggers attacks on a random timer. Each
 * state builds movementStick, adds separation from other live enemies and random drift, then
 * smooths it into smoothedMovementStick, which FixedUpdate applies with Rigidbody.Move while
 * damping horizontal velocity. Collision callbacks track touching colliders so the creature's
 * impact damage can reach the last one hit, and Initialize, called from HAD_Creature.Awake, must
 * run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class HAD_Enemy_Move : MonoBehaviour
{
    public enum MoveState
    {
        Off = 0,
        Idle = 1,
        Guard = 2,
        Patrol = 3,
        Combat = 4,
    }

    [Header("DYNAMIC")]
    public bool isSprint;
    public Vector3 movementStick;
    public Vector3 smoothedMovementStick;
    public Vector3 movementEnemyAvoidance;
    public float speedMultiplierFromAnimationEvent;
    public float enemyAvoidanceRange;
    public Vector3 moveRandomDirection;
    public float moveTypeChangeTime;
    public bool isMoveRandomStop;
    public MoveState moveState;
    public MoveState moveStateStored;
    public bool isMoveEnemyAvoidanceActive;
    public bool isMoveEnemyAvoidanceIgnored;
    public Vector3 moveIdleStartPos;
    public float moveAggroDistanceEnter;
    public float moveAggroDistanceExit;
    [Header("LAST COLLISION")]
    public Collider feetLastHitCollider;
    public List<Collider> bodyLastHitColliderS;
    public int collisionCount;
    [Header("ATTACK")]
    public float attackTimer;
    public Vector2 attackTimerMinMax;
    [Header("SETUP")]
    public float speedWalk;
    public float speedSprint;
    public float jumpForce;
    public float frictionLerp;
    public float rotationLerp;
    [Header("MOVEMENT")]
    public Vector2 fightDistanceMinMax;
    public Vector2 enemyAvoidanceRangeMinMax;
    [Range(0, 1)]
    public float moveRandomness;
    public Vector2 moveTypeChangeCooldownMinMax;
    public float moveRandomDirectionMultiplier;
    [Range(0, 1)]
    public float moveRandomStop;
    public float smoothedMovementStickLerp;
    public float moveAnimationSpeedMultiplier;
    [Header("LINKS")]
    public HAD_Creature creature;
    public Rigidbody rb;
    public Transform mainTrans;
    public Animator anim;
    public SO_ExternalLinks externalLinks;

    /// <summary>
    /// Resets runtime state. The first attack waits a random 0 to attackTimerMinMax.x seconds, the
    /// avoidance range is rolled once per enemy, and the current position is stored as the idle
    /// start.
    /// </summary>
    public void Initialize()
    {
        speedMultiplierFromAnimationEvent = 1;
        attackTimer = Random.Range(0, attackTimerMinMax.x);
        feetLastHitCollider = null;
        bodyLastHitColliderS = new List<Collider>();
        creature.lastHitCollider = null;
        collisionCount = 0;

        enemyAvoidanceRange = Random.Range(enemyAvoidanceRangeMinMax.x, enemyAvoidanceRangeMinMax.y);

        moveRandomDirection = Vector3.zero;
        isMoveRandomStop = false;
        moveIdleStartPos = mainTrans.position;
    }

    private void MoveStateCombat()
    {
        //PLAYER
        Vector3 toPlayer = externalLinks.player.mainRB.transform.position - rb.transform.position;
        Vector3 toPlayerXZ = toPlayer;
        toPlayerXZ.y = 0;
        toPlayerXZ.Normalize();
        float toPlayerDistance = toPlayer.magnitude;
        // Tilts the look target up or down by half the height difference, fading out by 2 units
        // away; at distance 0.5 the factor is 1 - 0.25 = 0.75.
        float heightDifferenceBonus = (1 - Mathf.Clamp01(toPlayerDistance * 0.5f)) * ((externalLinks.player.height - creature.height) * 0.5f);
        rb.rotation = Quaternion.Lerp(rb.rotation, Quaternion.LookRotation(toPlayerXZ + (Vector3.up * heightDifferenceBonus)), rotationLerp * Time.deltaTime);

        float moveMain = 1;

        // Chooses to approach, retreat or hold. With fightDistanceMinMax (1.5, 3), a distance of
        // 3.4 gives 0.4 forward, ramping to full speed one unit beyond the range. A distance of
        // 0.75 gives -(0.75 / 1.5) = -0.5, backing off, and anything in between gives 0.
        if (toPlayerDistance > fightDistanceMinMax.y)
        {
            moveMain = Mathf.Clamp01(toPlayerDistance - fightDistanceMinMax.y);
        }
        else if (toPlayerDistance < fightDistanceMinMax.x)
        {
            moveMain = Mathf.Clamp01((fightDistanceMinMax.x - toPlayerDistance) / (fightDistanceMinMax.x)) * -1;
        }
        else
        {
            moveMain = 0;
        }

        movementStick = toPlayerXZ * moveMain;



        //MOVE
        UpdateEnemyAvoidance();



        //MOVE RANDOM
        UpdateMoveRandom();


        // Animation events can slow or stop movement through this multiplier, which
        // HAD_Creature.SetAnimationData sets.
        movementStick *= speedMultiplierFromAnimationEvent;

        // Exponential smoothing that stays consistent across frame rates; with a rate of 10 and a
        // 0.016 s frame, lerpT is about 0.15.
        float lerpT = 1.0f - Mathf.Exp(-smoothedMovementStickLerp * Time.deltaTime);
        smoothedMovementStick = Vector3.Slerp(smoothedMovementStick, movementStick, lerpT);
        anim.SetFloat("Speed", smoothedMovementStick.magnitude * moveAnimationSpeedMultiplier * externalLinks.enemyAnimationSpeedMultiplier);

        // The attack timer runs only while the player is within weapon range, and each trigger
        // rolls a new delay. Combat ends only beyond moveAggroDistanceExit, returning to the
        // stored state and turning avoidance off.
        if (toPlayerDistance < creature.attackSO.attackDistanceMax)
        {
            attackTimer -= Time.deltaTime;

            if (attackTimer < 0)
            {
                anim.SetTrigger("Attack");
                attackTimer = Random.Range(attackTimerMinMax.x, attackTimerMinMax.y);
            }
        }
        else if (toPlayerDistance > moveAggroDistanceExit)
        {
            moveState = moveStateStored;
            isMoveEnemyAvoidanceActive = false;
        }
    }

    /// <summary>
    /// Wanders by random drift and faces the way it moves, or keeps its facing when still, because
    /// LookRotation needs a nonzero vector.
    /// </summary>
    private void MoveStateIdle()
    {
        movementStick = Vector3.zero;

        UpdateEnemyAvoidance();
        UpdateMoveRandom();

        Vector3 lookDirection = movementStick;
        lookDirection.y = 0;
        lookDirection.Normalize();

        if (lookDirection == Vector3.zero)
        {
            lookDirection = mainTrans.forward;
        }

        rb.rotation = Quaternion.Lerp(rb.rotation, Quaternion.LookRotation(lookDirection), rotationLerp * Time.deltaTime);

        float lerpT = 1.0f - Mathf.Exp(-smoothedMovementStickLerp * Time.deltaTime);
        smoothedMovementStick = Vector3.Slerp(smoothedMovementStick, movementStick, lerpT);
        anim.SetFloat("Speed", smoothedMovementStick.magnitude * moveAnimationSpeedMultiplier * externalLinks.enemyAnimationSpeedMultiplier);

        float toPlayerDistance = (externalLinks.player.mainRB.transform.position - rb.transform.position).magnitude;

        // Stores Idle so Combat can fall back to it, and turns avoidance on.
        if (toPlayerDistance < moveAggroDistanceEnter)
        {
            moveStateStored = moveState;
            moveState = MoveState.Combat;
            isMoveEnemyAvoidanceActive = true;
        }
    }

    private void MoveStateOff()
    {
        float toPlayerDistance = (externalLinks.player.mainRB.transform.position - rb.transform.position).magnitude;

        // Stays dormant until the player is within the activation distance, then resumes
        // moveStateStored.
        if (toPlayerDistance < externalLinks.enemyMoveStateActivationDistance)
        {
            moveState = moveStateStored;
        }
    }

    /// <summary>
    /// Dead enemies stop choosing movement, but FixedUpdate still applies the last smoothed stick,
    /// which OnDeath zeroes.
    /// </summary>
    private void Update()
    {
        if (creature.isDead)
        {
            return;
        }

        if (moveState == MoveState.Off)
        {
            MoveStateOff();
        }
        else if (moveState == MoveState.Idle)
        {
            MoveStateIdle();
        }
        else if (moveState == MoveState.Combat)
        {
            MoveStateCombat();
        }
    }

    /// <summary>
    /// Updates the collider used for impact damage before the impact check, then moves the body by
    /// the smoothed stick; inside FixedUpdate, Time.deltaTime is the fixed step.
    /// </summary>
    private void FixedUpdate()
	{
        SetLastHitCollider();
        creature.FixedVelocityChange();

        //MOVE
        float speed = isSprint ? speedSprint : speedWalk;
        rb.Move(rb.position + (smoothedMovementStick * speed * Time.deltaTime), rb.rotation);

        // Lerps horizontal velocity toward zero each step so pushes and knockback fade; vertical
        // velocity is left to gravity.
        Vector3 friction = rb.linearVelocity;
        friction.z = Mathf.Lerp(friction.z, 0, frictionLerp);
        friction.x = Mathf.Lerp(friction.x, 0, frictionLerp);
        rb.linearVelocity = friction;
    }

    /// <summary>
    /// Stops movement and levels the body to yaw only, so it does not stay tilted from the combat
    /// look.
    /// </summary>
    public void OnDeath()
    {
        smoothedMovementStick = Vector3.zero;

        //YAW
        Vector3 dir = rb.rotation * Vector3.forward;
        dir.y = 0;
        rb.rotation = Quaternion.LookRotation(dir);
    }

    /// <summary>
    /// Pushes away from each other live enemy within enemyAvoidanceRange, growing with the square
    /// of closeness: range 2 and distance 1 give t 0.5 and a push of 0.25 times
    /// enemyAvoidanceOffsetMultiplier. The summed push is added to the stick, flattened and capped
    /// to length 1.
    /// </summary>
    public void UpdateEnemyAvoidance()
    {
        if (!isMoveEnemyAvoidanceActive || isMoveEnemyAvoidanceIgnored)
        {
            return;
        }

        movementEnemyAvoidance = Vector3.zero;

        foreach (HAD_Creature item in externalLinks.enemieS)
        {
            if (creature == item)
            {
                continue;
            }

            if (item.isDead)
            {
                continue;
            }

            Vector3 divert = mainTrans.position - item.mainTrans.position;
            float divertMagnitude = divert.magnitude;
            divert.Normalize();

            if (divertMagnitude > enemyAvoidanceRange)
            {
                continue;
            }

            float t = Mathf.Clamp01((enemyAvoidanceRange - divertMagnitude) / enemyAvoidanceRange);
            divert = (t * t) * externalLinks.enemyAvoidanceOffsetMultiplier * divert;
            movementEnemyAvoidance += divert;
        }

        movementStick += movementEnemyAvoidance;
        movementStick.y = 0;

        if (movementStick.magnitude > 1)
        {
            movementStick.Normalize();
        }
    }

    /// <summary>
    /// When the cooldown ends it rolls a new interval and picks a flat random drift with
    /// probability moveRandomness, or none; with probability moveRandomStop it also freezes
    /// movement until the next roll.
    /// </summary>
    public void UpdateMoveRandom()
    {
        if (moveTypeChangeTime < Time.time)
        {
            isMoveRandomStop = false;
            moveTypeChangeTime = Time.time + Random.Range(moveTypeChangeCooldownMinMax.x, moveTypeChangeCooldownMinMax.y);

            if (Random.value < moveRandomness)
            {
                moveRandomDirection = Random.insideUnitSphere;
                moveRandomDirection.y = 0f;
            }
            else
            {
                moveRandomDirection = Vector3.zero;
            }

            if (Random.value < moveRandomStop)
            {
                isMoveRandomStop = true;
            }
        }

        if (isMoveRandomStop)
        {
            movementStick = Vector3.zero;
        }
        else
        {
            // Capping keeps the stick within length 1 after the drift is added.
            movementStick += moveRandomDirection * moveRandomDirectionMultiplier;

            if (movementStick.magnitude > 1)
            {
                movementStick.Normalize();
            }
        }
    }

    /// <summary>
    /// The most recently added touching collider wins; with none touching, impact damage hits only
    /// this creature.
    /// </summary>
    public void SetLastHitCollider()
    {
        if (bodyLastHitColliderS.Count > 0)
        {
            creature.lastHitCollider = bodyLastHitColliderS[bodyLastHitColliderS.Count - 1];
            return;
        }

        creature.lastHitCollider = null;
    }

    /// <summary>
    /// Each collision entry adds one item to the list, and each exit removes one matching item.
    /// </summary>
    private void OnCollisionEnter(Collision _collision)
    {
        bodyLastHitColliderS.Add(_collision.GetContact(0).otherCollider);
    }

    private void OnCollisionExit(Collision _collision)
    {
        bodyLastHitColliderS.Remove(_collision.collider);
    }
}
