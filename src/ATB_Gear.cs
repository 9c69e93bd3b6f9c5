/*
 * Holds the data for one piece of gear: its slot type, stat requirements, main and secondary stat
 * modifiers, quality, armor values, and two sprite renderers. Setup copies only the two assigned
 * sprites onto their renderers.
 */
using UnityEngine;

public class ATB_Gear : MonoBehaviour {

    [Header("DYNAMIC")]
    public float durability;

    [Header("SETUP")]
    public GearType gearType;

    public string gearName;
    public Sprite sprite;
    public Sprite bgSprite;

    [Header("REQUIREMENTS")]
    public float requirementSTR;
    public float requirementPOW;
    public float requirementMIND;


    [Header("STAT MODIFIERS")]
    public FOX.BlockStatModifier[] mainStatModifierS;
    public FOX.BlockStatModifier[] secondaryStatModifierS;

    [Header("QUALITY")]
    public float quality; // 0-1

    [Header("ARMOR")]
    public float armorCoverage; // 0-1
    public float armorMax;
    public float armorHitMax;
    public FOX.Resistance[] armorResistanceS;

    [Header("INTERNAL LINKS")]
    public SpriteRenderer rend;
    public SpriteRenderer bgRend;
    public ATB_Draggable draggable;


    #region SETUP

    /// <summary>
    /// Call this after assigning sprite or bgSprite, because the renderers are not updated
    /// otherwise.
    /// </summary>
    public void Setup() {
        rend.sprite = sprite;
        bgRend.sprite = bgSprite;
    }

    #endregion

    #region ENUMS n STRUCTS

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
