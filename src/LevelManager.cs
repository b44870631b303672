/*
 * Tracks the current level and world, turns player height into level progress, and lays out level
 * heights relative to the level the session started on. Start reads the saved level, fires
 * LevelUp, subscribes to Player.Bump so each bump reports progress, and begins segment creation.
 * PromoteLevel advances the level. When a world beyond the saved one is entered, it saves progress
 * and plays an announcement. The static fields and events are shared with other components, and
 * instance is set in OnHyperAwake before anything calls GetLevelHeight.
 */
using Assets.Game.Scripts.Data;
using Assets.Scripts.UI;
using UnityEngine;

public class LevelManager : Assets.Core.HyperEngine.Scripts.UnityObjects.HyperBehaviour<JumpPoleConfig>
{
    public int LevelHeight = 200;
    private float _difficultyPerHeight = 0.003f;

    [Header("View Only")]
    public static float difficulty = 0;

    [Header("Config")]
    public static float _heightPerBumper = 2;

    [Range(5, 50)]
    public float _baseRandomRotation = 20;

    public static int badBumpersMinLevel = 3;
    public static LevelManager instance;
    private Player _player;

    [SerializeField] SegmentsCreator segsCreator;
    [SerializeField] TextAdapter _promotionText;
    [SerializeField] GameObject _newWorldAnnouncement;
    [SerializeField] ParticleSystem _newWorldParticles;
    public static int CurrentLevel = 1;

    public static System.Action<int> LevelUp;
    public static System.Action<int> LevelProgressed;
    private static float _startHeight;
    private float _dynamicOffset;
    private int _worldIndex;
    private float _currentProgression;
    private bool initialized = false;

    protected override void OnHyperAwake()
    {
        instance = this;
        _player = FindObjectOfType<Player>();
        if (_player == null) print("Didn't find player for level manager!");
        ApplyConfiguration();
    }
    void Start()
    {
        CurrentLevel = Progression.Level;
        if (CurrentLevel == 0)
            CurrentLevel = 1;

        // Makes the starting level's base sit at local height 0. With LevelHeight 200 and level 3,
        // GetLevelHeight(3) is 600 - 600 + offset.
        _startHeight = CurrentLevel * LevelHeight;
        _worldIndex = CalculateWorldIndex();
        // LevelUp is invoked without a null check, so a subscriber must already be attached here;
        // PromoteLevel uses SafeInvoke instead.
        LevelUp.Invoke(CurrentLevel);
        CheckForLevel(0);
        difficulty = 0;

        segsCreator.StartCreation();
        Player.Bump += CheckForLevel;

        // Walks the announcement hierarchy, inactive children included. It hides the TMP sub-mesh
        // objects and sets the button label's text.
        foreach (Transform child in _newWorldAnnouncement.GetComponentsInChildren<Transform>(true))
        {
            Debug.Log("解锁=" + child.name);
            if (child.name.Contains("TMP SubMeshUI"))
                child.gameObject.SetActive(false);

            if (child.name.Contains("button Text"))
                child.GetComponent<TextAdapter>().text = "继续";
        }
    }
    /// <summary>
    /// Removes any promo popup, then shifts the level by amount, clamped to at least 1. The world
    /// index and start height are not recalculated.
    /// </summary>
    public void DebugChangeLevel(int amount)
    {
        if (MonoSingleton<Assets.HyperPromo.Scripts.HyperPromoPopup>.instance != null)
            Destroy(MonoSingleton<Assets.HyperPromo.Scripts.HyperPromoPopup>.instance.gameObject);

        CurrentLevel += amount;
        if (CurrentLevel < 1) CurrentLevel = 1;

        LevelUp.Invoke(CurrentLevel);
    }
    /// <summary>
    /// With modded set, indices above 7 wrap into 0-7, so 9 becomes 1; smaller indices come back
    /// unchanged either way.
    /// </summary>
    public int GetWorldIndex(bool modded = false)
    {
        if (modded)
            if (_worldIndex > 7) return _worldIndex % 8;

        return _worldIndex;
    }

    private void CheckForLevel(int bumpPower)
    {
        // Gives the height above the current level's base in whole units. A player y of 450.4 over
        // a base of 400 gives 50.
        int playerHeight = Mathf.RoundToInt(_player.transform.position.y) - Mathf.RoundToInt(instance.GetLevelHeight(CurrentLevel));
        LevelProgressed.Invoke(playerHeight);
        // The fraction through the level is not clamped, so it can go below 0 or above 1.
        _currentProgression = (float) playerHeight / LevelHeight;
    }
    public float GetLevelProgression()
    {
        return _currentProgression;
    }
    public void PromoteLevel()
    {
        CurrentLevel++;
        _worldIndex = CalculateWorldIndex();
        // Only reaching a world past the saved one triggers the announcement and the save.
        if (_worldIndex > Progression.World)
        {
            StartCoroutine(NewWorldAnnouncement());
            Progression.World = _worldIndex;
            PlayerProgression.SavePlayerProgress(Progression);
        }

        AnimationUtils.SafeInvoke(LevelUp, CurrentLevel);
    }
    private System.Collections.IEnumerator NewWorldAnnouncement()
    {
        // Worlds 0-7 use the announcement object; later worlds show the promotion text instead.
        if (_worldIndex < 8)
        {
            _newWorldAnnouncement.SetActive(true);
        }
        else
        {
            _promotionText.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.4f);
        _newWorldParticles.Play();

        // When the promotion text isn't active and enabled there is nothing to fade, so the
        // coroutine ends after the particles.
        if(!_promotionText.isActiveAndEnabled) yield break;


        // Realtime waits keep this timing independent of Time.timeScale, which sockets lower for
        // slow motion.
        yield return new WaitForSecondsRealtime(2.8f);

        GenericAnimations.FadeText(_promotionText, 0, 0.4f);
        yield return new WaitForSecondsRealtime(1.5f);

        _promotionText.gameObject.SetActive(false);
    }
    private int CalculateWorldIndex()
    {
        // (CurrentLevel - 1) / 10 is integer division, so CeilToInt always receives a whole
        // number. Levels 1-10 give world 0 and 11-20 give world 1.
        return Mathf.CeilToInt((CurrentLevel - 1) / 10);
    }
    public void AddOffset(float offset)
    {
        _dynamicOffset += offset;
    }
    public float GetLevelHeight(int level)
    {
        // Returns the level's base in the tower's local space: level times LevelHeight, minus the
        // start height, plus every offset added so far. SegmentsCreator adds 10 for each safe
        // start and each finished pachinko stage.
        return level * instance.LevelHeight - _startHeight + _dynamicOffset;
    }
    public float GetDynamicOffset()
    {
        return _dynamicOffset;
    }

    private void ApplyConfiguration()
    {
        // Overwrites the inspector values with config values. It runs from OnHyperAwake, so they
        // are in place before Start.
        _heightPerBumper = Config.HeightPerBumper;
        _difficultyPerHeight = Config.DiffiultyPeHeight;
        _baseRandomRotation = Config.BaseRandomBumperAngle;
        LevelHeight = Config.LevelHeight;
        badBumpersMinLevel = Config.BadBumpersMinLevel;
        initialized = true;

    }

    protected override void OnHyperDestroy()
    {
        Player.Bump -= CheckForLevel;
        StopAllCoroutines();
    }
}
