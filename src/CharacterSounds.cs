/*
 * Plays a random clip from the serialized arrays when Player raises a bad bump or a super jump,
 * subscribing in Start and unsubscribing in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CharacterSounds : MonoBehaviour {

    [SerializeField]
    private AudioClip[] _badHits; 
    [SerializeField]
    private AudioClip[] _superJump;
    AudioSource _audioSource;
	// Use this for initialization
	void Start () {
        _audioSource = GetComponent<AudioSource>();

        Player.DidBadBump += OnBadBump;
        Player.DidSuperJump += OnSuperJump;
    }

    void OnSuperJump() {
        if (_superJump.Length == 0) {
            return;
        }
        // The super-jump clip is assigned and played on the shared source, so it restarts any
        // super-jump sound already playing.
        _audioSource.clip = _superJump[Random.Range(0, _superJump.Length)];
        _audioSource.Play();
    }

    void OnBadBump() {
        if (_badHits.Length == 0) {
            return;
        }
        // PlayOneShot lets bad-hit sounds overlap instead of cutting each other off.
        _audioSource.PlayOneShot(_badHits[Random.Range(0, _badHits.Length)]);
    }

    void OnDestroy() {
        Player.DidBadBump -= OnBadBump;
        Player.DidSuperJump -= OnSuperJump;
    }
}
