/*
 * On enable, grows the object from zero to _scaleTo while fading the image from opaque to
 * transparent, both driven by one eased 0-to-1 tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleFadeOnEnable : MonoBehaviour {
    [SerializeField]
    private Image _imageToFade;
    [SerializeField]
    private float _duration = 2;
    [SerializeField]
    private float _scaleTo = 3;

    void OnEnable () {
        LeanTween.cancel(gameObject);
        transform.localScale = Vector3.zero;
        var color = _imageToFade.color;
        // At val 0.5 with the default _scaleTo of 3, the scale is 1.5 and the alpha is 0.5; the
        // RGB values stay as captured at enable.
        LeanTween.value(gameObject, 0, 1, _duration).setEaseOutExpo().setOnUpdate( val => {
            transform.localScale = Vector3.one * val * _scaleTo;
            color.a = 1 - val;

            _imageToFade.color = color;
        });
	}

    void OnDestroy() {
        // Cancelling here stops the update callback from touching this object after it is
        // destroyed.
        LeanTween.cancel(gameObject);
    }
}
