/*
 * Represents an item in its world-physics form, paired with an ATB_Draggable. Scene-placed world
 * items initialize their draggable from its template on Awake and stay kinematic until first
 * picked up. SwitchToDraggable reverses ATB_Draggable.SwitchToPickup, and Teleport moves the body
 * and the transform together.
 */
using UnityEngine;

public class ATB_Pickup : MonoBehaviour {
    [Header("SETUP")]
    public bool isWorldItem;

    [Header("INTERNAL LINKS")]
    public ATB_Draggable draggable;
    public Rigidbody rb;
    public Transform mainTrans;
    public Transform centerMarker;
    public MeshFilter meshFilter;

    [Header("LINKS")]
    public SO_ExternalLinks externalLinks;

    public void Awake() {
        if (this.isWorldItem) {
            this.draggable.Initialize(this.draggable.itemSO);

            this.rb.isKinematic = true;
        }
    }

    #region PICKUP

    public void SwitchToDraggable() {
        if (this.isWorldItem) {
            this.rb.isKinematic = false;
        }

        this.draggable.gameObject.SetActive(true);

        this.draggable.mainTrans.parent = null;
        this.mainTrans.parent = this.draggable.mainTrans;

        this.gameObject.SetActive(false);
    }

    #endregion

    #region EXTERNAL

    public void Teleport(Vector3 _pos, Quaternion _rot, bool _zeroVelocity = true) {
        this.rb.position = _pos;
        // Setting both the rigidbody and the transform makes the move visible at once rather than
        // waiting for the next physics step.
        this.mainTrans.position = _pos;

        this.rb.rotation = _rot;
        this.mainTrans.rotation = _rot;

        if (_zeroVelocity) {
            this.rb.linearVelocity = Vector3.zero;
            this.rb.angularVelocity = Vector3.zero;
        }
    }

    #endregion
}
