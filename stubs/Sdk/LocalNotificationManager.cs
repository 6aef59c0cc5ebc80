// Stand-in for the push / local notification plug-in: records and prints the scheduled notifications; cancelling clears them.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotificationManager
{
    public static readonly List<(int Seconds, string Title, string Text)> Scheduled = new List<(int Seconds, string Title, string Text)>();

    public static void PushwooshStart() { }

    public static void SendOneShotNotification(int seconds, string title, string text)
    {
        Scheduled.Add((seconds, title, text));
        PlayerLoop.Out.WriteLine("notification in {0} s: {1}: {2}", seconds, title, text);
    }

    public static void CancelAllNotifications()
    {
        Scheduled.Clear();
        PlayerLoop.Out.WriteLine("notifications cancelled");
    }
}
