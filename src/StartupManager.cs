/*
 * Waits frame by frame until LocalizationManager reports ready, then loads the MenuScreen scene,
 * so the menu loads only after localization is ready.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class StartupManager : MonoBehaviour
{
    IEnumerator Start()
    {
        while (!LocalizationManager.instance.GetIsReady())
        {
            yield return null;
        }
        SceneManager.LoadScene("MenuScreen");
    }
}
