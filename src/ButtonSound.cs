/*
 * Plays the serialized click clip on this object's AudioSource each time the sibling Button is
 * clicked, and unsubscribes from the Button when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(AudioSource))]
public class ButtonSound : MonoBehaviour {

    AudioSource _audioSource;
    Button _button;

    [SerializeField]
    private AudioClip _clickSound;

	// Use this for initialization
	void Start () {
        _audioSource = GetComponent<AudioSource>();
        _audioSource.clip = _clickSound;
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClicked);
    }

    void OnClicked() {
        _audioSource.Play();
    }

    void OnDestroy() {
        // The null check covers the case where Start never ran or no Button was found.
        if (_button != null) {
            _button.onClick.RemoveListener(OnClicked);
        }
    }
}
