/*
 * Squashes and stretches the body transform based on its vertical movement each physics step.
 * Upward motion makes the body narrower and taller, and downward motion makes it wider and
 * flatter. Results outside _sizeLimit are discarded. The static instance is set in Awake, so the
 * last one to wake wins.
 */
using UnityEngine;

public class CharacterSqueeze : MonoBehaviour {
    public static CharacterSqueeze instance;

    [Range(0,1)]
    [SerializeField]
    private float _scaleForce = 1;
    [SerializeField]
    private float _sizeLimit = 3;

    float _lastY;
    Vector3 _baseScale;
    [SerializeField]
    private Transform _bodyTransform;

    Player _player;

    void Awake() {
        instance = this;
    }

    void Start() {
        if (_bodyTransform == null) {
            _bodyTransform = transform;
        }

        _lastY = _bodyTransform.position.y;
        _baseScale = _bodyTransform.localScale;
    }

    public void Reset() {
        _baseScale = _bodyTransform.localScale = Vector3.one;
    }

    void FixedUpdate() {
        if (Time.timeScale == 0 || _scaleForce == 0) {
            return;
        }
        float yPlus = _bodyTransform.position.y - _lastY;

        float dissipation = yPlus * _scaleForce;
        // Adds up to 20 % random extra deformation. For example, yPlus 0.1, force 1 and random
        // value 0.5 give 0.1 + 0.01 = 0.11, so x = 0.89.
        dissipation += Random.value * 0.2f * yPlus;

        float x = _baseScale.x - dissipation;
        // Dividing by x keeps x*y equal to the base y: with base 1 and x 0.89, y is about 1.124.
        // An x of zero gives infinity, which the limit check below rejects.
        float y = _baseScale.y / x;

        if (Mathf.Abs(x) > _sizeLimit || Mathf.Abs(y) > _sizeLimit) {
            // Returning here leaves _lastY unchanged, so the next step measures the displacement
            // from the last accepted position.
            return;
        }

        Vector3 newScale = new Vector3(x, y, x);

        _bodyTransform.localScale = newScale;

        _lastY = _bodyTransform.position.y;
    }

    void OnApplicationPause(bool pause) {
        // Only the visible scale is reset here; _baseScale keeps its value.
        _bodyTransform.localScale = Vector3.one;
    }
}
