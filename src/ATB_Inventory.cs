/*
 * Provides a grid or single-slot container for draggable items. In grid mode, inventoryXY maps
 * every cell an item covers to that item, so a 2x2 item fills four cells. Drop turns a world point
 * into a cell, AddItem scans for the first spot that fits, and DropItemTo writes the cells and
 * places the item under the corner marker. In single-slot mode there is no grid: singleSlot holds
 * the one item and swaps with whatever was there. Placement reads the drag system's
 * storedInventory, when set, to clear the item's old place.
 */
using UnityEngine;

[System.Serializable]
public class ATB_Inventory : MonoBehaviour {
    [Header("SETUP")]
    public SO_ItemTemplate.ItemType itemType;
    [SerializeField]
    int inventoryWidth;
    [SerializeField]
    int inventoryHeight;
    [SerializeField]
    float slotSize;
    public Transform cornerMarkerTrans;


    [Header("SINGLE SLOT")]
    public SO_ItemTemplate.GearType singleSlotGearType;
    public bool isSingleSlot;
    public ATB_Draggable singleSlot;

    [Header("EXTERNAL LINKS")]
    [SerializeField]
    SO_ExternalLinks externalLinks;


    /// <summary>
    /// Indexed [x, y], with y growing downward from the corner marker; null until Initialize, and
    /// it stays null for single slots.
    /// </summary>
    public ATB_Draggable[,] inventoryXY;

    #region INITIALIZATION

    /// <summary>
    /// Must run before any grid placement, because every grid method indexes inventoryXY.
    /// </summary>
    public void Initialize() {
        if (!this.isSingleSlot) {
            inventoryXY = new ATB_Draggable[inventoryWidth, inventoryHeight];
        }
    }

    #endregion

    /// <summary>
    /// Logs one text row per grid row, with O for an empty cell and X for a filled one.
    /// </summary>
    public void DrawInventory() {
        string s = "";
        for (int y = 0; y < this.inventoryHeight; y++) {
            for (int x = 0; x < this.inventoryWidth; x++) {
                if (this.inventoryXY[x, y] == null) {
                    s += "O";
                } else {
                    s += "X";
                }

                if (x == inventoryWidth - 1) {
                    s += "\n";
                }
            }
        }

        FOX.Log(s, Color.green);
    }

    #region DROP ON SELF

    /// <summary>
    /// Removes the item from its source inventory first, then sends the previous occupant back to
    /// that source: into its single slot, or into the first free grid spot.
    /// </summary>
    private void DropToSingleSlot(ATB_Draggable _item) {
        ATB_Draggable storedSlotItem = this.singleSlot;


        _item.Setup(this.cornerMarkerTrans, true, true);
        _item.hideBG(true);

        this.externalLinks.dragSYS.storedInventory.RemoveItem(_item);
        if (this.externalLinks.dragSYS.storedInventory.singleSlot == _item) {
            this.externalLinks.dragSYS.storedInventory.singleSlot = null;
        }

        this.singleSlot = _item;

        // Dropping an item onto the slot it already holds skips the swap.
        if (storedSlotItem != null && storedSlotItem != _item) {
            if (this.externalLinks.dragSYS.storedInventory.isSingleSlot) {
                this.externalLinks.dragSYS.storedInventory.DropToSingleSlot(storedSlotItem);
            } else if (!this.externalLinks.dragSYS.storedInventory.AddItem(storedSlotItem)) {
                // The grid has no room for the old item, so the swap is undone.
                this.singleSlot = storedSlotItem;
                this.externalLinks.dragSYS.storedInventory.AddItem(_item);
            }
        }
    }

    #endregion

    #region ADD

    public void Drop(ATB_Draggable _item, Vector3 _pos) {
        if (isSingleSlot) {
            DropToSingleSlot(_item);

            return;
        }

        Vector2 localInvPos = this.cornerMarkerTrans.InverseTransformPoint(_pos); // Get inv local pos

        localInvPos.y *= -1;

        localInvPos /= this.slotSize; // Get slot pos (dividing by slot size)

        // Worked example: with slotSize 0.5, a point 1.2 right of and 0.7 below the marker gives
        // (2.4, 1.4). A 2x2 item shifts this by half a cell to (1.9, 0.9), so its top-left cell is
        // (1, 0) and the pointer lands near the item's centre.
        localInvPos.x -= (_item.width - 1) * 0.5f;
        localInvPos.y -= (_item.height - 1) * 0.5f;

        // The cast truncates toward zero and the clamp lifts negative results to 0; CheckItemFit
        // then rejects spots where the item would run past the grid.
        int xPos = Mathf.Clamp((int)(localInvPos.x), 0, inventoryWidth);
        int yPos = Mathf.Clamp((int)(localInvPos.y), 0, inventoryHeight);

        // If the item does not fit, it goes back to where it was picked up.
        bool result = DropItemTo(xPos, yPos, _item);
        if (result == false) {
            externalLinks.dragSYS.ReturnToStored();
        }
    }

    /// <summary>
    /// Scans rows top to bottom and cells left to right, and places the item at the first spot
    /// where it fits. Returns false when no spot fits.
    /// </summary>
    public bool AddItem(ATB_Draggable _item) {
        for (int y = 0; y < inventoryHeight; y++) {
            for (int x = 0; x < inventoryWidth; x++) {
                bool result = DropItemTo(x, y, _item);

                if (result) {
                    return true;
                }
            }
        }
        return false;
    }

    #region SINGLE HELPER

    #endregion

    /// <summary>
    /// Moving an item within the same grid works because CheckItemFit treats cells already holding
    /// the item as free, and RemoveItem clears its old cells before the new ones are written.
    /// </summary>
    public bool DropItemTo(int _x, int _y, ATB_Draggable _item) {

        if (CheckItemFit(_x, _y, _item)) {
            RemoveItem(_item);

            if (externalLinks.dragSYS.storedInventory != null) {
                if (externalLinks.dragSYS.storedInventory.singleSlot == _item) {
                    externalLinks.dragSYS.storedInventory.singleSlot = null;
                }
            }

            for (int x = 0; x < _item.width; x++) {
                for (int y = 0; y < _item.height; y++) {
                    inventoryXY[_x + x, _y + y] = _item;
                }
            }

            Vector3 pos = Vector3.zero;
            // The local position is the centre of the covered area; for example, with slotSize
            // 0.5, a 2x1 item at (1, 2) goes to x = 0.5 + 0.5 = 1.0 and y = -(1.0 + 0.25) = -1.25.
            pos.x = (_x) * this.slotSize + _item.width * 0.5f * this.slotSize;
            pos.y = (_y) * this.slotSize + _item.height * 0.5f * this.slotSize;
            pos.y *= -1;
            pos.z = externalLinks.draggableZDepthMinMax.x;

            _item.Setup(this.cornerMarkerTrans, true, false);
            _item.hideBG(false);

            _item.mainTrans.localPosition = pos;

            return true;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// A spot fits when the item stays inside the grid and each covered cell is empty or already
    /// holds this same item. The bounds check runs first, so the cell loop only reads indices
    /// inside the array.
    /// </summary>
    private bool CheckItemFit(int _x, int _y, ATB_Draggable _item) {
        if (_x + _item.width > this.inventoryWidth || _y + _item.height > this.inventoryHeight) { // Do item exceed inventory size
            return false;
        }

        for (int x = 0; x < _item.width; x++) {  // Is spot taken
            for (int y = 0; y < _item.height; y++) {
                if (this.inventoryXY[_x + x, _y + y] != null && this.inventoryXY[_x + x, _y + y] != _item) {
                    return false;
                }
            }
        }

        return true;
    }

    #region REMOVE

    /// <summary>
    /// Clears every cell that references the item; it does nothing on single slots or when the item
    /// is not in the grid.
    /// </summary>
    public void RemoveItem(ATB_Draggable _item) {
        if (inventoryXY == null) {
            return; // Inventory doesn't exist
        }
        for (int y = 0; y < this.inventoryHeight; y++) {
            for (int x = 0; x < this.inventoryWidth; x++) {
                if (this.inventoryXY[x, y] == _item) {
                    this.inventoryXY[x, y] = null;
                }
            }
        }
    }

    #endregion

}
