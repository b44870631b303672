/*
 * Makes the required Light flicker by setting its intensity every frame to a random float between
 * MinIntensity and MaxIntensity.
 */
using UnityEngine;
 
[RequireComponent(typeof(Light))]
public class RandomLight : MonoBehaviour {
    [SerializeField] private float MinIntensity;
    [SerializeField] private float MaxIntensity;
 
    private Light _light;
    private void Start(){
        _light = GetComponent<Light>();
    }
 
    private void Update(){
        if(_light == null) { return; }
 
        _light.intensity = Random.Range(MinIntensity, MaxIntensity);
    }
}
