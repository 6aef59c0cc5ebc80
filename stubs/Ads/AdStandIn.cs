// Stand-in for the rewarded-video ad SDK: ready once initialized; a shown video plays through to its end.
using System;

namespace Ads
{
    public static class AdStandIn
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize() { IsInitialized = true; }

        public static bool IsReady() { return IsInitialized; }

        public static void Show(Action<bool> onFinished) { onFinished(true); }
    }
}
