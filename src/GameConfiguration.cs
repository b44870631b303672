/*
 * Scene object that publishes itself as a static instance, survives scene loads, copies its debug
 * flag into the static DebugMode read by PromoData, shows the logger object only in debug mode,
 * optionally starts notifications, and requests 60 fps on Start.
 */
using UnityEngine;

public class GameConfiguration : MonoBehaviour
{
    public static GameConfiguration instance;
    public static bool DebugMode;

    [SerializeField] private bool _debugMode;
    [SerializeField] private GameObject _SRLogger;

    [SerializeField] private bool _useNotifications = true;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        DebugMode = _debugMode;
        _SRLogger.SetActive(DebugMode);

        if (_useNotifications)
        {
            NotificationManager.Initialize();
        }
    }

    private void Start()
    {
        Application.targetFrameRate = 60;
    }
}
