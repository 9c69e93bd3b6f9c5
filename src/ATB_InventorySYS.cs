/*
 * Coordinates the inventory screen and the player's held weapon. Initialize builds the grid,
 * applies the open or closed state, and fills the grid with the configured starting items.
 * UpdateInventorySYS turns mouse buttons into raycast clicks: a left press goes to a button or
 * starts a drag, a left release goes to Drop, and a right press goes to a button or to Equip.
 * Items leave the grid as physics pickups through ThrowDraggable and return through Pickup, which
 * throws them out again when the grid is full. Equip moves the main-hand highlight and, for hand
 * gear, updates the held meshes, the animator controller and the player's block template.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ATB_InventorySYS : MonoBehaviour
{
    [Header("EQUIPPED GEAR")]
    public ATB_Draggable mainHand;
    public ATB_Draggable offHand;

    [Header("UNARMED")]
    public SO_ItemTemplate unarmedSO;

    [Header("INTERNAL LINKS")]
    public ATB_Inventory inventory;

    public MeshFilter weaponMainHandMesh;
    public MeshFilter weaponOffHandMesh;
    public GameObject weaponMainHandGO;
    public GameObject weaponOffHandGO;

    [Header("LINKS")]
    public SO_ExternalLinks externalLinks;

    [Header("CREATE ITEMS TO INVENTORY")]
    public SO_ItemTemplate[] createItemS;


    #region INITIALIZATION

    /// <summary>
    /// The grid is created before Setup and CreateItem run, because AddItem writes into it.
    /// </summary>
    public void Initialize() {

        this.inventory.Initialize();

        // Setup UI
        Setup(this.externalLinks.isInventorySYSActive);

        // Create basic items
        foreach (var item in createItemS) {
            CreateItem(item);
        }
    }

    #endregion

    #region SETUP

    /// <summary>
    /// Opening frees the cursor and hides the aim dot; closing locks the cursor, shows the dot, and
    /// sends any held item back to where it came from.
    /// </summary>
    public void Setup(bool _isActive) {
        externalLinks.isInventorySYSActive = _isActive;

        inventory.gameObject.SetActive(_isActive);
        if (_isActive) {
            Cursor.lockState = CursorLockMode.None;
            externalLinks.player.player.uiAimDotGO.SetActive(false);

        } else {
            Cursor.lockState = CursorLockMode.Locked;
            externalLinks.player.player.uiAimDotGO.SetActive(true);
            externalLinks.dragSYS.ReturnDragged();
        }
    }

    #endregion

    #region CREATE ITEM

    /// <summary>
    /// Instantiates a tile from the shared prefab, fills it from the template, and puts it in the
    /// first grid spot AddItem finds.
    /// </summary>
    public void CreateItem(SO_ItemTemplate _itemSO) {
        ATB_Draggable draggable = Instantiate(externalLinks.draggablePrefab);

        draggable.Initialize(_itemSO);

        this.inventory.AddItem(draggable);
    }

    #endregion

    #region PICKUP

    /// <summary>
    /// Turns a world pickup back into an inventory item; if no grid spot fits, the item is thrown
    /// again from half a unit ahead of the camera.
    /// </summary>
    public void Pickup(ATB_Pickup _pickup) {
        FOX.Log("PICKUP: " + _pickup.name, Color.cyan);
        _pickup.SwitchToDraggable();

        if (!inventory.AddItem(_pickup.draggable)) {
            // Throw away draggable

            Vector3 pos = externalLinks.mainCam.transform.position + externalLinks.mainCam.transform.forward * 0.5f;
            // Aims halfway between the legs' forward and the camera's forward, then leans toward a
            // random vector by inventoryFullDropDirectionLerp: 0 throws straight along that blend,
            // and 1 uses the random vector itself.
            Vector3 dir = Vector3.Slerp(
                Vector3.Slerp(externalLinks.player.player.legs.mainTrans.forward, externalLinks.mainCam.transform.forward, 0.5f),
                Random.insideUnitSphere,
                externalLinks.inventoryFullDropDirectionLerp
                );
            float force = Random.Range(externalLinks.inventoryFullDropForceMinMax.x, externalLinks.inventoryFullDropForceMinMax.y);

            ThrowDraggable(_pickup.draggable, pos, Random.rotation, dir * force, externalLinks.inventoryFullDropTorqueMax);

        }
    }

    /// <summary>
    /// SwitchToPickup runs first, so the pickup is active and detached before it is moved and
    /// pushed.
    /// </summary>
    public void ThrowDraggable(ATB_Draggable _draggable, Vector3 _pos, Quaternion _rot, Vector3 _force, Vector3 _torqueMax) {
        FOX.Log("THROW DRAGGABLE: " + _draggable.name, Color.sandyBrown);
        // Switch to pickup
        _draggable.SwitchToPickup();

        ATB_Pickup pickup = _draggable.pickup;

        // Teleport to position and rotation
        pickup.Teleport(_pos, _rot);

        // Throw
        pickup.rb.AddForce(_force, ForceMode.Impulse);
        // Each axis gets a random torque impulse between -max and max for that axis; for example,
        // max.x 4 with Random.value 0.75 gives 4 * 0.5 = 2.
        pickup.rb.AddTorque(_torqueMax.x * ((Random.value - 0.5f) * 2f), _torqueMax.y * ((Random.value - 0.5f) * 2f), _torqueMax.z * ((Random.value - 0.5f) * 2f), ForceMode.Impulse);
    }

    #endregion

    #region EQUIP

    /// <summary>
    /// Toggles the main-hand slot: equipping a different item unhighlights the old one, and
    /// choosing the equipped item again unequips it. Attack progress resets either way.
    /// </summary>
    public void Equip(ATB_Draggable _draggable) { // Equip gear
        // A ref local, so the assignments below write directly into mainHand.
        ref ATB_Draggable currentDraggable = ref mainHand;

        // Attacks
        externalLinks.player.isAttackLocked = false;
        externalLinks.player.attackStageID = 0;
        externalLinks.player.attackStagePlayingID = -1;

        if (_draggable != currentDraggable) {
            FOX.Log("EQUIP: " + _draggable.name);
            if (currentDraggable != null) {
                currentDraggable.SetEquipped(false);
            }
            _draggable.SetEquipped(true);
            currentDraggable = _draggable;
        } else {
            FOX.Log("UNEQUIP: " + _draggable.name);
            _draggable.SetEquipped(false);
            currentDraggable = null;
        }

        // Update weapon / animation
        if (_draggable.itemSO.gearType == SO_ItemTemplate.GearType.MainHand ||
            _draggable.itemSO.gearType == SO_ItemTemplate.GearType.OffHand ||
            _draggable.itemSO.gearType == SO_ItemTemplate.GearType.Hand) {

            // Weapon visuals
            if (offHand == null && mainHand != null) {
                // The off-hand model hides only when a main-hand item is equipped and the off hand
                // is empty; with both hands empty, both show the unarmed mesh.
                weaponOffHandGO.SetActive(false);
            } else {
                weaponOffHandGO.SetActive(true);
            }
            if (mainHand != null) {
                weaponMainHandMesh.mesh = mainHand.itemSO.worldMesh;
            } else {
                weaponMainHandMesh.mesh = unarmedSO.worldMesh;
            }
            if (offHand != null) {
                weaponOffHandMesh.mesh = offHand.itemSO.worldMesh;
            } else {
                weaponOffHandMesh.mesh = unarmedSO.worldMesh;
            }

            // Animation
            RuntimeAnimatorController desiredController;
            // The unarmed template supplies the animator controller and block data whenever no
            // main-hand item is equipped.
            if (mainHand == null) {
                desiredController = unarmedSO.animController;
            } else {
                desiredController = mainHand.itemSO.animController;
            }
            if (externalLinks.player.anim.runtimeAnimatorController != desiredController) {
                externalLinks.player.anim.runtimeAnimatorController = desiredController;
            }

            // Block behavior / combat mechanics
            if (mainHand != null) {
                externalLinks.player.blockSO = mainHand.itemSO;
            } else {
                externalLinks.player.blockSO = unarmedSO;
            }
        }
    }

    /// <summary>
    /// Called when an item is thrown out; if it was the main-hand item, Equip's toggle unequips it.
    /// </summary>
    public void OnItemDropCheckEquipped(ATB_Draggable _draggable) {
        if (_draggable == mainHand) {
            Equip(_draggable);
        }
    }

    #endregion

    #region UPDATE

    public void UpdateInventorySYS() {
        // Drag
        if (Mouse.current.leftButton.wasPressedThisFrame) {
            UIClick(true);
        }
        // Drop runs on every left release and returns at once when nothing is held.
        if (Mouse.current.leftButton.wasReleasedThisFrame) {
            externalLinks.dragSYS.Drop();
        }

        // Click
        if (Mouse.current.rightButton.wasPressedThisFrame) {
            UIClick(false);
        }
    }

    /// <summary>
    /// Raycasts under the cursor against the UI click mask and branches on the hit object's layer.
    /// The hit collider's own object must carry the ATB_Button or ATB_Draggable component.
    /// </summary>
    private void UIClick(bool _isLeft) {
        RaycastHit hit;
        if (Physics.Raycast(externalLinks.mainCam.ScreenPointToRay(Mouse.current.position.ReadValue()), out hit, externalLinks.inventoryRayDistance, externalLinks.uiClickMask)) {
            int layer = hit.collider.gameObject.layer;
            Debug.Log($"CLICK: {hit.collider.gameObject.name} | {layer}");
            if (layer == 14) { // Button layer
                ATB_Button button = hit.collider.GetComponent<ATB_Button>();
                if (button != null) {
                    // PRESS BUTTON

                    button.Press();
                }
            } else if (layer == 15) { // Item layer
                ATB_Draggable draggable = hit.collider.GetComponent<ATB_Draggable>();
                if (draggable != null) {

                    if (_isLeft) {
                        externalLinks.dragSYS.Pickup(draggable);
                    } else {
                        Equip(draggable);
                    }
                }
            }
        }
    }

    #endregion
}
