/*
 * Produces a decaying shake as a position offset and a rotation that other components read and
 * apply themselves. Shake adds force and starts a LeanTween that drives decay from 1 to 0 over
 * shakeDuration. While shouldShake is set, Update calls WorkIt, which computes sine-based offsets
 * scaled by decay and force. When the tween completes, shaking stops and the force resets to zero.
 */
using UnityEngine;
namespace Assets.Game.Scripts.Gameplay
{
    public class Shakeable : MonoBehaviour
    {
        [Header("Configuration")]
        [Range(0.001f, 5f)] public float masterSpeed = 1.0f;
        [Range(0.001f, 5f)] public float masterSize = 1.0f;
        [Range(0.001f, 5f)] public float shakeDuration = 1;
        [Range(0.001f, 5f)] public float rotationAmount = 2.0f;

        [HideInInspector] public Vector3 outputMovement;
        [HideInInspector] public Quaternion outputRotation;

        private float decay = 1;
        [HideInInspector]public bool shouldShake;
        private float timeOfShake;
        private float shakeForce;

        private float rotor1;
        private float rotor2;
        private float rotor3;
        private float rotor4;

        void Start()
        {

        }

        void Update()
        {
            // Number keys 1 to 4 trigger test shakes of increasing force.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                Shake(0.1f);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                Shake(0.2f);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                Shake(0.5f);
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                Shake(1f);
            }

            if (!shouldShake)
            {
                return;
            }

            WorkIt();
        }

        public void Shake(float force)
        {
            // Cancels the earlier decay tween so its completion callback cannot zero the force
            // mid-shake. Repeated calls add to the force and restart the decay from 1.
            LeanTween.cancel(gameObject);
            shakeForce += force;
            decay = 1;
            // The phase of the sine waves is measured from this moment.
            timeOfShake = Time.time;

            shouldShake = true;
            LeanTween.value(gameObject, 1f, 0f, shakeDuration).setEase(LeanTweenType.easeOutSine).setOnUpdate((float val) =>
            {
                decay = val;
            }).setOnComplete(() =>
            {
                shouldShake = false;
                shakeForce = 0;
            });
        }

        private void WorkIt() 
        {
            // The frequencies 200, 300, 220 and 150 are multiplied by decay, so the wobble slows
            // and shrinks as decay falls.
            rotor1 = Mathf.Sin((Time.time - timeOfShake) * (200 * decay) * masterSpeed) * decay;
            rotor2 = Mathf.Sin((Time.time - timeOfShake) * (300 * decay) * masterSpeed) * decay;
            rotor3 = Mathf.Sin((Time.time - timeOfShake) * (220 * decay) * masterSpeed) * decay;
            rotor4 = Mathf.Sin((Time.time - timeOfShake) * (150 * decay) * masterSpeed) * decay;

            outputMovement.x = rotor1 * masterSize * shakeForce;
            outputMovement.y = rotor2 * masterSize * shakeForce;
            // rotor3 sets the rotation angle, and rotor4 tilts the axis away from straight back.
            outputRotation = Quaternion.AngleAxis(rotor3 * shakeForce * rotationAmount, Vector3.back + Vector3.up * rotor4 * rotationAmount);

            // Force also shrinks each frame by decay, so it fades faster than decay alone. For
            // example, decay 0.9 for three frames leaves 0.9³ ≈ 0.73 of the force.
            shakeForce *= decay;
        }
    }
}
