/*
 * When the app returns from pause, this freezes time, shows a 3-2-1 countdown, then eases
 * Time.timeScale from 0 back to 1 over one second. OnApplicationPause starts it only on a
 * paused-to-resumed change while the game-over screen is inactive. StartCountdown can also be
 * called directly, and isCounting blocks a second start while one is running.
 */
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using System.Collections;
using UnityEngine;
 
public class ResumeCountdown : MonoBehaviour {
    [SerializeField] private TextAdapter _countdownText;
    [SerializeField] private GameOverScreen _gameOverScreen;
 
    private bool isPaused;
    private bool isCounting;
    private bool _hasFocus = true;
 
    private void OnApplicationPause(bool pauseStatus) {
        // isPaused still holds the previous state here. It is updated only afterwards, at the end
        // of the method.
        if(isPaused && !pauseStatus && !_gameOverScreen.isActiveAndEnabled) {
            StartCountdown();
        }
 
        isPaused = pauseStatus;
    }
 
    public void StartCountdown() {
        if(isCounting) { return; }
        print("Sratring countdown");
 
        isCounting = true;
 
        Time.timeScale = 0;
 
        StopAllCoroutines();
        StartCoroutine(CountdownCor());
    }
 
    private IEnumerator CountdownCor() {
        _countdownText.text = "3";
        _countdownText.gameObject.SetActive(true);
        Animate();
 
        // Real-time waits are needed because timeScale is 0, and scaled waits would never finish.
        yield return new WaitForSecondsRealtime(1);
 
        _countdownText.text = "2";
        Animate();
 
        yield return new WaitForSecondsRealtime(1);
 
        _countdownText.text = "1";
        Animate();
 
        yield return new WaitForSecondsRealtime(1);
 
        _countdownText.gameObject.SetActive(false);
 
        LeanTween.cancel(gameObject);
 
        // Ignoring time scale lets this tween advance while timeScale starts at 0. Each update
        // writes the eased value straight into timeScale.
        LeanTween.value(gameObject, 0, 1, 1f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(
             (float val) => {
                 Time.timeScale = val;
             }
        ).setIgnoreTimeScale(true);
 
        isCounting = false;
    }
 
    private void Animate() {
        _countdownText.transform.localScale = Vector3.one * 1.3f;
        LeanTween.scale(_countdownText.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutElastic).setIgnoreTimeScale(true);
    }
}
