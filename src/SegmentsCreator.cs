/*
 * Builds the climbing tower ahead of the player and turns it from drag input. Poles spawn every 20
 * units as the player rises. Each level is built by a coroutine that adds segments and then a
 * level-up trigger. Reaching the trigger promotes the level, then either builds the next level or,
 * on levels ending in 3, 6 or 9, places a pachinko stage. Rotation builds up in yRot from changes
 * in InputManager.dragDistance plus a tweened side bump. RotateToTransform turns the tower to a
 * socket and pauses Update until the pachinko transaction finishes.
 */
using UnityEngine;
using RSG;
using System.Collections;
using System.Collections.Generic;
using Assets.Game.Scripts.Data;
using Assets.Core.HyperEngine.Scripts.UnityObjects;

public class SegmentsCreator : HyperBehaviour<JumpPoleConfig>
{

    [Range(0, 1)]
    [SerializeField] private float predefinedRatio = 0.5f;

    [Range(1, 50)]
    public int AngleProtectionUntilLevel = 20;
    public static SegmentsCreator instance;
    public int PlayerSkill = 100;
    public GameObject segmentPrefab;

    [SerializeField] private GameObject _polePrefab;
    [SerializeField] private GameObject _levelUpPrefab;
    [SerializeField] private GameObject _bumpersRingPrefab;
    [SerializeField] private GameObject _pachinkoPrefab;
    [SerializeField] private GameObject _startSegmentPrefab;

    public Transform rotationTarget;
    private int _currentSegment;
    private int _currentPole;
    private GameObject _newSegment;
    private Player _player;

    private float yRot;
    private float deltaRotation;
    private float lastDragDistance;
    List<GameObject> _segmentsPool;
    List<GameObject> _polesPool;

    float sideBumpRotation;

    [SerializeField] private LevelManager _levelManager;
    public float RotationOutput;
    public static float currentRotation;

    private bool _initialized;
    private bool _isEndedPachinko = false;

    private float _pachinkoRotation;
    private PachinkoLevel _pachinkoLevel;

    public bool RotatedToStart;
    protected override void OnHyperAwake()
    {
        instance = this;
        _player = FindObjectOfType<Player>();
        _segmentsPool = new List<GameObject>();
        _polesPool = new List<GameObject>();
        currentRotation = 0;
        // With no target assigned, the tower rotates this object itself.
        if (rotationTarget == null)
            rotationTarget = transform;
        Socket.FinishedTransaction += OnFinishedPachinko;
    }
    private void OnFinishedPachinko()
    {
        // The delay matches the stage's own 0.5 s shrink tween, so the shrink can play.
        Destroy(_pachinkoLevel.gameObject, 0.5f);
        // The 10-unit offset lifts every later level height to make room for the finished stage.
        LevelManager.instance.AddOffset(10);
        StartCoroutine(DelayedAfterPachinkoRing());
        Player.instance.ResetPlayer();
        // Clearing the flag lets Update resume spawning poles and rotating.
        _isEndedPachinko = false;
    }
    private IEnumerator DelayedAfterPachinkoRing()
    {
        yield return new WaitForSeconds(0.3f);
        var ringTrans = Instantiate(_bumpersRingPrefab, transform).transform;
        ringTrans.localPosition = Vector3.up * LevelManager.instance.GetLevelHeight(Progression.Level);
        CreateLevel();
    }
    private void CreateSafeStart()
    {
        var trans = Instantiate(_startSegmentPrefab, transform).transform;
        trans.localPosition = Vector3.up * LevelManager.instance.GetLevelHeight(LevelManager.CurrentLevel);
        // The inverse of the tower's current rotation cancels it, so the piece faces the same
        // world direction however far the tower has turned.
        trans.localRotation = Quaternion.Inverse(instance.transform.localRotation);
        LevelManager.instance.AddOffset(10);
    }
    protected override void OnHyperDestroy()
    {
        Socket.FinishedTransaction -= OnFinishedPachinko;
    }
    public void StartCreation()
    {
        PlayerSkill = Progression.PlayerSkill;
        CreateLevel();
        _initialized = true;
    }
    void Update()
    {
        if (!_initialized || _isEndedPachinko) return;

        // Keeps poles ahead of the player; pole n sits at y = 20n. A player at y 75 with
        // _currentPole 4 gives 95 > 80, so a pole spawns.
        if (_player.transform.position.y + 20 > _currentPole * 20)
            CreatePole();

        // Rotation runs only when the drag changed since last frame or a side bump is active.
        if (lastDragDistance != InputManager.dragDistance || sideBumpRotation != 0)
            RotatePole();
    }
    public void CreatePole()
    {
        GameObject newPole = Instantiate(_polePrefab, transform);
        newPole.transform.localPosition = new Vector3(0, _currentPole * 20, 0);
        _polesPool.Add(newPole);

        // At most 15 poles are kept, and the oldest, lowest one is removed first.
        if (_polesPool.Count > 15)
        {
            Destroy(_polesPool[0].gameObject);
            _polesPool.RemoveAt(0);
        }

        _currentPole++;
    }
    private void CreateLevel()
    {
        StartCoroutine(LevelCreationCor());
    }
    private IEnumerator LevelCreationCor()
    {
        // Once the player is above y 20, a safe start piece is placed first, and it adds its own
        // 10-unit offset.
        if (Player.instance.transform.position.y > 20)
            CreateSafeStart();

        // Builds one segment per 20 units of level height, 0.2 s apart; a LevelHeight of 200 gives
        // 10 segments.
        for (int i = 0; i < Config.LevelHeight / 20; i++)
        {
            yield return new WaitForSeconds(0.2f);
            CreateSegment();
        }
        LevelUpReacher levelUpReacher = Instantiate(_levelUpPrefab, transform).GetComponent<LevelUpReacher>();
        // The trigger sits at the base of the next level.
        levelUpReacher.transform.localPosition = Vector3.up * LevelManager.instance.GetLevelHeight(Progression.Level + 1);
        levelUpReacher.LevelReached += OnLevelUp;

    }
    public bool IsPachinkoLevel(int level)
    {
        // Level 13 gives 3, so true; level 10 gives 0, so false.
        var nbr = level % 10;
        if (nbr == 3 || nbr == 6 || nbr == 9)
            return true;
        return false;
    }
    private void OnLevelUp()
    {
        LevelManager.instance.PromoteLevel();
        // Checked after PromoteLevel, so it tests the level just reached.
        if (IsPachinkoLevel(LevelManager.CurrentLevel))
        {
            _pachinkoLevel = Instantiate(_pachinkoPrefab, transform).GetComponent<PachinkoLevel>();
            _pachinkoLevel.transform.localPosition = Vector3.up * LevelManager.instance.GetLevelHeight(LevelManager.CurrentLevel);
            _pachinkoLevel.transform.localRotation = Quaternion.Inverse(instance.transform.localRotation);
            // Stored so RotateToTransform can add a socket's angle to the stage's own yaw.
            _pachinkoRotation = _pachinkoLevel.transform.localRotation.eulerAngles.y;
            Player.instance.SetInvinsible();
        }
        else
            CreateLevel();
    }
    private void CreateSegment()
    {
        _newSegment = Instantiate(segmentPrefab, transform);
        // Segments stack 20 units apart, lifted by the offset current at their creation.
        _newSegment.transform.localPosition = new Vector3(0, _currentSegment * 20 + LevelManager.instance.GetDynamicOffset(), 0);

        // With predefinedRatio 0.5, about half of the segments are created with protection.
        bool useProtection = Random.Range(0f, 1f) <= predefinedRatio;

        _newSegment.GetComponent<Segment>().CreateSegment(useProtection);
        _segmentsPool.Add(_newSegment);

        // The pool keeps one level's worth of segments plus two, and the oldest is destroyed
        // first.
        if (_segmentsPool.Count > Config.LevelHeight / 20 + 2)
        {
            Destroy(_segmentsPool[0].gameObject);
            _segmentsPool.RemoveAt(0);
        }

        _currentSegment++;
    }
    public Segment GetSomeVisibleSegment()
    {
        // Returns the newest segment, so at least one must already exist.
        return _segmentsPool[_segmentsPool.Count - 1].GetComponent<Segment>();
    }
    public void SidePushRotation(float force, LeanTweenType ease = LeanTweenType.easeOutExpo, float duration = 0.5f)
    {
        // A new push cancels any tween running on this object, including an earlier push.
        if (LeanTween.isTweening(gameObject)) LeanTween.cancel(gameObject);

        // Tweens force down to 0 and multiplies it by 22 into the per-frame yaw that RotatePole
        // adds. A force of 1 starts at 22 degrees a frame.
        LeanTween.value(gameObject, force, 0, duration).setEase(ease).setOnUpdate((float side) => sideBumpRotation = side * 22).setOnComplete(() => sideBumpRotation = 0);
    }

    public void RotateToTransform(Transform t, float duration = 0.3f)
    {
        if (LeanTween.isTweening(gameObject)) LeanTween.cancel(gameObject);
        sideBumpRotation = 0;
        // Rounds the socket's yaw to a multiple of 45, so 100 becomes 90.
        var y = Mathf.Round(t.localRotation.eulerAngles.y / 45) * 45f;

        // Pauses Update's rotation and pole spawning until OnFinishedPachinko clears the flag.
        _isEndedPachinko = true;
        var originRot = rotationTarget.localRotation;
        var rotation = Quaternion.Euler(0f, -(_pachinkoRotation + y), 0f);
        // The next drag turns on from the socket's angle.
        yRot = -(_pachinkoRotation + y);

        // Lerps from the captured start rotation, so the tween lands exactly on the target.
        LeanTween.value(rotationTarget.gameObject, 0, 1, duration).setEaseInOutSine()
        .setOnUpdate(
            (float l) => rotationTarget.localRotation = Quaternion.Lerp(originRot, rotation, l)
        );
    }

    private void RotatePole()
    {
        if (_player.isDead || Time.timeScale < 0.01f) return;
        // The first turn past 12 degrees hides the lobby buttons, and only once.
        if(!RotatedToStart && Mathf.Abs(yRot) > 12f)
        {
            MonoSingleton<SharedUi>.instance.HideLobbyButtons();
            RotatedToStart = true;
        }
        // The delta is last minus current, so a drag to the right lowers yRot. Inside pachinko,
        // only side bumps turn the tower.
        if (InputManager.dragDistance != 0 && !_player.IsInPachinko)
            deltaRotation = lastDragDistance - InputManager.dragDistance;
        else
            deltaRotation = 0;

        lastDragDistance = InputManager.dragDistance;
        yRot += deltaRotation + sideBumpRotation;
        Quaternion newRot = Quaternion.Euler(0f, yRot, 0f);

        RotationOutput = deltaRotation + sideBumpRotation;
        // Sets the world rotation from yRot alone, replacing the current rotation instead of
        // adding to it.
        rotationTarget.rotation = newRot;
    }
}
