/*
 * Serializable tuning for one A-to-B flight. Curves remap progress, and base values carry
 * randomization fractions that the Randomized methods turn into per-item values.
 */
using UnityEngine;

[System.Serializable]
public class MotionData {
	[Header("CURVES")]
	public AnimationCurve CurveXOffset = AnimationCurve.Linear(0, 0, 1,0);
    public AnimationCurve CurveProgressRemap = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve CurveFallowDirection = AnimationCurve.Linear(0, 1, 1, 1);
    public AnimationCurve CurveRotationRemap = AnimationCurve.Linear(0, 0, 1, 1);

    [Header("DURATION")]
    [Range(0, 20)]
    public float Duration = 3;
    [Range(0,1f)]
    public float RandomizeDuration;

    [Range(0,1f)]
    public float StartDelay;

    [Header("MOVE")]
    [Range(0, 10)]
    public float MaxMotionRadius = 1;
    [Range(0,1f)]
    public float RandomizeMotionRadius = 1;
    

    [Header("SCALE")] 
    [Range(0, 10)]
    public float ScaleStart = 3;
    [Range(0, 3)]
    public float ScaleEnd = 1;
    
    
    [Header("ROTATION")] 
    [Range(0, 360)]
    public float StartAngleOffset;
    [Range(0, 360)]
    public float StartRandomAngle = 360;
    [Range(0, 1440)]
    public float RotationTargetAngle;
    [Range(0, 1)]
    public float RandomizeRotationTarget;
    

    /// <summary>
    /// Each randomize fraction cuts the base down by up to that share. Radius 1 with fraction 1
    /// gives 0 to 1, and duration 3 with fraction 0.5 gives 1.5 to 3.
    /// </summary>
    public float RandomizedRightOffset() {
        return MaxMotionRadius - Random.Range(0, MaxMotionRadius * RandomizeMotionRadius);
    }

    public float RandomizedDuration() {
        return Duration  - Random.Range(0, Duration  * RandomizeDuration);
    }

    /// <summary>
    /// Adds a random angle up to StartRandomAngle to the fixed offset; the defaults give 0 to 360.
    /// </summary>
    public float RandomizedStartAngle() {
        return Random.Range(0, StartRandomAngle) + StartAngleOffset;
    }

    public float RandomizedDestinationAngle() {
        return RotationTargetAngle  - Random.Range(0, RotationTargetAngle  * RandomizeRotationTarget);
    }
}
