/*
 * Makes the object pulse in scale after StartDelay real seconds, ping-ponging between its base
 * scale and base times ScaleAmount. Disabling it or clicking it cancels the pulse and restores the
 * scale. With UntilClicked set, a click is stored in PlayerPrefs, and once stored the object never
 * breathes again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Breather : MonoBehaviour {
    public float StartDelay = 2;
    public float Duration = 0.8f;
    public float ScaleAmount = 1.14f;
    public bool UntilClicked;

    private Vector3 baseScale;
    void Start() {
        baseScale = transform.localScale;
        if (UntilClicked) {
            // Already clicked in an earlier session: no click listener, and it never breathes.
            if (PlayerPrefs.GetInt(gameObject.name, 0) == 1) {
                return;
            }
            GetComponent<Button>().onClick.AddListener(OnClick);
        }
    }

    void OnEnable() {
        StartCoroutine(DelayedStart());
    }

    void OnDisable() {
        Dismiss();
    }

    void Dismiss() {
        LeanTween.cancel(gameObject);
        transform.localScale = baseScale;
    }

    void OnClick() {
        // The PlayerPrefs key is the GameObject's name, so any objects that share a name also
        // share the clicked state.
        PlayerPrefs.SetInt(gameObject.name, 1);
        Dismiss();
    }

    IEnumerator DelayedStart() {
        yield return new WaitForSecondsRealtime(StartDelay);
        // Checked again after the delay because the click may happen while the coroutine is
        // waiting.
        if (UntilClicked && PlayerPrefs.GetInt(gameObject.name, 0) == 1) {
            yield break;
        }

        Breath();
    }

    void Breath() {
        // The ping-pong loop never ends on its own; only Dismiss cancels it. With ScaleAmount 1.14
        // and a base of 1, it swings between 1 and 1.14 every 0.8 s, and it ignores time scale, so
        // it keeps going while the game is paused.
        LeanTween.scale(gameObject, baseScale * ScaleAmount, Duration).setEase(LeanTweenType.easeInOutSine).
            setLoopPingPong().
            setIgnoreTimeScale(true);
    }
}
