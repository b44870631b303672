/*
 * Serializable key and value pairs forming one language's localization table.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}

[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;    
}
