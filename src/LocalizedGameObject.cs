/*
 * Shows its targets only when the current language equals Language, checked once in Start; without
 * a LocalizationManager the targets keep their scene state.
 */
using UnityEngine;

public class LocalizedGameObject : MonoBehaviour
{
    public GameObject[] targets;
    public string Language = "EN";

    void Start()
    {
        if (LocalizationManager.instance == null)
            return;

        if (LocalizationManager.instance.CurrentLanguage != Language)
        {
            foreach (GameObject target in targets)
            {
                target.SetActive(false);
            }
            return;
        }
        foreach (GameObject target in targets)
        {
            target.SetActive(true);
        }
    }
}
