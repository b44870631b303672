/*
 * Pauses the game and announces the newly unlocked world. The ball entry for the current world
 * index is shown first with its unavailable thumbnail; after one real-time second it swaps to the
 * available one with a scale pop. Clicking the button unpauses and hides the panel.
 */
using Assets.Game;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
 
public class WorldAnnouncement : MonoBehaviour {
    [SerializeField] private TextAdapter _textOBj;
    [SerializeField] private string _text = "NEW WORLD UNLOCKED!";
    [SerializeField] private Image _thumbnail;
    [SerializeField] private Button _button;
    [SerializeField] private BallsData _metadata;
 
    private void Start() {
        TimeManager.instance.SetPause(true);
 
        _button.onClick.AddListener(OnClick);
 
        int index = LevelManager.instance.GetWorldIndex(false);
 
        // First throws InvalidOperationException if no ball has this world index.
        CollectibleBallData ballData = _metadata.Balls.First(c => c.WorldIndex == index);
 
        _textOBj.text = _text;
        _thumbnail.sprite = ballData.WorldThumbnailUnavailable;
 
        StartCoroutine(DelayedRevealImage(ballData.WorldThumbnailAvailable));
 
        GameManager.instance.HideComboText();
    }
 
    private IEnumerator DelayedRevealImage(Sprite sprite) {
        // The real-time wait and the time-scale-free tween keep the reveal running even if the
        // pause stops scaled time.
        yield return new WaitForSecondsRealtime(1);
 
        _thumbnail.transform.localScale = Vector3.one * 1.2f;
 
        _thumbnail.sprite = sprite;
        LeanTween.scale(_thumbnail.gameObject, Vector3.one, 0.3f).setEaseOutBack().setIgnoreTimeScale(true);
    }
 
    private void OnClick() {
        TimeManager.instance.SetPause(false);
 
        gameObject.SetActive(false);
    }
}
