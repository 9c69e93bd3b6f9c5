using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Items a creature leaves when it dies, each with its own chance from 0 to 1.
/// </summary>
[CreateAssetMenu(fileName = "SO_DropTable", menuName = "DFH/SO/DropTable", order = -1)]
public class SO_DropTable : ScriptableObject {
    [Header("TABLE")]
    public List<DropItem> dropS;

    [Header("EXTERNAL LINKS")]
    public SO_ExternalLinks externalLinks;

    #region DROP

    /// <summary>
    /// Each item whose roll passes becomes a world pickup at _pos, made as the inventory makes one.
    /// </summary>
    public void Drop(Vector3 _pos) {
        foreach (DropItem drop in dropS) {
            if (Random.value >= drop.chance) {
                continue;
            }

            FOX.Log("DROP: " + drop.item.itemName, Color.sandyBrown);
            ATB_Draggable draggable = Instantiate(externalLinks.draggablePrefab);
            draggable.Initialize(drop.item);

            externalLinks.inventorySYS.ThrowDraggable(draggable, _pos, Random.rotation, Vector3.up * externalLinks.pickupDropForceMinMax.x, externalLinks.dropTorqueMax);
        }
    }

    #endregion

    #region ENUMS n STRUCTS

    [System.Serializable]
    public struct DropItem {
        public SO_ItemTemplate item;
        [Range(0, 1)]
        public float chance;
    }

    #endregion
}
