/*
 * Starts the ending by forwarding to the linked CAB_AIGM's EndingStart.
 */
using UnityEngine;

public class CAB_Ending : MonoBehaviour {

    public CAB_AIGM aigm;

    public void StartEnd() {
        aigm.EndingStart();
    }
}
