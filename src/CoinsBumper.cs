/*
 * Reacts to a ball hitting a coin bumper. It starts the sender's coin flight, knocks the ball back
 * and tilts the track sideways. It also flashes the glow, shakes the camera, plays a random clip
 * and shows the amount as floating text. Init must run before any collision, since only Init
 * fetches the sender.
 */
using System;
using Assets.Game.Scripts.Gameplay;
using QuadeVo.AtoB;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(AtoBSender))]
public class CoinsBumper : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _glowRenderer;

    public static event Action<int, Vector3> CoinBump;

    public int CoinsAmount = 10;

    private AtoBSender _a2bSender;

    [SerializeField]
    private InstantScoreDisplay _pointsDisplayPrefab;

    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip[] _bumpClips;

    private float _pitch;

    private void Start()
    {

    }

    public void Init(int coinsAmount)
    {
        _a2bSender = GetComponent<AtoBSender>();
        // Keeps the sender's item count equal to the coins awarded.
        _a2bSender.Count = CoinsAmount = coinsAmount;

        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 1.6f);
    }

    private void CreateTextDisplay(int points)
    {
        GameObject display = Instantiate(_pointsDisplayPrefab.gameObject, null);
        var controller = display.GetComponent<InstantScoreDisplay>();
        display.transform.position = transform.position + Vector3.back;
        controller.Show(points.ToString("N0"));
    }


    private void OnCollisionEnter(Collision col)
    {
        LeanTween.cancel(col.gameObject);
        
        _a2bSender.StartFx();


        col.rigidbody.AddForce(-col.relativeVelocity.normalized * 16, ForceMode.Impulse);

        // This is the horizontal contact offset from the ball centre: its direction weighted 0.7
        // plus its raw size. A contact 0.5 to the right gives 0.7 + 0.5 = 1.2, which becomes a
        // side push of -1.56.
        var xOffset = (col.contacts[0].point - col.transform.position).normalized.x * 0.7f + (col.contacts[0].point - col.transform.position).x * 1f;
        // A near-central hit gets a small random offset so the track still tilts.
        if (Mathf.Abs(xOffset) < 0.05f) {
            xOffset = Random.Range(-0.2f, 0.2f);
        }

        SegmentsCreator.instance.SidePushRotation(-xOffset * 1.3f, LeanTweenType.easeInOutSine , 0.65f);

        
 

            var color = _glowRenderer.color;
            color.a = 1;
            _glowRenderer.color = color;
            LeanTween.cancel(_glowRenderer.gameObject);
            LeanTween.value(_glowRenderer.gameObject, 1, 0, 0.22f).setOnUpdate((float a)=>
            {
                // The renderer can be destroyed while the 0.22 s fade runs.
                if (_glowRenderer == null) {
                    return;
                }
                color.a = a;
                _glowRenderer.color = color;
            });
            

        
            CoinBump.SafeInvoke(CoinsAmount, transform.position, true);
            // The shake grows with the amount, so 10 coins give 0.51.
            CameraController.instance.ShakeCanera(CoinsAmount * 0.051f);

            _audioSource.clip = _bumpClips[Random.Range(0, _bumpClips.Length)];
            _audioSource.Play();

            CreateTextDisplay(CoinsAmount);


    }
}
