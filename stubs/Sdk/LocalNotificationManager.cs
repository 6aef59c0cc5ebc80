// Stand-in for the push / local notification plug-in: records the scheduled notifications; cancelling clears them.
using System.Collections.Generic;

public static class LocalNotificationManager
{
    public static readonly List<(int Seconds, string Title, string Text)> Scheduled = new List<(int Seconds, string Title, string Text)>();

    public static void PushwooshStart() { }

    public static void SendOneShotNotification(int seconds, string title, string text)
    {
        Scheduled.Add((seconds, title, text));
    }

    public static void CancelAllNotifications()
    {
        Scheduled.Clear();
    }
}
