/*
 * Shows a timed continue offer after a run: a fill bar drains over Cooldown seconds while the
 * player can watch a video to continue or skip. Continue is raised with false on skip or timeout
 * and with true from RVCompleted. Enabling the object resets the clock and starts a ping-pong
 * scale tween on the video button, which is cancelled on disable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ContinueScreen : MonoBehaviour
{
    [SerializeField] private Button RVButton;
    [SerializeField] private Button SkipButton;
    [SerializeField] private Assets.Scripts.UI.TextAdapter _scoreText;
    [SerializeField] private Assets.Scripts.UI.TextAdapter _highScoreText;
    [SerializeField] private Image fillBack;
    [SerializeField] private Image fillFront;
    public bool Squeeze = true;
    public float Cooldown = 4f;
    private float _startTime;
    public static event Action<bool> Continue;

    private void Start()
    {
        RVButton.onClick.AddListener(OnRvClicked);
        SkipButton.onClick.AddListener(OnSkip);
        SharedUi.instance.HideLobbyButtons();
    }

    private void OnSkip()
    {
        GameOver();
    }

    public void Show(int score, int highscore)
    {
        _scoreText.text = score.ToString("N0");
        _highScoreText.text = highscore.ToString("N0");
        gameObject.SetActive(true);
        SDK.showInters();

    }

    private void AnimateRVButton()
    {
        // The scale is reset before a new tween so each showing starts from normal size.
        RVButton.transform.localScale = Vector3.one;
        if (Squeeze)
        {
            // Squeeze narrows the button while stretching it vertically; otherwise it grows evenly
            // to 1.2.
            LeanTween.scale(RVButton.gameObject, new Vector3(0.85f, 1.2f,1), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }
        else
        {
            LeanTween.scale(RVButton.gameObject, new Vector3(1.2f, 1.2f, 1), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }

    }


    private void OnEnable()
    {
        _startTime = Time.time;
        AnimateRVButton();
    }

    private void OnDisable()
    {
        LeanTween.cancel(RVButton.gameObject);
    }
    public void OnRvClicked()
    {

        Debug.Log("点击继续=" + transform.name);
        SDK.showdVideo(transform.name);
    }
    public void RVCompleted()
    {
        Continue(true);
    }


    private void GameOver()
    {
        AnimationUtils.SafeInvoke(Continue, false);
    }

    private void Update()
    {
        // Uses scaled Time.time, so the bar stops while timeScale is 0. With a Cooldown of 4 and 1
        // s elapsed, the fraction is 0.25 and the front fill 0.75.
        var elapsedFraction = (Time.time - _startTime) / Cooldown;
        if (elapsedFraction >= 1)
        {
            GameOver();
            return;
        }

        fillFront.fillAmount = 1f - elapsedFraction;
        if (fillBack != null)
        {
            // The back bar stays 0.007 ahead of the front, so a thin edge shows; 0.75 gives 0.757.
            fillBack.fillAmount = fillFront.fillAmount + 0.007f;
        }

    }
}
