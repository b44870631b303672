/*
 * Each frame, tilts the object against the segment creator's RotationOutput. The value is smoothed
 * with SmoothDamp and applied as both roll and, scaled by _rotationYMultiplier, yaw, while the x
 * angle is kept.
 */
using UnityEngine;

public class RotateByPole : MonoBehaviour {
    [SerializeField]
    private float _rotationForce = 1;
    [SerializeField]
    private float _rotationYMultiplier = 1;

    Quaternion _lastRotation;

    float _smoothedRotation;
    [SerializeField]
    private float _mass = 0.1f;
    float _smoothRotVel;

    // Use this for initialization
    void Start () {
        
    }

    void SetSideRotation(float sideMovement) {
        // _mass is used as the smooth time; a RotationOutput of 10 with force 1 eases toward -10
        // degrees.
        _smoothedRotation = Mathf.SmoothDamp(_smoothedRotation, sideMovement * _rotationForce, ref _smoothRotVel, _mass);

        transform.localRotation = Quaternion.Euler(
            transform.localRotation.eulerAngles.x, 
            transform.localRotation.eulerAngles.y, 
            _smoothedRotation);

        // This second assignment sets the final rotation: yaw is the smoothed value times the
        // multiplier, and roll is the smoothed value itself.
        transform.localRotation = Quaternion.Euler(
            transform.localRotation.eulerAngles.x,
            _smoothedRotation * _rotationYMultiplier,
            _smoothedRotation);
    }

    void Update() {
        if (SegmentsCreator.instance == null) {
            return;
        }
        SetSideRotation(-SegmentsCreator.instance.RotationOutput);
    }
}
