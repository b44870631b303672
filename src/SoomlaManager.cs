using UnityEngine;
using Soomla.Traceback;

public class SoomlaManager : MonoBehaviour
{
    public string AppKey;

    void Awake()
    {
        // Survives scene loads, so reporting stays set up after the first scene.
        DontDestroyOnLoad(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        var deviceId = SystemInfo.deviceUniqueIdentifier;
        SoomlaTraceback.Initialize(AppKey, deviceId);
    }
}
