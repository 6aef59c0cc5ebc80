// Stand-in for the MobileEventTracker analytics SDK: keeps the configuration and the last sent events in memory and logs each, sends nothing (EventTracker is global: CrossPromoAnalytics.cs names it without a using).
using System.Collections.Generic;
using UnityEngine;

namespace MobileEventTracker
{
    public class Configuration
    {
        public string AppName;
        public string PacketUrl;
        public string SingleUrl;
        public int SessionDuration;
        public int MaxPackageSize;
        public bool UseSyncWebRequests;
        public bool IsDebug;
        public bool IsSecurityModeEnabled;

        public Configuration(string appName, string appVersion, int sessionDuration, int maxPackageSize, bool useSyncWebRequests, string packetUrl, string singleUrl, bool isDebug) { }
    }
}

public class EventTracker
{
    private const int Kept = 100;

    public static readonly EventTracker Instance = new EventTracker();

    public MobileEventTracker.Configuration Configuration;
    public readonly List<string> SentEvents = new List<string>();

    public void Send(string json)
    {
        if (SentEvents.Count == Kept)
            SentEvents.RemoveAt(0);
        SentEvents.Add(json);
        Debug.Log("event: " + json);
    }
}
