/*
 * Debug overlay: a toggle button shows or hides a panel, another button switches ad delivery on
 * IronSourceManager, and a public method wipes all saved preferences. The object destroys itself
 * when a GameConfiguration instance exists and debug mode is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Button _toggleButton;
    [SerializeField] private Button _adsButton;
    [SerializeField] private Assets.Scripts.UI.TextAdapter _adsBtnText;

    private bool isOpened;

    void Start()
    {
        _panel.SetActive(false);
        _toggleButton.onClick.AddListener(OnTogglePanel);

        // With no GameConfiguration instance the panel stays. Destroy runs at the end of the
        // frame, so the rest of Start still executes.
        if (GameConfiguration.instance != null && !GameConfiguration.DebugMode)
        {
            Destroy(gameObject);
        }

        if (IronSourceManager.instance == null)
        {
            Destroy(_adsButton.gameObject);
        }
        else
        {
            _adsButton.onClick.AddListener(OnToggleAds);
            // The label shows the current Deliver state.
            _adsBtnText.text = IronSourceManager.instance.Deliver ? "Ads On" : "Ads Off";
        }
    }

    public void DeletePlayerProgression()
    {
        // Removes every PlayerPrefs key, including the "SoundSettings" value LobbyButtons reads.
        PlayerPrefs.DeleteAll();
    }

    void OnToggleAds()
    {
        var adsOn = !IronSourceManager.instance.Deliver;
        IronSourceManager.instance.Deliver = adsOn;
        _adsBtnText.text = adsOn ? "Ads On" : "Ads Off";
    }

    void OnTogglePanel()
    {
        isOpened = !isOpened;
        _panel.SetActive(isOpened);

        // Each open or close also destroys the HyperPromoPopup singleton's object, if there is
        // one.
        if (MonoSingleton<Assets.HyperPromo.Scripts.HyperPromoPopup>.instance != null)
        {
            Destroy(MonoSingleton<Assets.HyperPromo.Scripts.HyperPromoPopup>.instance.gameObject);
        }
    }

    void Update()
    {

    }
}
