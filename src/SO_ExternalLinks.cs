using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared asset that every script reads: links to the running scene's key objects, published as
/// they wake, and the settings of the inventory, pickups, enemies and impact damage.
/// </summary>
[CreateAssetMenu(fileName = "SO_ExternalLinks", menuName = "DFH/SO/ExternalLinks", order = -1)]
public class SO_ExternalLinks : ScriptableObject {
    [Header("SCENE LINKS")]
    public Camera mainCam;
    public HAD_Creature player;
    public ATB_DragSYS dragSYS;
    public ATB_InventorySYS inventorySYS;
    public List<HAD_Creature> enemieS;
    public CAB_AIGM cabAIGM;
    public bool isInventorySYSActive;

    [Header("INVENTORY")]
    public ATB_Draggable draggablePrefab;
    public Material inventoryItemBGMaterial;
    public Material inventoryItemEquippedMaterial;
    public float draggableDistanceFromCamera;
    public Vector2 draggableZDepthMinMax;
    public float inventoryItemDepthOffset;
    public float inventoryRayDistance;
    public LayerMask inventoryMask;
    public LayerMask uiClickMask;
    public float inventoryCameraRotMultiplier;

    [Header("PICKUP")]
    public float pickupRayRadius;
    public float pickupRayDistance;
    public LayerMask pickupLayerMask;
    public float pickupDistance;
    public Vector2 pickupDropForceMinMax;
    public Vector3 dropTorqueMax;
    public float inventoryFullDropDirectionLerp;
    public Vector2 inventoryFullDropForceMinMax;
    public Vector3 inventoryFullDropTorqueMax;

    [Header("ENEMIES")]
    public float enemyAnimationSpeedMultiplier;
    public float enemyMoveStateActivationDistance;
    public float enemyAvoidanceOffsetMultiplier;

    [Header("VELOCITY CHANGE")]
    public float velocityChangeIgnoreTimeMax;
    public AnimationCurve velocityChangeVelocityMultiplierCurve;

    #region RESET

    /// <summary>
    /// Clears the enemy list before a scene loads, since each enemy's Awake adds to it. The other
    /// links stay until the next scene's Awake sets them again: the running scene still reads them
    /// each frame, and the player's death invokes Restart on cabAIGM.
    /// </summary>
    public void Reset() {
        enemieS.Clear();
    }

    #endregion
}
