/*
 * Static tween helpers built on LeanTween. The three fade helpers animate only the alpha of a text
 * adapter, UI image or sprite renderer from its current value to a target. ScaleBump snaps an
 * object to a given scale and springs it back to one. Each helper first cancels every tween on the
 * target's GameObject, so a new call replaces one still running.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericAnimations : MonoBehaviour {
    public static void FadeText(Assets.Scripts.UI.TextAdapter adapter, float to = 0, float time = 0.4f) {
        if (adapter == null) {
            return;
        }
        // This also cancels non-fade tweens on the same GameObject, such as scale tweens.
        LeanTween.cancel(adapter.gameObject);
        // The RGB values are taken once here, so any color change made elsewhere during the fade
        // is overwritten on each update.
        var initialColor = adapter.color;
        LeanTween.value(adapter.gameObject, adapter.color.a, to, time).
            setEase(LeanTweenType.easeInOutSine).
            setOnUpdate(
            val => {
                // Unity's overloaded == reports a destroyed component as null, so the callback
                // stops writing once the target is gone.
                if (adapter == null) {
                    return;
                }
                initialColor.a = val;
                adapter.color = initialColor;
            });
    }

    public static void FadeUIImage(Image image, float to = 0, float time = 0.4f) {
        if (image == null) {
            return;
        }
        LeanTween.cancel(image.gameObject);
        var initialColor = image.color;
        LeanTween.value(image.gameObject, image.color.a, to, time).
            setEase(LeanTweenType.easeInOutSine).
            setOnUpdate(
            val => {
                if (image == null) {
                    return;
                }
                initialColor.a = val;
                image.color = initialColor;
            });
    }

    public static void FadeSpriteRenderer(SpriteRenderer image, float to = 0, float time = 0.4f) {
        if (image == null) {
            return;
        }
        LeanTween.cancel(image.gameObject);
        var initialColor = image.color;
        LeanTween.value(image.gameObject, image.color.a, to, time).
            setEase(LeanTweenType.easeInOutSine).
            setOnUpdate(
            val => {
                if (image == null) {
                    return;
                }
                initialColor.a = val;
                image.color = initialColor;
            });
    }

    public static void ScaleBump(GameObject go, float bumpSize, float duration) {
        LeanTween.cancel(go);
        // The final scale is always Vector3.one, whatever it was before; easeOutBack overshoots
        // slightly before settling.
        go.transform.localScale = Vector3.one * bumpSize;
        LeanTween.scale(go, Vector3.one, duration).setEase(LeanTweenType.easeOutBack);
    }
}
