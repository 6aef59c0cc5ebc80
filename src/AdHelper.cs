using System;
using Ads;

/// <summary>
/// The rewarded-video flow. The ad SDK starts once the map has opened; a play session (a level
/// started) is counted and saved, and the video is offered once there has been one. A watched
/// video pays what UserDataHolder.videoResult asked for when it was shown; a coins reward then
/// raises OnRewardToken, a life or moves reward shows the video reward window.
/// </summary>
public static class AdHelper
{
    public static event Action OnRewardToken;

    public static void TryInitAfterStart()
    {
        AdStandIn.Initialize();
    }

    public static bool IsAdReady()
    {
        return AdStandIn.IsReady();
    }

    public static bool IsSessionReady()
    {
        return AdSessions() > 0;
    }

    public static int AdSessions()
    {
        return PlayerPrefsSaver.ReadAdData();
    }

    public static void ReportSessionStarted()
    {
        PlayerPrefsSaver.WriteAdData(AdSessions() + 1);
    }

    public static void ShowAd()
    {
        if (!IsAdReady())
        {
            return;
        }
        UserDataHolder.expectedVideoResult = UserDataHolder.videoResult;
        AdStandIn.Show(OnAdFinished);
    }

    private static void OnAdFinished(bool watched)
    {
        if (!watched)
        {
            return;
        }
        UserDataHolder.GiveAdReward(AdSessions());
        if (UserDataHolder.expectedVideoResult != AdRewardResults.Coins)
        {
            AppController.GetInstance().WindowsController.ShowWindow<RewardWindow>(WindowType.Reward).VideoRewardInit(UserDataHolder.expectedVideoResult);
        }
        else if (OnRewardToken != null)
        {
            OnRewardToken();
        }
    }
}
