/*
 * Loads one language's strings from a JSON text asset into a key-value dictionary and answers
 * lookups by key. Awake picks the CN asset for any of the three Chinese system languages and EN
 * otherwise. LoadLocalizedText can be called again later to switch language, replacing the whole
 * dictionary. GetIsReady turns true after the first load finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    private Dictionary<string, string> localizedText;
    private bool isReady = false;
    private string missingTextString = "Localized text not found";

    public TextAsset EN;
    public TextAsset CN;
    public string CurrentLanguage = "EN";

    /// <summary>
    /// A duplicate destroys its object but still goes on to load text.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            LoadLocalizedText("CN");
            return;
        }

        LoadLocalizedText("EN");
    }

    //Load Text Data From Json Reader
    public void LoadLocalizedText(string language)
    {
        CurrentLanguage = language;
        TextAsset langTextFile = null;

        // Any code other than "CN" falls back to the EN asset, so "FR" loads English text while
        // CurrentLanguage still records "FR".
        if (CurrentLanguage == "CN")
            langTextFile = CN;
        else
            langTextFile = EN;

        // A new dictionary is built on each call, so keys from the previous language never linger.
        localizedText = new Dictionary<string, string>();
        LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(langTextFile.text);

        for (int i = 0; i < loadedData.items.Length; i++)
        {
            // Add throws on a key repeated in the JSON, which stops the load before isReady is
            // set.
            localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
        }

        Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");
        // Nothing resets this to false, so it stays true through later reloads.
        isReady = true;
    }

    /// <summary>
    /// Unknown keys give a fixed placeholder and not null. This throws if called before loading.
    /// </summary>
    public string GetLocalizedValue(string key)
    {
        string result = missingTextString;
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }

        return result;
    }

    public bool GetIsReady()
    {
        return isReady;
    }
}
