using UnityEngine;

/// <summary>
/// Turns its object about its own Y axis at a steady speed.
/// </summary>
public class Rotator : MonoBehaviour
{
    /// <summary>
    /// Degrees per second of scaled time; negative turns the other way.
    /// </summary>
    [SerializeField] private float _speed = 30f;

    void Update()
    {
        transform.localRotation *= Quaternion.Euler(0f, _speed * Time.deltaTime, 0f);
    }
}
