/*
 * Every time the object is enabled, it pops in by snapping its scale to zero and tweening it to
 * the base scale with an overshooting ease.
 */
using UnityEngine;

public class ScaleAppearance : MonoBehaviour {
    [SerializeField]
    private float _duration = 0.33f;
    [SerializeField]
    bool _ignoreTimeScale;
    Vector3 baseScale = Vector3.one;

    [SerializeField]
    bool SetBaseToVector3one;

    void Awake() {
        // Captured in Awake, before the first OnEnable sets the scale to zero.
        baseScale = SetBaseToVector3one ? Vector3.one : transform.localScale;
    }

    void OnEnable() {
        Animate();
    }

	void Animate () {
        transform.localScale = Vector3.zero;

        // When _ignoreTimeScale is set, the pop-in still plays while time scale is zero.
        LeanTween.scale(gameObject, baseScale, _duration).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(_ignoreTimeScale);
	}
}
