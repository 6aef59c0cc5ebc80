/*
 * Sends analytics events from a Unity component and keeps the counters they use. Init must run
 * before SendEvent, because Init creates the worker list that SendEvent loops over. Init starts
 * Adjust with the token for the current platform, registers one CustomAnalyticsWorker, asks
 * IdBridge for device IDs, and records the install time once. SendEvent copies the device, user,
 * level and social data held here onto the event, then gives it to each worker. The Get/Increase
 * pairs keep their counters in PlayerPrefs, so the counts survive restarts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using com.adjust.sdk;

public class AnalyticsSender : MonoBehaviour
{
    /// <summary>
    /// These are PlayerPrefs keys, not event field names. Some of them share text with
    /// AnalyticsEvent keys, but the two are stored separately.
    /// </summary>
    private const string EVENT_ID_KEY = "event_id";
    private const string GAMES_COUNT_KEY = "games_count";
    private const string NORMAL_TRIES_KEY = "normal_tries";
    private const string JAR_TRIES_KEY = "jar_tries";
    private const string TIME_TRIES_KEY = "time_tries";
    private const string INNER_TRANSACTION_ID_KEY = "inner_transaction_id";
    private const string OUT_TRANSACTION_ID_KEY = "out_transaction_id";
    private const string VIRAL_ID_KEY = "viral_id";
    private const string INSTALL_TIME_KEY = "install_time";
    private const string CONSUMED_RES_KEY = "consumed_res";

    public const string SPECIAL_OFFER = "special offer";
    public const string SCREEN_VIEW = "screen view";
    public const string TRANSACTION = "transaction";
    public const string COIN_STORE = "coin store";
    public const string COINS_OFFER = "coins offer";
    public const string COINS_OFFER_FROM_CHECKPOINT = "coins offer from checkpoint";
    public const string TRANSACTION_REASON_BUY_COINS_BY_OFFER = "get coins by offer";

    private List<IAnalyticsWorker> _workers;

    public static bool ActionOnStart = true;
    public FieldReplayReason FReplayReason;

    public static TransactionItem Item;
    public static TransactionReason Reason;

    public DeviceIdBridge IdBridge;
    private string android_id;
    private string device_id;

    public string bundle_version;

    private string install_time;
    private SocialProfile _profile;
    private int app_friends;
    private int inv_friends;
    private int all_friends;

    public bool Sandbox;

    public string AdjustIosToken;
    public string AdjustAndroidToken;
    public string EventTrackerAppAndroid;
    public string EventTrackerAppIOS;

    /// <summary>
    /// Static, so every sender instance shares it. While it is null, events keep max_level at 0.
    /// </summary>
    public static OpenedLevelData OLevelData;
    private bool _superUser;

    /// <summary>
    /// Looks up the current price of each purchasable item through UserDataHolder. None, and any
    /// value not listed, gives 0.
    /// </summary>
    public static int GetPriceOpenItem(TransactionItem item)
    {
        switch (item)
        {
            case TransactionItem.None:
                return 0;

            case TransactionItem.Package1:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package1);

            case TransactionItem.Package2:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package2);

            case TransactionItem.Package3:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package3);

            case TransactionItem.Hoop:
                return UserDataHolder.GetBonusPrice(BonusTypes.SingleTile);

            case TransactionItem.Dolphin:
                return UserDataHolder.GetBonusPrice(BonusTypes.LineVertical);

            case TransactionItem.Tornado:
                return UserDataHolder.GetBonusPrice(BonusTypes.Mixer);

            default:
                return 0;
        }
    }

    /// <summary>
    /// On platforms other than iPhone and Android the token stays empty, so the Adjust start is
    /// skipped. Sandbox mode picks the sandbox environment with verbose logging.
    /// </summary>
    public void Init()
    {
        string token = string.Empty;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            token = AdjustIosToken;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            token = AdjustAndroidToken;
        }

        if (!string.IsNullOrEmpty(token))
        {
            if (Sandbox)
            {
                Adjust.appDidLaunch(token, AdjustUtil.AdjustEnvironment.Sandbox, AdjustUtil.LogLevel.Verbose, true);
            }
            else
            {
                Adjust.appDidLaunch(token, AdjustUtil.AdjustEnvironment.Production, AdjustUtil.LogLevel.Info, true);
            }
        }

        // Calling Init again replaces the worker list, so the workers from the earlier call are
        // dropped.
        _workers = new List<IAnalyticsWorker>();

        var workerData = new CustomWorkerAnalyticsInitData
        {
            AndroidAppId = EventTrackerAppAndroid,
            IosAppId = EventTrackerAppIOS
        };

        _workers.Add(new CustomAnalyticsWorker(workerData));

        IdBridge.Init();

        android_id = IdBridge.GetAndroidID();
        // The ID arrives through a callback. Until OnDeviceIdToken runs, device_id is null and
        // events fall back to SystemInfo.deviceUniqueIdentifier.
        IdBridge.Getidfv_gadid(OnDeviceIdToken);
        // The local time is written only when the key is missing, that is on first launch. Later
        // runs reuse the stored string as it is, in the TIME_PATTERN format.
        if (!PlayerPrefs.HasKey(INSTALL_TIME_KEY))
        {
            install_time = DateTime.Now.ToString(Constants.TIME_PATTERN);
            PlayerPrefs.SetString(INSTALL_TIME_KEY, install_time);
        }
        else
        {
            install_time = PlayerPrefs.GetString(INSTALL_TIME_KEY);
        }
    }

    public void SetSuperUser(bool superUser)
    {
        _superUser = superUser;
    }

    private void OnDeviceIdToken(string id)
    {
        device_id = id;
    }

    /// <summary>
    /// Runs inside every SendEvent, so any of these fields the caller set itself are replaced.
    /// Fields set only under a condition, such as level, max_level and uid, keep their earlier
    /// values when that condition fails.
    /// </summary>
    private void AddMitaroTrackerMetadata(AnalyticsEvent ev)
    {
        AppController appController = AppController.GetInstance();

        if (Sandbox)
        {
            ev.environment = "sandbox";
        }
        else
        {
            ev.environment = "production";
        }

        if (!string.IsNullOrEmpty(device_id))
        {
            ev.idfv_gadid = device_id;
        }
        else
        {
            ev.idfv_gadid = SystemInfo.deviceUniqueIdentifier;
        }

        ev.android_id = android_id;
        ev.app_version = bundle_version;
        ev.device_language = Application.systemLanguage.ToString();
        ev.device_manufacturer = SystemInfo.deviceModel;
        ev.device_model = SystemInfo.deviceModel;
        ev.screen_resolution = string.Format("{0}x{1}", Screen.width, Screen.height);
        ev.os_version = SystemInfo.operatingSystem;

        // location_star_total holds the stars for the season AppController reports as current, not
        // for every season.
        ev.location_star_total = UserDataHolder.GetStarsForSeason(appController.currentSeason);

        // Events "1.1" to "1.5" never get an auth platform and keep the empty default. Any other
        // prefix than the four listed cases also leaves auth_platform untouched.
        if ((ev.event_id != "1.1") && (ev.event_id != "1.2") && (ev.event_id != "1.3") && (ev.event_id != "1.4") && (ev.event_id != "1.5"))
        {
            string prefix = AppController.GetInstance().SocialWorker.GetCurrentSocialPrefix();
            if (prefix != null)
            {
                switch (prefix)
                {
                    case "fb":
                        ev.auth_platform = "fb";
                        break;
                    case "vk":
                        ev.auth_platform = "vk";
                        break;
                    case "ok":
                        ev.auth_platform = "ok";
                        break;
                    case "":
                        ev.auth_platform = string.Empty;
                        break;
                }
            }
        }

        ev.app_locale = LangManager.GetCurrentLanguageISO();

        if (OLevelData != null)
        {
            // Gives a 1-based level number across seasons. With OpenedSeason 2 and OpenedLevel 4
            // it is 2 * 20 + 4 + 1 = 45.
            ev.max_level = (OLevelData.OpenedSeason * Constants.MAX_LEVEL_IN_SEASON + OLevelData.OpenedLevel + 1);
        }

        // Only in the scene named "game". Outside it, level and game_count stay 0. For current
        // season 1 and level 0, level is 0 + 1 * 20 + 1 = 21. GetGamesCount may write its key here
        // on first use.
        if (Application.loadedLevelName == "game")
        {
            ev.game_count = GetGamesCount();
            ev.level = (appController.currentLevel + appController.currentSeason * Constants.MAX_LEVEL_IN_SEASON + 1);
            ev.level_label = "z";
        }
        ev.install_time = install_time;

        // Values from the last AddSocialData call apply to every later event. A Sex value other
        // than 0, 1 or 2 leaves user_gender_app null.
        if (_profile != null)
        {
            ev.uid = _profile.Uid;
            ev.user_friends_app = app_friends;
            ev.user_friends_invitable = inv_friends;
            ev.user_friends_total = all_friends;
            ev.user_city_app = _profile.City;
            ev.user_age_app = _profile.Age;
            ev.user_country_app = _profile.Country;
            switch (_profile.Sex)
            {
                case 0:
                    ev.user_gender_app = "z";
                    break;

                case 1:
                    ev.user_gender_app = "f";
                    break;

                case 2:
                    ev.user_gender_app = "m";
                    break;
            }
        }

        // The flag comes from SetSuperUser and is false until that is called.
        if (_superUser)
        {
            ev.device_root = "rooted";
        }
        else
        {
            ev.device_root = string.Empty;
        }
    }

    /// <summary>
    /// The total is the sum of the two counts, for example 12 in-app plus 30 invitable gives 42.
    /// </summary>
    public void AddSocialData(SocialProfile profile, int inAppFriendsCount, int invFriendsCount)
    {
        _profile = profile;
        app_friends = inAppFriendsCount;
        inv_friends = invFriendsCount;
        all_friends = app_friends + inv_friends;
    }

    /// <summary>
    /// Metadata is added before any worker sees the event. Each worker then decides whether to
    /// forward it.
    /// </summary>
    public void SendEvent(AnalyticsEvent @event)
    {
        AddMitaroTrackerMetadata( @event );

        foreach (var worker in _workers)
        {
            worker.SendObject(@event);
        }
    }

    /// <summary>
    /// Persists a running number. The first call ever returns and stores 0, and later calls return
    /// 1, 2 and so on.
    /// </summary>
    public int GetEventID()
    {
        int ret = 0;
        if (PlayerPrefs.HasKey(EVENT_ID_KEY))
        {
            ret = PlayerPrefs.GetInt(EVENT_ID_KEY) + 1;
        }
        PlayerPrefs.SetInt(EVENT_ID_KEY, ret);
        return ret;
    }

    /// <summary>
    /// Reading seeds the counter with 1 when the key is missing. IncreaseGamesCount reads and then
    /// stores the value plus one, so the first increase stores 2.
    /// </summary>
    public int GetGamesCount()
    {
        if (PlayerPrefs.HasKey(GAMES_COUNT_KEY))
        {
            return PlayerPrefs.GetInt(GAMES_COUNT_KEY);
        } else
        {
            PlayerPrefs.SetInt(GAMES_COUNT_KEY, 1);
            return 1;
        }
    }

    public void IncreaseGamesCount()
    {
        int tries = GetGamesCount();
        tries++;
        PlayerPrefs.SetInt(GAMES_COUNT_KEY, tries);
    }

#region Normal Mode

    /// <summary>
    /// Uses the same seed-at-1 pattern as the games count, on its own key.
    /// </summary>
    public int GetNormalModeTriesCount()
    {
        if (PlayerPrefs.HasKey(NORMAL_TRIES_KEY))
        {
            return PlayerPrefs.GetInt(NORMAL_TRIES_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(NORMAL_TRIES_KEY, 1);
            return 1;
        }
    }

    public void IncreaseNormalModeTriesCount()
    {
        int tries = GetNormalModeTriesCount();
        tries++;
        PlayerPrefs.SetInt(NORMAL_TRIES_KEY, tries);
    }

#endregion

#region Transactions:

    /// <summary>
    /// The inner and outer transaction counters below work like the games count, each on its own
    /// PlayerPrefs key.
    /// </summary>
    public int GetInnerTransactionId()
    {
        if (PlayerPrefs.HasKey(INNER_TRANSACTION_ID_KEY))
        {
            return PlayerPrefs.GetInt(INNER_TRANSACTION_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(INNER_TRANSACTION_ID_KEY, 1);
            return 1;
        }
    }

    public void IncreaseInnerTransactionId()
    {
        int id = GetInnerTransactionId();
        id++;
        PlayerPrefs.SetInt(INNER_TRANSACTION_ID_KEY, id);
    }

    public int GetOutTransactionId()
    {
        if (PlayerPrefs.HasKey(OUT_TRANSACTION_ID_KEY))
        {
            return PlayerPrefs.GetInt(OUT_TRANSACTION_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(OUT_TRANSACTION_ID_KEY, 1);
            return 1;
        }
    }

    public void IncreaseOutTransactionId()
    {
        int id = GetOutTransactionId();
        id++;
        PlayerPrefs.SetInt(OUT_TRANSACTION_ID_KEY, id);
    }

#endregion

    /// <summary>
    /// The viral counter follows the same seed-at-1 read and increment pattern.
    /// </summary>
    public int GetViralId()
    {
        if (PlayerPrefs.HasKey(VIRAL_ID_KEY))
        {
            return PlayerPrefs.GetInt(VIRAL_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(VIRAL_ID_KEY, 1);
            return 1;
        }
    }

    public void IncreaseViralId()
    {
        int id = GetViralId();
        id++;
        PlayerPrefs.SetInt(VIRAL_ID_KEY, id);
    }

    /// <summary>
    /// Unlike the other getters, this one returns 1 without storing it. The key first appears when
    /// IncreaseConsumeId writes 2.
    /// </summary>
    public int GetConsumeId()
    {
        if (PlayerPrefs.HasKey(CONSUMED_RES_KEY))
        {
            return PlayerPrefs.GetInt(CONSUMED_RES_KEY);
        }
        else
        {
            return 1;
        }
    }

    public void IncreaseConsumeId()
    {
        int id = GetConsumeId();
        id++;
        PlayerPrefs.SetInt(CONSUMED_RES_KEY, id);
    }
}
