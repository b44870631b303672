// Stand-in for the Amazon SQS example sender: a local queue that keeps every message and logs it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AWSSDK.Examples
{
    /// <summary>
    /// Keeps the analytics messages in the order they were sent.
    /// </summary>
    public class SQSExample : MonoBehaviour
    {
        [NonSerialized]
        public readonly List<string> Messages = new List<string>();

        public void SendMessageViaAnalytics(string message)
        {
            Messages.Add(message);
            Debug.Log("SQS message: " + message);
        }
    }
}
