using UnityEngine;

/// <summary>
/// One kind of item: how it shows in the inventory and the world, and its attack and block values
/// when held.
/// </summary>
[CreateAssetMenu(fileName = "SO_ItemTemplate", menuName = "DFH/SO/ItemTemplate", order = -1)]
public class SO_ItemTemplate : ScriptableObject {
    [Header("SETUP")]
    public string itemName;
    public ItemType itemType;
    public GearType gearType;

    [Header("INVENTORY")]
    public Mesh inventoryMesh;
    public Mesh worldMesh;
    public int inventoryWidth;
    public int inventoryHeight;
    public Vector3 inventoryScale;
    public Vector2 inventoryCenterOffset;

    [Header("ANIMATION")]
    public RuntimeAnimatorController animController;

    [Header("ATTACK")]
    public bool isAttackStaminaMandatory;
    public float attackStaminaCost;
    public float attackDistanceMax;
    public float attackAngleMax;
    public float attackDamage;
    public float attackForceMultiplier;

    [Header("BLOCK")]
    public float blockHoldStaminaCost;
    public float blockMax;
    public float blockMaxMultiplier;
    public float blockStaminaCostMultiplier;

    #region ENUMS n STRUCTS

    /// <summary>
    /// None is taken by every inventory; the others are the kinds an inventory can be limited to.
    /// </summary>
    public enum ItemType {
        None,
        Gear,
        Consumable
    }

    public enum GearType {
        None,
        Hand,
        MainHand,
        OffHand,
        Head,
        Torso,
        Arms,
        Legs,
        Trinket
    }

    #endregion
}
