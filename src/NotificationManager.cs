/*
 * Schedules local return-reminder notifications on Android and iOS and reports taps on them. The
 * static constructor, forced at load by the empty Initialize hook, sets up the notification
 * library, clears pending notifications and hooks app pause. Each pause reschedules the reminders
 * from localized text. Callers can also look up notification titles and texts by key, with
 * built-in fallbacks.
 */
using System;
using System.Collections.Generic;
using JellyTools.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class NotificationManager
{
    /// <summary>
    /// Keys for notification texts; GetNotificationText looks them up by enum name in the loaded
    /// table and by value in the fallback table.
    /// </summary>
    public enum NotificationTextKey
    {
        Return1,
        Return2,
        Return3,
        Return4,
        ArmyChestReady,
        ArmyChestUnlock,
        FreeChestReady,
        DailyChestReady,
        EnergyFull
    }

    
    /// <summary>
    /// On mobile this is cleared on each active scene change, so subscribers last only for the
    /// scene they subscribed in.
    /// </summary>
    public static event Action<string> OnInitialized;
    public static event Action<int, string> OpenedViaNotification;

    /// <summary>
    /// Loaded text table keyed by enum name; when it is null or lacks a key, the fallback table is
    /// used.
    /// </summary>
    private static Dictionary<string, NotificationText> _localNotifications;
    private static UTNotifications.ReceivedNotification _cachedReceivedNotification;

    /// <summary>
    /// Titles and texts with {0} are returned unformatted. Return2 has no entry here, so without a
    /// loaded text it falls through to the error path.
    /// </summary>
    private static readonly Dictionary<NotificationTextKey, NotificationText> _localNotificationFallback = new Dictionary<NotificationTextKey, NotificationText>
    {
        {NotificationTextKey.Return1, new NotificationText()
        {
            Title = "Help! Monsters are attacking the city!",
            Text = "🐲 Come back and save it 🐲"
        }},
        {NotificationTextKey.Return3, new NotificationText()
        {
            Title = "The city needs you!",
            Text = "🔥 Save it now! 🔥"
        }},
        {NotificationTextKey.Return4, new NotificationText()
        {
            Title = "Feeling monstrous?!",
            Text = "🐲 Turn the city to rubble. Destroy now! 🐲"
        }},
        {NotificationTextKey.ArmyChestReady, new NotificationText()
        {
            Title = "{0} chest ready!",
            Text = "Your {0} chest is ready! Open now!"
        }},
        {NotificationTextKey.ArmyChestUnlock, new NotificationText()
        {
            Title = "Uh-oh!",
            Text = "You forgot to unlock your chest! Unlock now!"
        }},
        {NotificationTextKey.FreeChestReady, new NotificationText()
        {
            Title = "Free chest!",
            Text = "🎁 FREE Chest just for you! Open it now! 🎁"
        }},
        {NotificationTextKey.DailyChestReady, new NotificationText()
        {
            Title = "{0} ready!",
            Text = "{0} is ready! Open now!"
        }},
        {NotificationTextKey.EnergyFull, new NotificationText()
        {
            Title = "Full Energy!",
            Text = "You have full energy! Enter to join the battle!"
        }},
    };
    
    static NotificationManager()
    {
        Debug.Log("Initializing NotificationManager");

        // Off Android and iOS, including in the editor, nothing is registered and the manager
        // stays inert.
        if (!IsActive)
        {
            return;
        }

        SceneManager.activeSceneChanged += OnSceneManagerActiveSceneChanged;

        UTNotifications.Manager.Instance.OnNotificationClicked += OnNotificationClicked;
        UTNotifications.Manager.Instance.Initialize(true, 0, false);
        // Clears notifications left from an earlier session when the class initializes.
        UTNotifications.Manager.Instance.CancelAllNotifications();

        // Scheduling happens on pause, so the reminder offsets count from when the player leaves.
        JBMonoHelper.HelperGameObject.ApplicationPause += OnApplicationPause;
    }

    private static void OnSceneManagerActiveSceneChanged(Scene previousScene, Scene newScene)
    {
        OnInitialized = null;
    }

    /// <summary>
    /// Calling this empty method at load runs the static constructor early instead of on first use.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void Initialize()
    {
    }

    private static void OnNotificationClicked(UTNotifications.ReceivedNotification receivedNotification)
    {
        OpenedViaNotification.SafeInvoke(receivedNotification.id, receivedNotification.text, true);
    }

    private static bool IsActive
    {
        get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
    }
    
    private static void ScheduleNotification(NotificationData notificationData)
    {
        // Trigger times already in the past are dropped with a warning rather than scheduled.
        if (DateTime.Now > notificationData.TriggerWhen)
        {
            Debug.LogWarning("Attempted to register notification at the past!");
            return;
        }

        if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
        {
            var customData = new Dictionary<string, string>
            {
                {"notification_group_summary", "Hyper"},
            };

            // Image URLs are attached only on Android; iOS gets the notification without one.
            if (!string.IsNullOrEmpty(notificationData.ImageUrl) && Application.platform == RuntimePlatform.Android)
            {
                customData.Add("image_url", notificationData.ImageUrl);
            }

            UTNotifications.Manager.Instance.ScheduleNotification(notificationData.TriggerWhen,
                notificationData.Title, notificationData.Text, notificationData.Number, customData, null, -1, null);
        }
    }

    private static void OnApplicationPause(bool didPause)
    {
        // Resume events are ignored; only going into the background reschedules.
        if (!didPause)
        {
            return;
        }

        SetupLocalNotifications();
    }

    private static void SetupLocalNotifications()
    {
        if (!IsActive)
        {
            return;
        }

        // Cancelling first keeps repeated pauses from stacking duplicate reminders.
        UTNotifications.Manager.Instance.CancelAllNotifications();

        // Three reminders at offsets of one, two and seven days, each with the app name as title
        // and localized text framed by emoji.
        var datas = new List<NotificationData>
        {
            new NotificationData(TimeSpan.FromDays(1), Application.productName, "☝️ " + LocalizationManager.instance.GetLocalizedValue("Notification1") + " ☝️", 1),
            new NotificationData(TimeSpan.FromDays(2), Application.productName, "☝️ " + LocalizationManager.instance.GetLocalizedValue("Notification2") + " ☝️", 2),
            new NotificationData(TimeSpan.FromDays(7), Application.productName, "☝️ " + LocalizationManager.instance.GetLocalizedValue("Notification3") + " ☝️", 7),
        };

        foreach (var data in datas)
        {
            ScheduleNotification(data);
        }
    }
    
    public static NotificationText GetNotificationText(NotificationTextKey key)
    {
        NotificationText notificationText;
        if (_localNotifications != null && _localNotifications.TryGetValue(key.ToString(), out notificationText))
        {
            return notificationText;
        }

        if (_localNotificationFallback.TryGetValue(key, out notificationText))
        {
            return notificationText;
        }

        Debug.LogError("Couldn't find notification text for " + key);
        // Returns an empty text rather than null, so callers can read its fields without a null
        // check.
        return new NotificationText();
    }
}
