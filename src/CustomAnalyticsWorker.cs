/*
 * Forwards selected analytics events to the EventTracker singleton. The constructor replaces the
 * tracker's configuration with fixed endpoints, batching and session settings, and picks the app
 * name by platform. SendObject sends an object only when its event_id is in the static list. Every
 * other object is dropped without notice.
 */
using System.Collections.Generic;
using MobileEventTracker;
using UnityEngine;

public class CustomAnalyticsWorker : IAnalyticsWorker
{
    public CustomAnalyticsWorker(CustomWorkerAnalyticsInitData data)
    {
        // The object initializer runs after the constructor and overwrites any property set both
        // ways. On platforms other than Android and iPhone, the app name given to the constructor
        // stays in place.
        Configuration config = new Configuration("funnyfarm_unity_test", "1.0", 0, 10, true,
            "http://analytics.example/packet", "http://analytics.example/in", false)
        {
            PacketUrl = "http://analytics.example/packet",
            SingleUrl = "http://analytics.example/in",
            SessionDuration = 600,
            MaxPackageSize = 10,
            UseSyncWebRequests = false,
            IsDebug = false,
            IsSecurityModeEnabled = false
        };

        if (Application.platform == RuntimePlatform.Android)
        {
          config.AppName = data.AndroidAppId;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
          config.AppName = data.IosAppId;
        }

        EventTracker.Instance.Configuration = config;
    }

    /// <summary>
    /// List.Contains is a linear scan. An id missing from this list is never sent, so each new
    /// event id must be added here.
    /// </summary>
    private static List<string> EventIDs = new List<string>()
    {
        "1.1",
        "1.2",
        "1.3",
        "1.4",
        "1.5",

        "3.1",
        "3.5",
        "3.6",

        "5.6",
        "5.7",

        "6.3",
        "6.4",
        "6.5",
        "6.6",

        "9.16",
        "9.17",
        "9.18",

        "10.19",
        "10.20",
        "10.21",
        "10.22",
        "10.23",
        "10.24",
        "10.25",
        "10.26",
        "10.27",
        "10.28",
        "10.29",
        "10.35",
        "10.36",
        "10.37",
        "10.38",
        "10.39",
        "10.40",

        "2.2", "2.3", "2.4", "2.5", "2.6", "2.7", "2.9",

        "3.2", "3.4",

        "4.1", "4.2",

        "5.4", "5.5",

        "6.3",

        "7.4", "7.7",

        "8.1", "8.3",

        "10.1", "10.2", "10.4", "10.5", "10.10", "10.11", "10.34",

        "2.1", "2.8",

        "5.1", "5.2", "5.3",

        "6.1", "6.2",

        "7.1", "7.2", "7.3", "7.5", "7.6", "7.8", "7.9", "7.10",

        "10.3",

        "10.15", "10.16", "10.17", "10.18", "10.30", "10.31", "10.32", "10.33"
    };

    public void SendObject(IAnalycicsObject @object)
    {
        // Builds the whole map only to read one entry. A null event_id makes ToString throw here
        // before any filtering happens.
        string eventId = @object.ToDictionary()["event_id"].ToString();

        if (EventIDs.Contains(eventId))
        {
            string json = @object.ToJsonString();

            EventTracker.Instance.Send(json);
        }
    }
}
