// Stand-in for the UTNotifications device notification scheduler: keeps what is scheduled; the host clicks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    /// <summary>
    /// A notification the user tapped.
    /// </summary>
    public class ReceivedNotification
    {
        public readonly int id;
        public readonly string text;

        public ReceivedNotification(int id, string text)
        {
            this.id = id;
            this.text = text;
        }
    }

    /// <summary>
    /// Keeps the scheduled notifications by id, on a hidden object made on first use.
    /// </summary>
    public class Manager : MonoBehaviour
    {
        private static Manager _instance;

        public event Action<ReceivedNotification> OnNotificationClicked;

        [NonSerialized]
        public readonly Dictionary<int, (DateTime Time, string Title, string Text, IDictionary<string, string> UserData)> Scheduled =
            new Dictionary<int, (DateTime Time, string Title, string Text, IDictionary<string, string> UserData)>();

        public static Manager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("~UTNotifications") { hideFlags = HideFlags.HideAndDontSave };
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<Manager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Initialising always succeeds here.
        /// </summary>
        public bool Initialize(bool arg0, int arg1, bool arg2)
        {
            return true;
        }

        /// <summary>
        /// Replaces one scheduled with the same id.
        /// </summary>
        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id,
            IDictionary<string, string> userData, string arg5, int arg6, object arg7)
        {
            Scheduled[id] = (triggerDateTime, title, text, userData);
        }

        public void CancelAllNotifications()
        {
            Scheduled.Clear();
        }

        /// <summary>
        /// Host call: the user taps the scheduled notification with this id.
        /// </summary>
        public void Click(int id)
        {
            OnNotificationClicked?.Invoke(new ReceivedNotification(id, Scheduled[id].Text));
        }
    }
}
