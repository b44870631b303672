/*
 * Owns Time.timeScale. It eases time into a brief slow motion and back, eases back to normal speed
 * after a socket, and sets or clears a pause. The instance is set in Awake. While IsPaused is set,
 * both slow-motion calls do nothing. SocketSlowMo and SetPause cancel any tween running on this
 * object before starting their own.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour {
    public static TimeManager instance;

    public bool IsPaused;

    void Awake() {
        instance = this;
    }

    public	void SlowMoAndBack() {
        if (Time.timeScale == 0 || IsPaused) {
            return;
        }
        // Time scale drops from 1 to 0.33 over 0.2 s. These tweens do not ignore time scale, so
        // their durations stretch as time slows.
        LeanTween.value(gameObject, 1, 0.33f, 0.2f).
        setEaseInOutSine().
        setOnUpdate(val => {
            Time.timeScale = val;
        }).setOnComplete(() => {
            // The recovery tween starts at 0.3, not 0.33, and rises to 1 over 0.8 s.
            LeanTween.value(gameObject, 0.3f, 1, 0.8f).
                 setEaseInOutSine().
                 setOnUpdate(val => {
                     Time.timeScale = val;
                 });
        });
    }

    public void SocketSlowMo() {
        if (IsPaused) {
            return;
        }
        // Cancelling stops any slow-motion tween still running, so it cannot overwrite the new
        // value.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, Time.timeScale, 1, 1).
             setEaseInOutSine().
             setIgnoreTimeScale(true).
             setOnUpdate(val => {
            Time.timeScale = val;
        });

    }

    public void SetPause(bool pause) {
        IsPaused = pause;

        LeanTween.cancel(gameObject);

        float target = pause ? 0 : 1;

        if (target == 1) {
            // The tween ignores time scale because at a time scale of 0 a scaled tween would never
            // advance; resuming takes two real seconds.
            LeanTween.value(gameObject, Time.timeScale, 1, 2).
            setEaseInOutSine().
            setIgnoreTimeScale(true).
            setOnUpdate(val => {
                Time.timeScale = val;
            });
            
        } else {
            // Pausing is immediate, and the cancel above stops any running tween from raising the
            // time scale again.
            Time.timeScale = 0;
        }
    }

    void Update() {
    }
}
