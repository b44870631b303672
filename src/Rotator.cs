using UnityEngine;

/// <summary>
/// Turns its object about its own Y axis at a steady speed.
/// </summary>
public class Rotator : MonoBehaviour
{
    /// <summary>
    /// Degrees per second of scaled time; negative turns the other way.
    /// </summary>
    public float speed = 30f;

    void Update()
    {
        transform.localRotation *= Quaternion.Euler(0f, speed * Time.deltaTime, 0f);
    }
}
