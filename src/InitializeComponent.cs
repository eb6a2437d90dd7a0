/*
 * Startup step that spawns three prefabs under fixed names, applies the saved music setting as the
 * global audio volume, and loads the Authentication level after a two-second wait.
 */
using System.Collections;
using UnityEngine;

public class InitializeComponent : MonoBehaviour
{
    public GameObject coreEvents;
    public GameObject storeEvents;
    public GameObject storeInterface;

    void Start()
    {
        GameObject eventsInstance = (GameObject)Instantiate(
                                        coreEvents, Vector3.zero, Quaternion.identity);
        // Renaming drops the "(Clone)" suffix that Instantiate adds, so each object carries
        // exactly this name.
        eventsInstance.name = "CoreEvents";

        GameObject storeeventsInstance = (GameObject)Instantiate(
                                             storeEvents, Vector3.zero, Quaternion.identity);
        storeeventsInstance.name = "StoreEvents";

        GameObject storeInterfaceInstance = (GameObject)Instantiate(
                                                storeInterface, Vector3.zero, Quaternion.identity);
        storeInterfaceInstance.name = "PokerStoreInterface";

        // AudioListener.volume is global, so turning the setting off silences all audio, not only
        // music.
        AudioListener.volume = PlayerPrefsManager.GetMusicStatus() ? 1.0f : 0.0f;

        StartCoroutine(DelayLevelLoad());
    }

    private IEnumerator DelayLevelLoad()
    {
        yield return new WaitForSeconds(2);
        LevelManager.LoadLevel("Authentication");
    }
}
