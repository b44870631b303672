/*
 * Scheduled notification whose fields are fixed at construction except ImageUrl; the trigger time
 * is given either as an absolute time or as an offset from now.
 */
using System;

/// <summary>
/// Does not assume anything about platform specific APIs
/// </summary>
public class NotificationData
{
    public int Number { get; private set; }
    public DateTime TriggerWhen { get; private set; }
    public string Title { get; private set; }
    public string Text { get; private set; }
    public string ImageUrl { get; set; }

    public NotificationData(DateTime triggerWhen, string title, string text, int number)
    {
        TriggerWhen = triggerWhen;
        Title = title;
        Text = text;
        Number = number;
    }

    public NotificationData(TimeSpan triggerWhen, string title, string text, int number)
    {
        // The offset is added to local DateTime.Now: a two-hour span created at 10:00 triggers at
        // 12:00.
        TriggerWhen = DateTime.Now.Add(triggerWhen);
        Title = title;
        Text = text;
        Number = number;
    }

    public void MergeNotifications(NotificationData notificationData)
    {
        // Only the text is merged; title, number and trigger time stay those of this notification.
        Text = Text + '\n' + notificationData.Text;
    }
}
