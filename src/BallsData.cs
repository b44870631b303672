/*
 * Editor-created asset listing collectible balls, each with an unlock requirement, rarity weight,
 * world index, sprites and a model prefab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

[CreateAssetMenu(menuName = "New balls data")]
public class BallsData : ScriptableObject
{
    [SerializeField]
    List<CollectibleBallData> _ballsData;

    IReadOnlyCollection<CollectibleBallData> _readOnlyBallsData;

    public IReadOnlyCollection<CollectibleBallData> Balls
    {
        get
        {
            // The read-only wrapper is built once on first access and views the serialized list
            // rather than copying it, so later changes to _ballsData still show through.
            if (_readOnlyBallsData == null)
                _readOnlyBallsData = new ReadOnlyCollection<CollectibleBallData>(_ballsData);

            return _readOnlyBallsData;
        }
    }
}

[Serializable]
public class CollectibleBallData
{
    public string ID;
    public int Requirement;
    public int RarityWeight;
    public int WorldIndex;
    public Sprite CharacterThumbnail;
    public Sprite CollectibleThumbnail;

    public Sprite WorldThumbnailAvailable;
    public Sprite WorldThumbnailUnavailable;

    public GameObject ModelPrefab;

    public Sprite[] Ranks;
}
