/*
 * Keeps one character model as this object's child. At start it loads the ball for the current
 * world. It swaps the model when a level-up changes the world index or when the collection screen
 * selects an ID, and it announces the new thumbnail.
 */
using System;
using System.Linq;
using UnityEngine;

public class CharacterLoader : MonoBehaviour
{
    [SerializeField]
    private BallsData _data;


    public static event Action<Sprite> NewCharacterThumbnail;

    private int _currentCharacter = -1;
    private void Start()
    {
        if (string.IsNullOrEmpty(PlayerProgression.GetPlayerProgress().SelectedBall))
        {
            var first = _data.Balls.First().ID;
        }

        LoadCharacterByIndex(LevelManager.instance.GetWorldIndex());
        CollectionScreen.CharacterSelected += LoadCharacter;
        LevelManager.LevelUp += OnLevelUp;
    }

    private void OnLevelUp(int level)
    {
        int index = LevelManager.instance.GetWorldIndex();
        // Only index-based loads record _currentCharacter, so a choice made on the collection
        // screen stays until the world index changes.
        if (_currentCharacter != index) {
            LoadCharacterByIndex(index);
        }
    }

    public void LoadCharacter(string ID)
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        
        // If no ball has this ID, Find returns null and the next line throws.
        CollectibleBallData data = _data.Balls.ToList().Find((c) => c.ID == ID);
        Instantiate(data.ModelPrefab, transform);
        
        NewCharacterThumbnail.SafeInvoke(data.CharacterThumbnail);
        Player.instance.ChangedCharacter();
    }

    public void LoadCharacterByIndex(int index) {
		LoadCharacter(_data.Balls.ToList().Find((c) => c.WorldIndex == index).ID);
        _currentCharacter = index;
    }

    private void OnDestroy()
    {
        CollectionScreen.CharacterSelected -= LoadCharacter;
        LevelManager.LevelUp -= OnLevelUp;

    }
}
