/*
 * Pops a target object into view with an elastic scale-up after a random delay. On each collision
 * it enlarges the object and squashes it back down. Awake records the original scale before
 * setting it to zero, so both tweens return to that size.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    public class ScaleOnCollision : MonoBehaviour
    {
        [SerializeField] private Transform target;
        [SerializeField] private float scaleTo = 1.2f;
        [SerializeField] private float time = 0.2f;
        [SerializeField] private float _appearanceRandomDurationMultiplier = 1;

        private Vector3 baseScale;
        private bool initialized;

        void Awake()
        {
            if (target == null)
            {
                // Falls back to this object's own transform when no target is assigned.
                target = transform;
            }
            baseScale = target.localScale;
            initialized = true;
            target.localScale = Vector3.zero;
            StartCoroutine(RandomAppearance());
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        private IEnumerator RandomAppearance()
        {
            // Waits in real time, so timeScale does not delay the appearance. With a multiplier of
            // 1, the delay is 0 to 0.5 s and the tween takes 0.4 s.
            yield return new WaitForSecondsRealtime(Random.Range(0f, 0.5f*_appearanceRandomDurationMultiplier));
            LeanTween.scale(target.gameObject, baseScale, 0.4f*_appearanceRandomDurationMultiplier).setEase(LeanTweenType.easeOutElastic);
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (!initialized)
            {
                return;
            }
            // Cancels any running appearance or bump tween first, so two tweens do not fight over
            // the scale.
            LeanTween.cancel(target.gameObject);
            // Jumps to scaleTo times the base scale (1.2 by default), then eases back over a fixed
            // 0.2 s.
            target.localScale = baseScale * scaleTo;
            LeanTween.scale(target.gameObject, baseScale, 0.2f).setEase(LeanTweenType.easeOutBack);
        }
    }
}
