/*
 * Bobs the object around its starting local position along _direction using a sine wave in scaled
 * time: amplitude is _power times the direction's length, and a _speed of 1 gives a cycle of about
 * 6.28 s.
 */
using UnityEngine;

public class HoverMovement : MonoBehaviour {
    [SerializeField]
    private float _speed = 1;
    [SerializeField]
    private float _power = 0.3f;
    [SerializeField]
    private Vector3 _direction;
    Vector3 _basePos;
	void Start () {
        _basePos = transform.localPosition;
	}
	
	
	void Update () {
        transform.localPosition = _basePos + _direction * Mathf.Sin(Time.time * _speed) * _power;
	}
}
