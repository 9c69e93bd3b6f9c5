/*
 * Moves one inventory item at a time with the mouse. Pickup records where the item came from,
 * UpdateDrag makes it follow the cursor, and Drop decides where it ends up by raycasting under the
 * cursor. A hit on an inventory with a matching type places the item there. A hit on another
 * collider in the mask, or on an inventory of the wrong type, puts it back. No hit throws it into
 * the world as a physics pickup. ATB_Inventory reads storedInventory to clear the item's old
 * place, so the stored fields must stay set until placement finishes and Release clears them.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ATB_DragSYS : MonoBehaviour {
    [Header("DYNAMIC")]
    public ATB_Draggable currentDraggable;
    /// <summary>
    /// Where the item sat before pickup; ReturnToStored reparents it here and restores
    /// storedLocalPos.
    /// </summary>
    public Transform storedParent;
    public Vector3 storedLocalPos;
    public ATB_Inventory storedInventory;


    [Header("EXTERNAL LINKS")]
    [SerializeField]
    SO_ExternalLinks externalLinks;

    #region DRAG

    /// <summary>
    /// Keeps the held item at the cursor, a fixed distance in front of the camera, facing along the
    /// camera's view; does nothing when nothing is held.
    /// </summary>
    public void UpdateDrag() {
        if (currentDraggable == null) {
            return;
        }

        Vector3 mouseScreenPos = Mouse.current.position.ReadValue();
        // ScreenToWorldPoint treats z as the distance from the camera, so this value sets how far
        // in front of the lens the item floats.
        mouseScreenPos.z = externalLinks.draggableDistanceFromCamera;
        Vector3 mousePos = externalLinks.mainCam.ScreenToWorldPoint(mouseScreenPos);

        this.currentDraggable.mainTrans.position = mousePos;

        Vector3 direction = externalLinks.mainCam.transform.forward;
        this.currentDraggable.mainTrans.rotation = Quaternion.LookRotation(direction);
    }

    /// <summary>
    /// Only one item can be held at a time, so a second pickup during a drag is ignored.
    /// </summary>
    public void Pickup(ATB_Draggable _draggable) {
        if (currentDraggable != null) {
            Debug.Log("PICKUP EXITED ALREADY DRAGGING: " + currentDraggable.name);
            return;
        }

        currentDraggable = _draggable;
        storedParent = _draggable.mainTrans.parent;
        storedLocalPos = _draggable.mainTrans.localPosition;
        // The parent is the inventory's corner marker, which sits on the inventory object itself or
        // under it.
        storedInventory = _draggable.mainTrans.parent.GetComponentInParent<ATB_Inventory>();

        // A null parent detaches the item from its inventory, and the false flags turn off its
        // collider so cursor raycasts no longer hit it while keeping its current position.
        currentDraggable.Setup(null, false, false);
        currentDraggable.hideBG(true);
    }

    public void Drop() {


        if (currentDraggable == null) {
            return;
        }

        RaycastHit hit;
        // Raycasts under the cursor against the inventory mask only, within the configured range.
        if (Physics.Raycast(externalLinks.mainCam.ScreenPointToRay(Mouse.current.position.ReadValue()), out hit, externalLinks.inventoryRayDistance, externalLinks.inventoryMask)) {
            Debug.Log("ON DROP: " + hit.collider.gameObject.name);
            ATB_Inventory inventory = hit.collider.GetComponent<ATB_Inventory>();
            if (inventory != null) {
                Debug.Log("FOUND INVENTORY");
                // An inventory typed None accepts any item; otherwise the item's type must match
                // exactly.
                if (inventory.itemType == SO_ItemTemplate.ItemType.None || inventory.itemType == currentDraggable.itemSO.itemType) {
                    // Drop in inventory
                    inventory.Drop(currentDraggable, hit.point);

                    // Release comes after inventory.Drop because the inventory reads
                    // storedInventory to clear the item's old cells or slot.
                    Release();

                    UpdateCharacterSheets();
                    return;
                } else {
                    Debug.Log("MISMATCH INVENTORY:" + inventory.itemType + " AND ITEM TYPES:" + currentDraggable.itemSO.itemType);
                    // Mismatched inventory
                    ReturnToStored();
                    Release();
                    return;
                }

            } else {
                Debug.Log("NO INVENTORY");
                // Drop in not inventory return to stored
                ReturnToStored();
                Release();
                return;
            }

        } else {
            // Nothing was hit within range, so the item leaves its inventory and is thrown into
            // the world.
            DropCurrentDraggableAsPickup();
        }
    }

    /// <summary>
    /// Throws the held item from just in front of the camera, offset toward the cursor. It then
    /// clears the item from equipment and from the inventory it came from.
    /// </summary>
    private void DropCurrentDraggableAsPickup() {
        Debug.Log("DROP CURRENT DRAGGABLE AS PICKUP");
        // SPAWN PICKUP IN WORLD

        // TRANSFORM 2D MOUSE SCREEN POSITION TOP 3D WORLD SPACE
        Vector2 mousePos = Mouse.current.position.ReadValue();
        // Maps the cursor to -1..1 on each axis, with 0 at screen centre; for example, x 1440 on a
        // 1920-wide screen gives (0.75 - 0.5) * 2 = 0.5.
        Vector2 mousePosNormalized = new Vector2((mousePos.x / Screen.width - 0.5f) * 2, (mousePos.y / Screen.height - 0.5f) * 2);

        //      DProj = DCamForward * (ProjDepth * 0.5f) + DCamRight * MoPsX * (ProjDepth * 0.5f) + DCamUp * MoPsY * (ProjDepth * 0.5f)
        Vector3 pos = externalLinks.mainCam.transform.position + (externalLinks.mainCam.transform.forward * 0.25f);
        // The spawn point sits 0.25 units ahead of the camera and shifts up to 0.25 units sideways
        // and vertically with the cursor.
        pos += (externalLinks.mainCam.transform.right * mousePosNormalized.x) * 0.25f;
        pos += (externalLinks.mainCam.transform.up * mousePosNormalized.y) * 0.25f;

        //      DForce = (DCamForward + DCamRight * MoPsX + DCamUp * MoPsY).Normalized * fForceMagnitude
        Vector3 dir = externalLinks.mainCam.transform.forward;
        dir += externalLinks.mainCam.transform.right * mousePosNormalized.x;
        dir += externalLinks.mainCam.transform.up * mousePosNormalized.y;
        // Normalizing keeps the throw strength independent of the cursor's distance from centre;
        // only the direction follows it.
        dir.Normalize();

        // Get the vertical value of the mouse screen pos normalized between and remap it to the force value Vector2 fDropForceMinMax
        float forceVerticalLerpAmount = mousePos.y / Screen.height;
        // lerp from x to y based on force vertical lerp amount
        float forceAmount = Mathf.Lerp(externalLinks.pickupDropForceMinMax.x, externalLinks.pickupDropForceMinMax.y, forceVerticalLerpAmount);

        // The force follows cursor height: the bottom screen edge gives pickupDropForceMinMax.x,
        // the top gives .y, and halfway gives their average. Spin is randomized inside
        // ThrowDraggable.
        externalLinks.inventorySYS.ThrowDraggable(currentDraggable, pos, Quaternion.identity, dir * forceAmount, externalLinks.dropTorqueMax);

        // If the thrown item was the main-hand item, Equip's toggle unequips it so the hands fall
        // back to the unarmed template.
        externalLinks.inventorySYS.OnItemDropCheckEquipped(currentDraggable);

        // storedInventory is read here, before Release clears it.
        storedInventory.RemoveItem(currentDraggable);

        Release();
    }

    /// <summary>
    /// Cancels a drag, as happens when the inventory is closed, and puts the item back where it was
    /// picked up.
    /// </summary>
    public void ReturnDragged() {
        if (currentDraggable == null) {
            return;
        }

        Debug.Log("RETURN DRAGGED");
        ReturnToStored();

        Release();
    }

    /// <summary>
    /// Reparents the item to its stored parent with collision on and restores its exact local
    /// position. The background is shown only for grid inventories, since single slots hide it.
    /// </summary>
    public void ReturnToStored() {
        this.currentDraggable.Setup(storedParent, true, false);

        if (storedInventory != null) {
            this.currentDraggable.hideBG(storedInventory.isSingleSlot);
        }

        this.currentDraggable.mainTrans.localPosition = storedLocalPos;
    }

    /// <summary>
    /// Ends the drag; it must run after any code that still reads storedInventory.
    /// </summary>
    public void Release() {
        currentDraggable = null;
        storedParent = null;
        storedLocalPos = Vector3.zero;
        storedInventory = null;
    }

    #endregion

    #region CHARACTER SHEETS

    public void UpdateCharacterSheets() {

    }

    #endregion
}
