using UnityEngine;

/// <summary>
/// Waits the given seconds of unscaled real time, so it ends while Time.timeScale is 0.
/// </summary>
public class WaitForSecondsRealTime : WaitForSecondsRealtime
{
    public WaitForSecondsRealTime(float seconds) : base(seconds)
    {
    }
}
