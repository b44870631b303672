/*
 * Shows the current and next level, a progress bar for the player's height within the level, and a
 * fading level-up notice. InternalInit subscribes to LevelManager and Socket events, and
 * InternalOnDestroy removes them. Each progress update also raises LevelProgression with the bar's
 * fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class LevelIndicator : MonoSingleton<LevelIndicator>
{
    [SerializeField] private TextAdapter _levelText;
    [SerializeField] private TextAdapter _nextLevelText;
    [SerializeField] private Image progressBar;
    [SerializeField] private TextAdapter levelUpNotifier;
    [SerializeField] private BonusLevelDeclarer _bonusLevelDeclarer;
    public static event Action<float> LevelProgression;
    
    private int requirement;
    private int currentStatus;

    protected override void InternalInit()
    {
        LevelManager.LevelUp += LevelChanged;
        LevelManager.LevelProgressed += LevelProgressed;
        Socket.FinishedTransaction += OnEndedPachinko;
    }

    void OnEndedPachinko()
    {
        ShowLevelUpMessage(LevelManager.CurrentLevel);
    }

    private void LevelChanged(int level)
    {
        // On a pachinko level reached above y 30 the bonus declarer shows instead; the level
        // message follows in OnEndedPachinko once the Socket transaction finishes.
        if (SegmentsCreator.instance.IsPachinkoLevel(level) && Player.instance.transform.position.y > 30f)
        {
            _bonusLevelDeclarer.Show();
            return;
        }

        ShowLevelUpMessage(level);
    }

    void ShowLevelUpMessage(int level)
    {
        _levelText.text = level.ToString();
        _nextLevelText.text = (level + 1).ToString();
        // The level height is read at each level-up and used as the divisor in UpdateProgressBar.
        requirement = LevelManager.instance.LevelHeight;
        ResetProgressBar();
        // Falls back to "Level {0}" without a LocalizationManager; a localized value needs a {0}
        // placeholder for the level number.
        string levelTranslation = LocalizationManager.instance != null ? LocalizationManager.instance.GetLocalizedValue("Level") : "Level {0}";
        levelUpNotifier.text = string.Format(levelTranslation, level.ToString());
        // Fades the notice in, and DelayedHide fades it out after 3 realtime seconds.
        GenericAnimations.FadeText(levelUpNotifier, 1f, 0.1f);
        StartCoroutine(DelayedHide());
    }

    IEnumerator DelayedHide()
    {
        yield return new WaitForSecondsRealtime(3f);
        GenericAnimations.FadeText(levelUpNotifier, 0f, 0.4f);
    }

    private void LevelProgressed(int playerHeight)
    {
        currentStatus = playerHeight;
        UpdateProgressBar();
    }

    private void UpdateProgressBar()
    {
        // A height of 15 with a level height of 60 gives 0.25; the event passes on the value
        // stored in the bar.
        progressBar.fillAmount = (float) currentStatus / (float) requirement;
        AnimationUtils.SafeInvoke(LevelProgression, progressBar.fillAmount);
    }

    private void ResetProgressBar()
    {
        progressBar.fillAmount = 0;
    }

    protected override void InternalOnDestroy()
    {
        LevelManager.LevelUp -= LevelChanged;
        LevelManager.LevelProgressed -= LevelProgressed;
        Socket.FinishedTransaction -= OnEndedPachinko;
    }
}
