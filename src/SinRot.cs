/*
 * Rocks the local X angle sinusoidally between -maxAngle and maxAngle.
 */
using UnityEngine;

public class SinRot : MonoBehaviour
{
    public float Speed = 10f;
    public float maxAngle = 30;
    
    private void Update()
    {
        transform.localEulerAngles = Vector3.right * Mathf.Sin(Time.time * Speed) * maxAngle;
    }
}
