/*
 * Forwards a press to the serialized UnityEvent, so its wired listeners run when UIClick in
 * ATB_InventorySYS raycasts onto this button.
 */
using UnityEngine;
using UnityEngine.Events;

public class ATB_Button : MonoBehaviour {
    [Header("EVENTS")]
    [SerializeField]
    UnityEvent onPress;

    #region ENUMS n STRUCTS

    public enum ButtonAction {
        None,
        StatsMaster,
        BlocksMaster,
        GearMaster
    }
    #endregion

    #region BUTTON PRESS

    public void Press() {
        onPress.Invoke();
    }

    #endregion
}
