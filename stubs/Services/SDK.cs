// Stand-in for the ad SDK bridge: requests are logged; rewarded videos complete at once.
using UnityEngine;

/// <summary>
/// Logs every request by name ("showInters", "GameADprestrain", "showdVideo &lt;object&gt;").
/// </summary>
public static class SDK
{
    public static void showInters()
    {
        Ask("showInters");
    }

    /// <summary>
    /// Preloads ads.
    /// </summary>
    public static void GameADprestrain()
    {
        Ask("GameADprestrain");
    }

    /// <summary>
    /// The video completes; as the native side does, `RVCompleted` is sent to the active object
    /// of that name.
    /// </summary>
    public static void showdVideo(string objectName)
    {
        Ask("showdVideo " + objectName);
        GameObject.Find(objectName)?.SendMessage("RVCompleted");
    }

    private static void Ask(string request)
    {
        Debug.Log("SDK: " + request);
    }
}
