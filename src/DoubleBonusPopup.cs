/*
 * Popup that offers a coin prize for a rewarded video: Show stores the amount, sets Time.timeScale
 * to 0 and scales the panel in. On a successful video the stored amount goes to
 * GameManager.OnCoinReceived, and the popup closes either way. The static instance is set in
 * Awake, so the last popup to wake is the one reached through it.
 */
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class DoubleBonusPopup : MonoBehaviour
{
    [SerializeField] private TextAdapter _prizeAmount;
    [SerializeField] private Transform _panel;
    [SerializeField] private Button _rvButton;
    [SerializeField] private Button[] _closeButtons;

    public static DoubleBonusPopup instance;

    private int _originalPrize;
    [SerializeField]
    private string _text;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _rvButton.onClick.AddListener(OnButtonClicked);
        foreach (var button in _closeButtons)
        {
            button.onClick.AddListener(OnClose);
        }
    }

    public void Show(int amount)
    {
        _originalPrize = amount;
        _panel.localScale = Vector3.zero;
        _panel.gameObject.SetActive(true);
        Time.timeScale = 0;
        
        // The tween ignores time scale because scaled time was just stopped; otherwise the panel
        // would stay at zero size.
        LeanTween.scale(_panel.gameObject, Vector3.one, 0.3f).setEaseOutBack().setIgnoreTimeScale(true);
        
        // _text is a format string whose {0} takes the amount, so "Get {0}" with 50 shows "Get
        // 50".
        _prizeAmount.text = string.Format(_text, _originalPrize);
    }

    public void Hide()
    {
        // Unlike OnClose, this leaves Time.timeScale unchanged.
        _panel.gameObject.SetActive(false);
    }

    private void OnButtonClicked()
    {
        IronSourceManager.instance.ShowRV(OnRVCompleted);
    }

    private void OnClose()
    {
        _panel.gameObject.SetActive(false);
        Time.timeScale = 1;
    }

    private void OnRVCompleted(bool success)
    {
        if (success)
        {
            GameManager.instance.OnCoinReceived(_originalPrize);
        }

        // Runs on failure too, so the popup always closes and time resumes.
        OnClose();
    }
}
