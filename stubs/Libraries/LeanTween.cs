// Stand-in for the LeanTween tween library: a small tween engine driven by the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The eases the game names, as Penner's formulas.
/// </summary>
public enum LeanTweenType
{
    easeOutSine,
    easeInCubic,
    easeOutCirc,
    easeInOutCirc,
    easeInOutSine,
    easeOutExpo,
    easeOutBack,
    easeOutElastic
}

/// <summary>
/// Starts tweens of a GameObject's scale, world y and local z rotation, and value tweens. It is
/// also the component, on a hidden object made on first use, whose Update advances every tween.
/// </summary>
public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static LeanTween _runner;

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Add(gameObject, default, to, time, () => t.localScale, v => t.localScale = v);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Add(gameObject, default, new Vector3(to, 0f, 0f), time, () => new Vector3(t.localScale.x, 0f, 0f),
            v => t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z));
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Add(gameObject, default, new Vector3(to, 0f, 0f), time, () => new Vector3(t.localScale.y, 0f, 0f),
            v => t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z));
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Add(gameObject, default, new Vector3(to, 0f, 0f), time, () => new Vector3(t.position.y, 0f, 0f),
            v => t.position = new Vector3(t.position.x, v.x, t.position.z));
    }

    /// <summary>
    /// Turns the local z angle to the target the shorter way round.
    /// </summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Add(gameObject, default, new Vector3(to, 0f, 0f), time,
            () => new Vector3(to - (((to - t.localEulerAngles.z) % 360f + 540f) % 360f - 180f), 0f, 0f),
            v => t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, v.x));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time, null, null);
    }

    /// <summary>
    /// A value tween with no owner: `cancel` cannot stop it.
    /// </summary>
    public static LTDescr value(float from, float to, float time)
    {
        return value(null, from, to, time);
    }

    /// <summary>
    /// Drops the object's tweens without completing them.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (var d in _tweens)
        {
            if (ReferenceEquals(d.Owner, gameObject)) d.Done = true;
        }
    }

    public static bool isTweening(GameObject gameObject)
    {
        return _tweens.Exists(d => !d.Done && ReferenceEquals(d.Owner, gameObject));
    }

    /// <summary>
    /// Registers a tween; `get` (if any) reads the start value when the tween starts.
    /// </summary>
    private static LTDescr Add(GameObject owner, Vector3 from, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
    {
        if (_runner == null)
        {
            // A destroyed runner took its tweens with it.
            _tweens.Clear();
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<LeanTween>();
        }
        var d = new LTDescr(owner, from, to, time, get, set);
        _tweens.Add(d);
        return d;
    }

    /// <summary>
    /// Advances the tweens that existed at the start of the frame; ones started meanwhile wait.
    /// </summary>
    private void Update()
    {
        foreach (var d in _tweens.ToArray())
        {
            if (!d.Done) d.Tick();
        }
        _tweens.RemoveAll(d => d.Done);
    }
}

/// <summary>
/// One tween; every setter returns it.
/// </summary>
public class LTDescr
{
    private const float Back = 1.70158f;

    /// <summary>
    /// The functions of LeanTweenType, in its order.
    /// </summary>
    private static readonly Func<float, float>[] Eases =
        { OutSine, InCubic, OutCirc, InOutCirc, InOutSine, OutExpo, OutBack, OutElastic };

    internal readonly GameObject Owner;
    internal bool Done;
    private Vector3 _from;
    private readonly Vector3 _to;
    private readonly float _time;
    private Func<Vector3> _get;
    private readonly Action<Vector3> _set;
    private Func<float, float> _ease = t => t;
    private float _passed;
    private float _delay;
    private bool _pingPong;
    private bool _backwards;
    private bool _unscaled;
    private Action<float> _onUpdate;
    private Action _onComplete;

    internal LTDescr(GameObject owner, Vector3 from, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
    {
        Owner = owner;
        _from = from;
        _to = to;
        _time = time;
        _get = get;
        _set = set;
    }

    public LTDescr setEase(LeanTweenType easeType) { _ease = Eases[(int)easeType]; return this; }

    /// <summary>
    /// The curve, evaluated at the time ratio, gives the share of the way.
    /// </summary>
    public LTDescr setEase(AnimationCurve easeCurve) { _ease = easeCurve.Evaluate; return this; }

    public LTDescr setEaseOutBack() { _ease = OutBack; return this; }
    public LTDescr setEaseInBack() { _ease = InBack; return this; }
    public LTDescr setEaseOutCubic() { _ease = OutCubic; return this; }
    public LTDescr setEaseOutExpo() { _ease = OutExpo; return this; }
    public LTDescr setEaseInOutSine() { _ease = InOutSine; return this; }
    public LTDescr setEaseOutQuad() { _ease = OutQuad; return this; }
    public LTDescr setEaseInCirc() { _ease = InCirc; return this; }
    public LTDescr setEaseOutSine() { _ease = OutSine; return this; }

    /// <summary>
    /// Unscaled time, so the tween runs while Time.timeScale is 0.
    /// </summary>
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { _unscaled = useUnScaledTime; return this; }

    /// <summary>
    /// Called each frame with the value (x for vector tweens).
    /// </summary>
    public LTDescr setOnUpdate(Action<float> onUpdate) { _onUpdate = onUpdate; return this; }

    public LTDescr setOnComplete(Action onComplete) { _onComplete = onComplete; return this; }

    /// <summary>
    /// Back and forth until cancelled; never completes.
    /// </summary>
    public LTDescr setLoopPingPong() { _pingPong = true; return this; }

    public LTDescr setDelay(float delay) { _delay = delay; return this; }

    internal void Tick()
    {
        if (!ReferenceEquals(Owner, null) && Owner == null)
        {
            Done = true;
            return;
        }
        float dt = _unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_delay > 0f)
        {
            _delay -= dt;
            if (_delay > 0f) return;
            dt = -_delay;
        }
        if (_get != null)
        {
            _from = _get();
            _get = null;
        }
        _passed += dt;
        bool end = _passed >= _time;
        if (end && _pingPong)
        {
            _passed %= _time;
            _backwards = !_backwards;
        }
        float ratio = _time > 0f ? Math.Min(_passed / _time, 1f) : 1f;
        Vector3 v = _from + (_to - _from) * _ease(_backwards ? 1f - ratio : ratio);
        _set?.Invoke(v);
        _onUpdate?.Invoke(v.x);
        if (end && !_pingPong && !Done)
        {
            Done = true;
            _onComplete?.Invoke();
        }
    }

    private static float OutQuad(float t) => t * (2f - t);
    private static float InCubic(float t) => t * t * t;
    private static float OutCubic(float t) => (t - 1f) * (t - 1f) * (t - 1f) + 1f;
    private static float InOutSine(float t) => (1f - MathF.Cos(MathF.PI * t)) / 2f;
    private static float OutSine(float t) => MathF.Sin(t * MathF.PI / 2f);
    private static float InCirc(float t) => 1f - MathF.Sqrt(1f - t * t);
    private static float OutCirc(float t) => MathF.Sqrt(1f - (t - 1f) * (t - 1f));

    private static float InOutCirc(float t) => t < 0.5f
        ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f
        : (MathF.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f) / 2f;

    private static float OutExpo(float t) => t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
    private static float InBack(float t) => t * t * ((Back + 1f) * t - Back);
    private static float OutBack(float t) => (t - 1f) * (t - 1f) * ((Back + 1f) * (t - 1f) + Back) + 1f;

    /// <summary>
    /// Period 0.3 of the ratio.
    /// </summary>
    private static float OutElastic(float t) => t <= 0f ? 0f : t >= 1f ? 1f
        : MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * 2f * MathF.PI / 0.3f) + 1f;
}
