// Stand-in for the store review prompt: records each rating request.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps each request's flag: true when the user asked from the lobby.
/// </summary>
public class RateGame : MonoBehaviour
{
    public static RateGame instance { get; private set; }

    [NonSerialized]
    public readonly List<bool> Requests = new List<bool>();

    private void Awake()
    {
        instance = this;
    }

    public void TriggerRating(bool userRequested = false)
    {
        Requests.Add(userRequested);
        Debug.Log("Rating prompt requested, by user: " + userRequested);
    }
}
