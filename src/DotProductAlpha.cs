/*
 * Runs in edit mode and at play time. It keeps the sprite counter-rotated against the main camera
 * and sets its alpha from how the camera's forward-plus-right direction lines up with a reference
 * object's forward. That value is passed through an offset and wrapped, then through an alpha
 * curve, scaled by power, and snapped to zero below 0.15.
 */
using UnityEngine;
[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class DotProductAlpha : MonoBehaviour {
    [SerializeField]
    private Transform _comparedObject;
    [SerializeField]
    private float power = 0.5f;

    SpriteRenderer _renderer;
    [Range(0, 1)]
    [SerializeField]
    private float _offset;

    [SerializeField]
    private AnimationCurve _alphaCurve;

    // Use this for initialization
    void Start () {
        _renderer = GetComponent<SpriteRenderer>();
    }

    
    void Update() {
        if (_comparedObject == null || Camera.main == null) {
            return;
        }

        var currentColor = _renderer.color;

        this.transform.rotation = Quaternion.Inverse(Camera.main.transform.rotation);
        // The vector forward+right has length √2, so the dot product lies within ±1.414 and dotter
        // ranges from about -0.21 to 1.21, not strictly 0 to 1.
        var dotter  = (Vector3.Dot(Camera.main.transform.forward + Camera.main.transform.right, _comparedObject.forward) / 2f) + 0.5f;

        // C#'s % keeps the sign, so the extra +1 and second %1 wrap negatives into [0,1): -0.2 % 1
        // = -0.2, then +1 gives 0.8, then % 1 gives 0.8.
        currentColor.a = _alphaCurve.Evaluate(((dotter + _offset) % 1 + 1) % 1) * power;

        if (currentColor.a < 0.15f) {
            currentColor.a = 0;
        }

        _renderer.color = currentColor;
    }
}
