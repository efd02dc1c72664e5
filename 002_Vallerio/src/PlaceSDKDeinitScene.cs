/*
 * Immediately on waking, loads ProjectLoadScene, replacing the currently loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlaceSDKDeinitScene : MonoBehaviour
{
    void Awake()
    {
        SceneManager.LoadScene("ProjectLoadScene");
    }
}
