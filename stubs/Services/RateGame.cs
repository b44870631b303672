// Stand-in for the store review prompt: logs each rating request.
using UnityEngine;

/// <summary>
/// Logs each request's flag: true when the user asked from the lobby.
/// </summary>
public class RateGame : MonoBehaviour
{
    public static RateGame instance { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    public void TriggerRating(bool userRequested = false)
    {
        Debug.Log("Rating prompt requested, by user: " + userRequested);
    }
}
