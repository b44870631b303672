/*
 * Fills one pole segment with bumpers, bad bumpers and stars, either from a SegmentLD layout found
 * in the scene or procedurally. CreateSegment first derives a skill-adjusted level, which picks
 * layouts and gates bad bumpers, then the chosen builder places rows up the segment. Both builders
 * advance the static SegmentsCreator.currentRotation, so each segment continues the spiral left by
 * the previous one. Grid placements go through CreateGridObject, which parents them under the pole
 * and skips heights that land on level boundaries; Player uses the two public helpers to add
 * bumpers at runtime.
 */
using System.Linq;
using UnityEngine;

public class Segment : MonoBehaviour
{
    [Header("References")] [SerializeField]
    private GameObject pole;

    [SerializeField] private GameObject bumperPrefab;
    [SerializeField] private GameObject badBumperPrefab;
    [SerializeField] private GameObject starPrefab;
    [SerializeField] private GameObject _levelUpBumpersPrefab;

    [Header("Config")] public float segmentHeight = 10f;
    public float poleWidth = 2.5f;
    public bool debug;
    [SerializeField] private float badBumperChance = 0.12f;

    private GameObject newBumper;
    private SegmentLD segmentLD;
    /// <summary>
    /// Static, so the last predefined layout is shared by every segment and can be reused by the
    /// next one built.
    /// </summary>
    static SegmentLD prevSeg;
    private float lastRotation;

    /// <summary>
    /// The current level shifted by player skill, never below 1.
    /// </summary>
    private int _fakeLevel;

    public void CreateSegment(bool isPredefined = false)
    {
        CreateBumpers(isPredefined);
    }

    private void CreateBumpers(bool isPredefined = false)
    {
        CalculateSkillBasedLevel();

        if (isPredefined)
        {
            LoadPredefinedSegment();
            return;
        }

        CreateProceeduralSegment();
    }

    private void CalculateSkillBasedLevel()
    {
        _fakeLevel = LevelManager.CurrentLevel;
        var playerSkill = SegmentsCreator.instance.PlayerSkill;

        // Skill above 150 adds 4, 101–150 adds 2, below 50 subtracts 4, 50–99 subtracts 2, and
        // exactly 100 leaves the level as is; for example, level 3 with skill 40 gives −1, which
        // is clamped to 1.
        if (playerSkill > 150)
            _fakeLevel += 4;
        else if(playerSkill > 100)
            _fakeLevel += 2;
        else if(playerSkill < 50)
            _fakeLevel -= 4;
        else if (playerSkill < 100)
            _fakeLevel -= 2;

        if (_fakeLevel < 1)
            _fakeLevel = 1;
    }

    private void SetMasterRotation(float newRotDiff)
    {
        SegmentsCreator.currentRotation += newRotDiff;
        // C# remainder keeps the sign, so the shared rotation stays between −360 and 360 and may
        // be negative.
        SegmentsCreator.currentRotation %= 360f;
    }

    private void LoadPredefinedSegment()
    {
        var preChance = Random.Range(0f, 1f);

        // About one time in five the previous layout is repeated instead of a fresh one being
        // picked.
        if (preChance < 0.2f && prevSeg != null)
        {
            segmentLD = prevSeg;
        }
        else
        {
            // Layouts match when minLevel ≤ level < maxLevel; a layout whose maxLevel is 200 also
            // covers every level of 200 and above.
            var allLDS = FindObjectsOfType<SegmentLD>().ToList().FindAll(c => c.minLevel <= _fakeLevel && c.maxLevel > _fakeLevel || (c.maxLevel == 200 && _fakeLevel >= 200));
            if (allLDS == null || allLDS.Count == 0)
            {
                print("No predefined segments found! :/");
                CreateProceeduralSegment();
                return;
            }

            segmentLD = allLDS[Random.Range(0, allLDS.Count)];
        }

        // Four floors are stacked one bumper-height apart from the segment base, all using the
        // same master rotation.
        var height = 0f;
        CreatePredefinedFloor(segmentLD.Floor1, height);
        height += LevelManager._heightPerBumper;
        CreatePredefinedFloor(segmentLD.Floor2, height);
        height += LevelManager._heightPerBumper;
        CreatePredefinedFloor(segmentLD.Floor3, height);
        height += LevelManager._heightPerBumper;
        CreatePredefinedFloor(segmentLD.Floor4, height);
        height += LevelManager._heightPerBumper;

        // The master rotation advances only after all floors are placed, using the value left by
        // the last non-empty slot.
        SetMasterRotation(lastRotation);
        prevSeg = segmentLD;
        
        gameObject.name = segmentLD.gameObject.name;
    }

    private void CreatePredefinedFloor(int[] floor, float height)
    {
        // Slots are spread evenly around the pole; an array of 8 gives 45° per slot. Value 0 is
        // empty, a positive value is a bumper, a negative value is a bad bumper, and a magnitude
        // above 1 marks a rotating one.
        var increment = 360 / floor.Length;
        var lastRot = 0f;
        var startChecking = true;
        var firstRot = 0f;
        var movement = new BumperMovement();
        for (var j = 0; j < 360 / increment; j++)
        {
            // firstRot only advances while the previous slot ended a placement, so through a run
            // of equal rotating values it stays at the run's first slot.
            if (startChecking)
                firstRot = j * increment;

            var speedModifier = 0.3f;
            startChecking = true;
            if (floor[j] != 0)
            {
                // Records the angle of the first occupied slot after slot 0.
                if (j > 0 && lastRot == 0f)
                {
                    lastRot = (j) * increment;
                }

                //ROTATING BUMPER
                if (Mathf.Abs(floor[j]) > 1)
                {
                    if (!startChecking)
                        continue;

                    // A run of equal rotating values becomes one bumper at the run's first angle,
                    // with speed |value| × 0.3 and the angle reached while scanning the run; it is
                    // placed when the run's last slot is reached.
                    movement.speed = Mathf.Abs(floor[j]) * speedModifier;
                    for (var slot = j; slot < 360 / increment - 1; slot++)
                    {
                        if (floor[slot + 1] != floor[j])
                            break;
                        else
                        {
                            movement.angle = j * increment;
                            startChecking = false;
                        }
                    }
                }

                if (startChecking)
                {
                    CreateGridObject(height, SegmentsCreator.currentRotation + firstRot,
                        GetGridItemByValue(floor[j]), movement);
                    // A fresh movement follows each placement, so even non-rotating bumpers
                    // receive one with zero speed and angle.
                    movement = new BumperMovement();
                }

                // Example with 45° slots, occupied slots 2 and 5: lastRot is 90 and the last entry
                // leaves lastRotation at 225 − 90 = 135.
                lastRotation = firstRot - lastRot;
            }
        }
    }

    private GameObject GetGridItemByValue(int val)
    {
        if (val > 0) return bumperPrefab;
        else if (val < 0) return badBumperPrefab;
        return null;
    }

    private void CreateProceeduralSegment()
    {
        gameObject.name = $"Proceedural Segment";
        // Rows sit at 0, step, 2·step … up to the last one below segmentHeight; for example,
        // height 10 with step 5 gives rows at 0 and 5.
        float height = -LevelManager._heightPerBumper;
        while (height < segmentHeight - LevelManager._heightPerBumper)
        {
            height += LevelManager._heightPerBumper;
            // Turn per row: a random magnitude between the integer draw in [−15, 14] and min(80,
            // 130 × difficulty × skill/100), with a random sign.
            var rotation = RandomObjectNearby(Random.Range(-15, 15),
                                                    Mathf.Min(80f, 130f * LevelManager.difficulty * (SegmentsCreator.instance.PlayerSkill / 100f)));
            
            if (_fakeLevel <= SegmentsCreator.instance.AngleProtectionUntilLevel)
            {
                // For low levels the turn is halved until it is within 90°.
                while (Mathf.Abs(rotation) > 90f)
                {
                    rotation *= 0.5f;
                }

            }
            
            SetMasterRotation(rotation);
            CreateGridObject(height, SegmentsCreator.currentRotation, bumperPrefab, null, true);
            MaybeCreateBadBumper(height, SegmentsCreator.currentRotation);
            MaybeCreateCoin(height, SegmentsCreator.currentRotation);
        }
    }

    private void MaybeCreateBadBumper(float height, float rotation)
    {
        if (_fakeLevel < LevelManager.badBumpersMinLevel)
            return;

        // Random.Range with reversed float bounds still draws from [−1, 1]; with chance 0.12 and
        // level 5 the threshold is 0.07, so a bad bumper appears about (1 + 0.07)/2 ≈ 53% of the
        // time, and higher levels lower the threshold.
        if (Random.Range(1f, -1f) > badBumperChance - _fakeLevel * 0.01) return;
        // The bad bumper sits 30–90° to either side of the row's bumper.
        rotation += RandomObjectNearby(30, 90);
        CreateGridObject(height, rotation, badBumperPrefab);
    }

    private void MaybeCreateCoin(float height, float rotation)
    {
        // About 30% of rows get a star, half a step higher and within 30° of the bumper.
        if (Random.Range(0f, 1f) > 0.3f) return;
        height += LevelManager._heightPerBumper / 2f;
        rotation += RandomObjectNearby(0f, 30f);
        CreateGridObject(height, rotation, starPrefab);
    }

    public void CreateHelperBumperAtHeight(float height)
    {
        // Example: world height 23.4 rounds to 23, step 5 snaps it to 20, and a segment at y 10
        // makes it local height 10.
        height = Mathf.RoundToInt(height);
        height -= (int) height % LevelManager._heightPerBumper;
        height -= transform.position.y;
        // Placed with a world rotation rather than a local one.
        CreateGridObject(height, -SegmentsCreator.instance.transform.rotation.y, bumperPrefab, localRotation: false);
    }

    public void CreateBumperAtWorldPosition(Vector3 pos, Quaternion rotation)
    {
        var bump = Instantiate(bumperPrefab, pole.transform);
        bump.transform.position = pos;
        bump.transform.rotation = rotation;
    }

    private void CreateGridObject(float height, float rotation, GameObject prefab, BumperMovement movement = null,
        bool localRotation = true)
    {
        // Objects are skipped on level boundaries; for example, height 10 in a segment at y 50
        // with offset 0 and LevelHeight 50 gives 50 % 50 = 0, so nothing is created.
        if ((height + Mathf.RoundToInt(transform.position.y) - 10f - Mathf.RoundToInt(LevelManager.instance.GetDynamicOffset()))
            % LevelManager.instance.LevelHeight == 0) return;

        newBumper = Instantiate(prefab, pole.transform);

        var newPos = new Vector3(0, height, 0);
        newBumper.transform.localPosition = newPos;

        var newRot = Quaternion.Euler(new Vector3(0, rotation, 0));

        if (localRotation)
            newBumper.transform.localRotation = newRot;
        else
            newBumper.transform.rotation = newRot;

        if (movement != null)
        {
            // Expects the prefab to carry a BumperRotator whenever a movement is passed.
            newBumper.GetComponent<BumperRotator>().movement = movement;
        }
    }

    private float RandomObjectNearby(float minDistance, float maxDistance)
    {
        var distance = Random.Range(minDistance, maxDistance);
        // Returns a distance in [min, max] with a random sign.
        if (Random.Range(0f, 1f) < 0.5f)
            distance *= -1;

        return distance;
    }

    public class BumperMovement
    {
        public float speed;
        public float angle;
    }
}
