/*
 * Drives a ten-step UI scale for the current world. On each LevelUp it colours the passed steps,
 * moves the player indicator to the level's step and shows the next world's character thumbnail.
 * Between level-ups, LevelProgression moves the indicator within the step.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WorldProgression : MonoBehaviour
{
    [SerializeField] RectTransform _playerIndicator;
    [SerializeField] Image _nextCharacterThumbnail;
    [SerializeField] Transform _scaleContainer;
    [SerializeField] BallsData _data;
    [SerializeField] Sprite _endWorldThumbnail;
    [SerializeField] Color _passedColor;
    [SerializeField] Color _unpassedColor;
    private RectTransform _mainTransform;
    private int _currentLevel;


    void Start()
    {
        LevelManager.LevelUp += OnLevelUp;
        LevelIndicator.LevelProgression += OnProgression;
        _mainTransform = GetComponent<RectTransform>();
    }
    private void OnLevelUp(int level)
    {
        // Gives the level within its world, so level 13 gives 2.
        _currentLevel = (LevelManager.CurrentLevel - 1) % 10;
        UpdateScaleColor();
        _playerIndicator.anchoredPosition = Vector2.up * (_mainTransform.sizeDelta.y / 10f) * _currentLevel;
        _nextCharacterThumbnail.sprite = GetNextCharacterThumbnail();
    }
    private Sprite GetNextCharacterThumbnail()
    {
        int nextWorld = LevelManager.instance.GetWorldIndex() + 1;
        // The division is integer before the float cast. With 8 balls, worlds 1-7 give rank 0 and
        // worlds 8-15 give rank 1.
        int rankIndex = Mathf.CeilToInt((float) (nextWorld/_data.Balls.Count));
        int moddedWorld = nextWorld % 8;
        print($"World index is {nextWorld} rank index is {rankIndex} modded world is {moddedWorld}");
        // Beyond the first ball's last rank, the end-of-worlds thumbnail is shown instead.
        if (rankIndex > _data.Balls.First().Ranks.Count() - 1) return _endWorldThumbnail;
        return _data.Balls.ToList().Find(c => c.WorldIndex == moddedWorld).Ranks[rankIndex];
    }
    private void UpdateScaleColor()
    {
        for (int i = 0; i < 10; i++)
        {
            var color = _unpassedColor;
            if (i < _currentLevel)
                color = _passedColor;
            // Children are ordered top-down, so step 0 is the last child.
            _scaleContainer.GetChild(9 - i).GetComponent<Image>().color = color;
        }
    }
    private void OnProgression(float percentage)
    {
        float stepHeight = _mainTransform.sizeDelta.y / 10f;
        // With step 2, progress 0.5 and a height of 500, the indicator sits at 2.5 * 50 = 125.
        _playerIndicator.anchoredPosition = Vector2.up * (_currentLevel + percentage) * stepHeight;
    }
    private void OnDestroy()
    {
        LevelIndicator.LevelProgression -= OnProgression;
        LevelManager.LevelUp -= OnLevelUp;
    }
}
