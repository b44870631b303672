// Stand-in for the ironSource ad network wrapper: ads show and complete at once when delivery is on.
using System;
using UnityEngine;

/// <summary>
/// Rewarded videos play and complete at once while `Deliver` is on; the host shows or clicks
/// interstitials.
/// </summary>
public class IronSourceManager : MonoBehaviour
{
    public static event Action AdShown;
    public static event Action AdClicked;
    public static event Action RVShown;
    public static event Action RVCompleted;

    public static IronSourceManager instance { get; private set; }

    /// <summary>
    /// Ads on.
    /// </summary>
    public bool Deliver = true;

    /// <summary>
    /// Time.realtimeSinceStartup when an ad last showed.
    /// </summary>
    public float LastAdShowTime { get; private set; }

    public static bool IsRVAvailable => instance != null && instance.Deliver;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// With delivery on the video shows and completes (callback true); off, callback false.
    /// </summary>
    public void ShowRV(Action<bool> onCompleted)
    {
        if (!Deliver)
        {
            onCompleted(false);
            return;
        }
        LastAdShowTime = Time.realtimeSinceStartup;
        RVShown?.Invoke();
        RVCompleted?.Invoke();
        onCompleted(true);
    }

    /// <summary>
    /// Host call: an interstitial shows.
    /// </summary>
    public void ShowInterstitial()
    {
        LastAdShowTime = Time.realtimeSinceStartup;
        AdShown?.Invoke();
    }

    /// <summary>
    /// Host call: the interstitial is clicked.
    /// </summary>
    public void ClickInterstitial()
    {
        LastAdShowTime = Time.realtimeSinceStartup;
        AdClicked?.Invoke();
    }
}
