/*
 * Fades a background sprite or particle system once at Start, using WorldBackground's depth-based
 * alpha, shifted by _alphaAddition and then scaled by _alphaMultiplier.
 */
using UnityEngine;
 
public class BackgroundItem : MonoBehaviour {
    [SerializeField] private bool _fadeByDistance;
    [SerializeField, Range(0, 1)] private float _alphaMultiplier = 1;
    [SerializeField, Range(-1, 1)] private float _alphaAddition;
 
    private void Start() {
        if(_fadeByDistance) {
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            // Relies on WorldBackground.instance having been assigned in its Awake.
            float alpha = WorldBackground.instance.GetAlphaByDistance(transform.position);
 
            if(renderer != null) {
                Color col = renderer.color;
                // Example: alpha 0.6, addition 0.2 and multiplier 0.5 give (0.6 + 0.2) * 0.5 =
                // 0.4.
                col.a = (alpha + _alphaAddition) * _alphaMultiplier;
                renderer.color = col;
            }
 
            ParticleSystem particle = GetComponent<ParticleSystem>();
            if(particle != null) {
                // MainModule is a struct view, so assigning startColor through it writes straight
                // to the particle system.
                ParticleSystem.MainModule main = particle.main;
                Color stcol = main.startColor.color;
                stcol.a = (alpha + _alphaAddition) * _alphaMultiplier;
                main.startColor = stcol;
            }
        }
    }
}
