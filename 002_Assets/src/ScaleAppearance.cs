using UnityEngine;

public class ScaleAppearance : MonoBehaviour {
    [SerializeField]
    private float _duration = 0.33f;
    [SerializeField]
    bool _ignoreTimeScale;
    Vector3 baseScale = Vector3.one;

    [SerializeField]
    bool SetBaseToVector3one;

    void Start() {
        // Captured in Start, which runs after the first OnEnable, so the first pop-in targets
        // Vector3.one.
        baseScale = SetBaseToVector3one ? Vector3.one : transform.localScale;
    }

    void OnEnable() {
        Animate();
    }

	void Animate () {
        // Starts from zero so every enable pops in from nothing.
        transform.localScale = Vector3.zero;

        LeanTween.scale(gameObject, baseScale, _duration).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(_ignoreTimeScale);
	}
}
