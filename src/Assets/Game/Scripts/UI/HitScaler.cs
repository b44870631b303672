/*
 * Gives an object a quick punch: Hit jumps its scale to hitSize times the scale captured in Awake,
 * then tweens it back over animationTime with either the inspector curve or an ease-out sine.
 */
using UnityEngine;
 
namespace Assets.Game.Scripts.UI {
    public class HitScaler : MonoBehaviour {
        [SerializeField] private float animationTime = 0.1f;
        [SerializeField] private float hitSize = 1.1f;
 
        private Vector3 baseScale;
        [SerializeField] private AnimationCurve customCurve;
        [SerializeField] private bool useCustomCurve;
        private AnimationCurve curve;
        void Awake() {
            baseScale = transform.localScale;
        }
 
        public void Hit(float force = 1) {
            // Cancelling first means repeated hits restart from the enlarged size instead of
            // stacking, and the scale never drifts from baseScale.
            LeanTween.cancel(gameObject);
            transform.localScale = baseScale * hitSize;
            if(useCustomCurve) {
                LeanTween.scale(gameObject, baseScale, animationTime).setEase(customCurve);
            }
            else {
                LeanTween.scale(gameObject, baseScale, animationTime).setEase(LeanTweenType.easeOutSine);
            }
        }
    }
}
