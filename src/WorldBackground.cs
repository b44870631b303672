/*
 * Fills a box area with random background props for the current world and keeps it stocked. A
 * world's set, chosen by LevelManager's world index, supplies prop prefabs, a count, spread
 * factors, an object to switch on, and two themes passed to ThemeChanger. Every collider leaving
 * the trigger is destroyed, whether or not it was spawned here, and each exit spawns one
 * replacement at the top edge. On level up the background is rebuilt a frame later, and old props
 * are cleared only when the world changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
 
[Serializable]
public class WorldBackgroundSet {
    /// <summary>
    /// The number of props spawned by each CreateInitialPattern call.
    /// </summary>
    public int MaxAmount = 30;
    /// <summary>
    /// Scales depth from min.z. Example: min.z 0, max.z 10, ZSpread 0.5 put props at z between 0
    /// and 5.
    /// </summary>
    public float ZSpread = 1;
    /// <summary>
    /// Multiplies the random x coordinate itself, so values above 1 push props further from world x
    /// = 0.
    /// </summary>
    public float XSpread = 1;
    public GameObject[] BackgroundItems;
    public GameObject ObjectToActivate;
    public Theme _theme1;
    public Theme _theme2;
}
 
public class WorldBackground : MonoBehaviour {
    public static WorldBackground instance;
 
    [SerializeField] private WorldBackgroundSet[] _worldsArt;
 
    [SerializeField] private BoxCollider _areaCollider;
 
    private int _worldIndex;
    private WorldBackgroundSet _currentSet;
    /// <summary>
    /// Static, so it outlives this component. Start's DestroyPreviousBackground destroys whatever
    /// an earlier instance left in it.
    /// </summary>
    private static List<GameObject> _spawnedItems;
    private int _currentLevelLoaded;
 
    private void Awake() {
        instance = this;
    }
 
    void Start() {
        DestroyPreviousBackground();
 
        _spawnedItems = new List<GameObject>();
 
        StartCoroutine(CreateWorldBackground(false));
 
        LevelManager.LevelUp += OnLevelUp;
    }
 
    private void OnLevelUp(int level) {
        // Skips the rebuild when the level already built is reported again.
        if(level != _currentLevelLoaded) {
            StartCoroutine(CreateWorldBackground(true));
        }
    }
 
    private IEnumerator CreateWorldBackground(bool fade) {
        yield return null; //WaitRoutine
 
        // _worldIndex starts at 0, so for world 0 nothing is cleared on the first run. Any other
        // world clears the props and stores the new index.
        if(_worldIndex != LevelManager.instance.GetWorldIndex(true)) {
            if(_currentSet != null && _currentSet.ObjectToActivate != null) {
                _currentSet.ObjectToActivate.SetActive(false);
            }
 
            DestroyPreviousBackground();
            _spawnedItems = new List<GameObject>();
 
            _worldIndex = LevelManager.instance.GetWorldIndex(true);
        }
 
        if(_spawnedItems == null) {
            _spawnedItems = new List<GameObject>();
        }
        CreateInitialPattern();
 
        if(_currentSet.ObjectToActivate != null) {
            _currentSet.ObjectToActivate.SetActive(true);
        }
 
        // Even levels use _theme1 and odd levels _theme2: level 4 gives _theme1, level 5 gives
        // _theme2.
        Theme currentTheme = (LevelManager.CurrentLevel % 2 == 0) ? _currentSet._theme1 : _currentSet._theme2;
        // Start passes fade false, so the first theme is set without a previous one; level ups
        // fade.
        ThemeChanger.instance.ApplyTheme(currentTheme, fade);
 
        _currentLevelLoaded = LevelManager.CurrentLevel;
    }
 
    private void OnTriggerExit(Collider other) {
        if(_spawnedItems.Contains(other.gameObject)) {
            _spawnedItems.Remove(other.gameObject);
        }
        Destroy(other.gameObject);
        GenerateNewItemOnTop();
    }
 
    private void CreateInitialPattern() {
        _currentSet = _worldsArt[_worldIndex];
 
        for(int i = 0; i < _currentSet.MaxAmount; i++) {
            CreateItem(false);
        }
    }
 
    private void GenerateNewItemOnTop() {
        CreateItem(true);
    }
 
    private void CreateItem(bool OnTop = false) {
        Bounds bounds = _areaCollider.bounds;
        // On top, y is drawn from max.y to max.y, which is exactly the top edge. Otherwise it
        // falls anywhere in the box height.
        float heightPosition = bounds.min.y;
        if(OnTop) {
            heightPosition = bounds.max.y;
        }
 
        GameObject randomItem = Instantiate(_currentSet.BackgroundItems[UnityEngine.Random.Range(0, _currentSet.BackgroundItems.Length)]);
 
        randomItem.transform.position = new Vector3(
        UnityEngine.Random.Range(bounds.min.x, bounds.max.x) * _currentSet.XSpread, 
        UnityEngine.Random.Range(heightPosition, bounds.max.y),
        UnityEngine.Random.Range(bounds.min.z, bounds.min.z + (bounds.max.z - bounds.min.z) * _currentSet.ZSpread));
 
        _spawnedItems.Add(randomItem.gameObject);
    }
 
    public float GetAlphaByDistance(Vector3 position) {
        // Alpha falls linearly with depth. Example: min.z 0, max.z 10, ZSpread 1 and z 5 give 1 −
        // 5/10 = 0.5; z at the far edge gives 0.
        return 1 - position.z / (_areaCollider.bounds.min.z + (_areaCollider.bounds.max.z - _areaCollider.bounds.min.z) * _currentSet.ZSpread);
    }
 
    private void OnDestroy() {
        LevelManager.LevelUp -= OnLevelUp;
    }
 
    private void DestroyPreviousBackground() {
        if(_spawnedItems != null) {
            foreach(GameObject g in _spawnedItems) {
                Destroy(g.gameObject);
            }
        }
        _spawnedItems = new List<GameObject>();
    }
}
