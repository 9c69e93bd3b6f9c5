/*
 * Holds attack timer fields and an external-links reference; Awake and Update are empty.
 */
using UnityEngine;

public class HAD_Enemy_AI : MonoBehaviour
{
    [Header("ATTACK")]
    public float attackTimer;
    public float attackTimerMinMax;
    [Header("LINKS")]
    public SO_ExternalLinks externalLinks;

    void Awake()
    {
    }

    void Update()
    {
    }
}
