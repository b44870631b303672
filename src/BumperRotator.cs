/*
 * Swings the object about Y from its starting yaw.
 */
using UnityEngine;
using static Segment;

public class BumperRotator : MonoBehaviour {
    public BumperMovement movement;
    
    Vector3 _rotationSpeed = Vector3.zero;

    Vector3 initRot;

    void Start() {
        if (movement != null) {
            _rotationSpeed.y = movement.speed;
        }

        initRot = transform.localRotation.eulerAngles;
    }
    
    void Update() {
        if (movement == null || movement.speed == 0) {
            return;
        }

        // The sine spans -angle to angle. Halving it and adding angle/2 maps that to 0 to angle,
        // so an angle of 60 swings the yaw between the start and 60 degrees beyond it.
        float value = Mathf.Sin(Time.time * movement.speed) * movement.angle;
        transform.localRotation = Quaternion.AngleAxis(initRot.y + value / 2f + movement.angle / 2f, Vector3.up);        
    }
}
