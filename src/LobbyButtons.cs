/*
 * Lobby controls: a saved sound toggle, a button that opens the collection scene, and a rate-us
 * action. Start loads "SoundSettings" with 1 as default, applies it, hides the rate-us button's
 * parent, and hides every active descendant whose name contains "Image".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyButtons : MonoBehaviour
{
    [SerializeField] private Sprite[] _soundBtnStates;
    [SerializeField] private Image _buttonImage;
    [SerializeField] private string _facebookPageURL;
    [SerializeField] private Button _rateUsButton;
    [SerializeField] private Button _collectionButton;

    int _sound = 1;

    void Start()
    {
        // The value is 0 or 1 and serves as both volume and sprite index, so _soundBtnStates needs
        // two entries: index 0 for muted, 1 for on.
        _sound = PlayerPrefs.GetInt("SoundSettings", 1);
        ApplySoundChange();
        _rateUsButton.transform.parent.gameObject.SetActive(false);
        _collectionButton.onClick.AddListener(OnCollection);

        // Without the includeInactive argument only active objects are returned, this object among
        // them.
        Transform[] children = this.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)  //遍历  
        {
            Debug.Log("主页=" + children[i].name);
            if (children[i].name.Contains("Image"))
            {
                children[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnCollection()
    {
        SharedUi.instance.LoadCollectionScene(false);
        // The button is disabled for 2 realtime seconds, so repeated clicks in that time do not
        // call LoadCollectionScene again.
        _collectionButton.interactable = false;
        StartCoroutine(ReEnableCollection());
        SharedUi.instance.HideLobbyButtons();
    }

    IEnumerator ReEnableCollection()
    {
        yield return new WaitForSecondsRealtime(2f);
        _collectionButton.interactable = true;
    }

    void OnRateUs()
    {
        // Uses RateGame when it exists, otherwise opens the configured page URL.
        if (RateGame.instance != null)
        {
            RateGame.instance.TriggerRating(true);
        }

        else
        {
            Application.OpenURL(_facebookPageURL);
        }
    }

    public void ToggleSound()
    {
        // Flips between 0 and 1, then applies and saves the new value.
        _sound = _sound == 0 ? 1 : 0;
        ApplySoundChange();
    }

    void ApplySoundChange()
    {
        AudioListener.volume = _sound;
        PlayerPrefs.SetInt("SoundSettings", _sound);
        _buttonImage.sprite = _soundBtnStates[_sound];
    }
}
