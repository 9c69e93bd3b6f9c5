/*
 * Represents one inventory item that can appear as a grid tile or switch to a physics pickup in
 * the world. Initialize sizes its collider and background to the item's cell width and height, and
 * fills the tile mesh and the pickup's world mesh from the template. Setup places it under an
 * inventory's corner marker or detaches it for dragging. SwitchToPickup activates the linked
 * pickup and parents this object under it while this object is inactive, the mirror of
 * ATB_Pickup.SwitchToDraggable.
 */
using UnityEngine;

public class ATB_Draggable : MonoBehaviour {
    [Header("SETUP")]
    public SO_ItemTemplate itemSO;
    public int width;
    public int height;


    [Header("INTERNAL LINKS")]
    public ATB_Pickup pickup;
    public Transform mainTrans;
    public BoxCollider col;
    public Transform bgTrans;
    public Renderer bgRend;
    public Transform itemTrans;
    public MeshFilter meshFilter;

    [Header("EXTERNAL LINKS")]
    [SerializeField]
    SO_ExternalLinks externalLinks;



    #region INITIALIZATION

    public void Initialize(SO_ItemTemplate _itemSO) {
        this.itemSO = _itemSO;
        this.name = "Draggable_" + _itemSO.itemName;

        this.meshFilter.mesh = this.itemSO.inventoryMesh;

        this.width = this.itemSO.inventoryWidth;
        this.height = this.itemSO.inventoryHeight;
        // The collider and background take the item's size in cells; for example, a 2x3 item gets
        // a 2 by 3 local face, and the collider keeps its existing depth.
        this.col.size = new Vector3(width, this.height, this.col.size.z);

        this.bgTrans.localScale = new Vector3(this.width, this.height, 1);

        this.itemTrans.localScale = this.itemSO.inventoryScale;
        this.itemTrans.localPosition = new Vector3(this.itemSO.inventoryCenterOffset.x, this.itemSO.inventoryCenterOffset.y, externalLinks.inventoryItemDepthOffset);


        this.pickup.name = "Pickup_" + this.itemSO.itemName;
        this.pickup.meshFilter.mesh = this.itemSO.worldMesh;
    }

    #endregion

    #region SETUP

    /// <summary>
    /// Reparents the item, optionally resets it to the near depth at the new parent's origin, and
    /// toggles its collider. Scale and rotation are reset only when a parent is given, so a
    /// detached item keeps its world pose.
    /// </summary>
    public void Setup(Transform _parent, bool _isCollisionActive, bool _isZeroPosition = true) {
        this.mainTrans.parent = _parent;

        if (_isZeroPosition) {
            Vector3 tempPos = Vector3.zero;
            tempPos.z = externalLinks.draggableZDepthMinMax.x;

            this.mainTrans.localPosition = tempPos;
        }

        if (_parent != null) {
            this.mainTrans.localScale = Vector3.one;
        }

        this.col.enabled = _isCollisionActive;

        if (_parent != null) {
            this.mainTrans.localRotation = Quaternion.identity;
        }
    }

    #endregion

    #region 

    public void hideBG(bool _isHide) {
        this.bgTrans.gameObject.SetActive(!_isHide);
    }

    public void SetEquipped(bool _isEquipped) {
        if (_isEquipped) {
            bgRend.material = externalLinks.inventoryItemEquippedMaterial;
        } else {
            bgRend.material = externalLinks.inventoryItemBGMaterial;
        }
    }


    #region PICKUP

    /// <summary>
    /// The item object becomes a child of the detached pickup, so the two travel together and
    /// SwitchToDraggable can restore it later.
    /// </summary>
    public void SwitchToPickup() {
        this.pickup.gameObject.SetActive(true);

        this.pickup.mainTrans.parent = null;
        this.pickup.mainTrans.localScale = Vector3.one;
        this.mainTrans.parent = this.pickup.mainTrans;

        this.gameObject.SetActive(false);
    }

    #endregion

    #endregion
}
