using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Game manager: counts enemy deaths, restarts the scene after the player's death and shows the
/// ending.
/// </summary>
public class CAB_AIGM : MonoBehaviour {
    [Header("DYNAMIC")]
    public int deathCount;

    [Header("SETUP")]
    public float deathTimeLenth;

    [Header("LINKS")]
    public GameObject endingScreenGO;
    public SO_ExternalLinks externalLinks;

    void Awake() {
        externalLinks.cabAIGM = this;
    }

    #region GAME FLOW

    public void Restart() {
        FOX.Log("RESTART", Color.yellow);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void EndingStart() {
        endingScreenGO.SetActive(true);
        FOX.Log("ENDING | ENEMY DEATHS: " + deathCount, Color.yellow);
    }

    #endregion
}
