/*
 * Provides developer keyboard shortcuts read each frame through the Input System: Escape quits, F1
 * to F4 load scenes by build index 0 to 3, F5 and F6 spawn the first enemy prefab in front of or
 * above the player, and holding F11 or F12 pushes the player's legs body down or up.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class HAD_DevCheats : MonoBehaviour
{
    [Header("SETUP")]
    public HAD_Creature[] enemyPrefabs;
    public float spawnDistance;
    public float spawnHeight;
    public float flightForce;
    [Header("LINKS")]
    public DFF_Creature_Legs playerLegs;
    public SO_ExternalLinks externalLinks;

    void Awake()
    {
    }
    void Update()
    {
        if (Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            Application.Quit();
            FOX.Log("QUIT", FOX.Default2);
        }

        if (Keyboard.current.f1Key.wasPressedThisFrame)
        {
            LoadLevel(0);
        }

        if (Keyboard.current.f2Key.wasPressedThisFrame)
        {
            LoadLevel(1);
        }

        if (Keyboard.current.f3Key.wasPressedThisFrame)
        {
            LoadLevel(2);
        }

        if (Keyboard.current.f4Key.wasPressedThisFrame)
        {
            LoadLevel(3);
        }

        if (Keyboard.current.f5Key.wasPressedThisFrame)
        {
            Transform playerT = externalLinks.player.mainRB.transform;
            Instantiate(enemyPrefabs[0], playerT.position + (playerT.forward * spawnDistance), Quaternion.identity);
        }

        if (Keyboard.current.f6Key.wasPressedThisFrame)
        {
            Transform playerT = externalLinks.player.mainRB.transform;
            Instantiate(enemyPrefabs[0], playerT.position + (playerT.up * spawnHeight), Quaternion.identity);
        }

        if (Keyboard.current.f11Key.isPressed)
        {
            // A velocity change scaled by deltaTime adds flightForce per second of holding,
            // regardless of mass.
            playerLegs.mainRB.AddForce(Vector3.down * flightForce * Time.deltaTime, ForceMode.VelocityChange);
        }

        if (Keyboard.current.f12Key.isPressed)
        {
            playerLegs.mainRB.AddForce(Vector3.up * flightForce * Time.deltaTime, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// Runs externalLinks.Reset before replacing the current scene with build index _id.
    /// </summary>
    public void LoadLevel(int _id)
    {
        externalLinks.Reset();
        SceneManager.LoadScene(_id);
    }
}
