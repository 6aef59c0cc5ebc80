/*
 * Holds one analytics record as public fields and turns it into a key/value map or a JSON string.
 * The constructor fills the balances from UserDataHolder. AnalyticsSender then overwrites the
 * device, user and level fields before each send. Each worker calls ToDictionary or ToJsonString
 * on it. The string keys below are the wire names, and each one is used exactly once in
 * ToDictionary.
 */
using System.Collections.Generic;
using Json = JsonObject;

public class AnalyticsEvent : IAnalycicsObject
{
    /// <summary>
    /// Each key is added once per ToDictionary call, so two constants with the same text would make
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    private const string EVENT_NAME_KEY = "event";
    private const string EVENT_CATEGORY_KEY = "event_category";
    private const string EVENT_LABEL_KEY = "event_label";
    private const string EVENT_VALUE_KEY = "event_value";
    private const string EVENT_COUNT_KEY = "event_count";
    private const string COIN_OPERATIONS_KEY = "coin_operations";
    private const string ITEM_OPERATIONS_KEY = "item_operations";
    private const string VALUE2_KEY = "value2";
    private const string VALUE3_KEY = "value3";
    private const string VALUE4_KEY = "value4";
    private const string VALUE5_KEY = "value5";
    private const string VALUE6_KEY = "value6";
    private const string SCREEN_KEY = "screen";
    private const string BALANCE_COIN_KEY = "balance_coin";
    private const string BALANCE_ITEM_KEY = "balance_item";
    private const string BALANCE_ATTEMPTS_KEY = "balance_attempts";
    private const string LOCATION_STAR_TOTAL_KEY = "location_star_total";
    private const string LEVEL_KEY = "level";
    private const string LEVEL_LABEL_KEY = "level_label";
    private const string MAX_LEVEL_KEY = "max_level";
    private const string GAME_COUNT_KEY = "game_count";
    private const string APP_VERSION_KEY = "app_version";
    private const string ENVIRONMENT_KEY = "environment";
    private const string IDFV_GADID_KEY = "idfv_gadid";
    private const string ANDROID_ID_KEY = "android_id";
    private const string DEVICE_LANGUAGE_KEY = "device_language";
    private const string DEVICE_MANUFACTURER_KEY = "device_manufacturer";
    private const string DEVICE_MODEL_KEY = "device_model";
    private const string UID_KEY = "uid";
    private const string USER_AGE_APP_KEY = "user_age_app";
    private const string USER_GENDER_APP_KEY = "user_gender_app";
    private const string USER_COUNTRY_APP_KEY = "user_country_app";
    private const string USER_CITY_APP_KEY = "user_city_app";
    private const string USER_FRIENDS_TOTAL_KEY = "user_friends_total";
    private const string USER_FRIENDS_APP_KEY = "user_friends_app";
    private const string USER_FRIENDS_INVITABLE_KEY = "user_friends_invitable";
    private const string INSTALL_TIME_KEY = "install_time";
    private const string SCREEN_RESOLUTION_KEY = "screen_resolution";
    private const string OS_VERSION_KEY = "os_version";
    /// <summary>
    /// CustomAnalyticsWorker looks this entry up by the literal "event_id", so renaming the key
    /// text silently drops every event at that worker.
    /// </summary>
    private const string EVENT_ID_KEY = "event_id";
    private const string DEVICE_ROOT_KEY = "device_root";
    private const string TEXT1_KEY = "text1";
    private const string TEXT2_KEY = "text2";
    private const string TEXT3_KEY = "text3";
    private const string AUTH_PLATFORM_KEY = "auth_platform";
    private const string APP_LOCALE_KEY = "app_locale";
    

    /// <summary>
    /// Kept as text because both AnalyticsSender and CustomAnalyticsWorker compare it with strings
    /// such as "1.1" and "10.19".
    /// </summary>
    public string event_id;

    public string event_name;
    public string event_category;
    public string event_label;
    public int event_value;
    public int event_count;

    public const int TASK_FACTOR = 10000;
    public const int TASK_FACTOR_2 = 1000000;

    public int coin_operations;
    public int item_operations;

    public int value2;
    public int value3;
    public int value4;
    public int value5;
    public int value6;

    public string screen;

    public int balance_coin;
    public int balance_item;
    public int balance_attempts;
    public int location_star_total;

    public int level;
    public string level_label;
    public int max_level;
    public int game_count;

    public string app_version;
    public string environment;
    public string idfv_gadid;
    public string android_id;
    public string device_language;
    public string device_manufacturer;
    public string device_model;
    public string screen_resolution;
    public string os_version;

    public string install_time;

    public string uid;
    public int user_age_app;
    public string user_gender_app;
    public string user_country_app;
    public string user_city_app;
    public int user_friends_total;

    public int user_friends_app;

    public int user_friends_invitable;

    public string device_root;

    /// <summary>
    /// These text fields start empty rather than null, unlike the other string fields, which stay
    /// null until something assigns them.
    /// </summary>
    public string text1 = string.Empty;
    public string text2 = string.Empty;
    public string text3 = string.Empty;

    public string auth_platform = string.Empty;
    public string app_locale = string.Empty;

    /// <summary>
    /// Snapshots the player's state when the event is created, not when it is sent. balance_item
    /// adds three bonus counts: with 2, 1 and 3 in stock it becomes 6. In unlimited mode the lives
    /// count is replaced by 999.
    /// </summary>
    public AnalyticsEvent()
    {
        balance_coin = UserDataHolder.GetCoins();
        balance_item = UserDataHolder.GetBonus(BonusTypes.LineVertical) + UserDataHolder.GetBonus(BonusTypes.SingleTile) + UserDataHolder.GetBonus(BonusTypes.Mixer);
        if (!UserDataHolder.GetUnlimitedState())
        {
            balance_attempts = UserDataHolder.GetLives();
        }
        else
        {
            balance_attempts = 999;
        }
        // level_label starts as "z" and uid as "N/A". AnalyticsSender replaces uid only when a
        // social profile is set, and it rewrites level_label to "z" only in the game scene.
        event_label = string.Empty;
        level_label = "z";
        uid = "N/A";
    }

    /// <summary>
    /// Wraps the same map that ToDictionary builds in a Json.JSON object, where Json is the alias
    /// for JsonObject above, and returns its serialized text.
    /// </summary>
    public string ToJsonString()
    {
        Json.JSON json = new Json.JSON
        {
            fields = ToDictionary()
        };

        return json.serialized;
    }

    /// <summary>
    /// Calls ToString on every value, so every string field must be non-null first, or this throws
    /// NullReferenceException. Int fields come out as decimal text, for example 150 becomes "150".
    /// </summary>
    public Dictionary<string, string> ToStringDictionary()
    {
        var dictionary = new Dictionary<string, string>();
        foreach (var entry in ToDictionary())
        {
            dictionary.Add(entry.Key, entry.Value.ToString());
        }
        return dictionary;
    }

    /// <summary>
    /// Builds a fresh map on every call with one entry per key constant. Int fields are boxed, and
    /// null strings are stored as null values. The order of the Add calls is not a contract,
    /// because Dictionary enumeration order is unspecified.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        var dictionary = new Dictionary<string, object>();

        dictionary.Add(EVENT_NAME_KEY, event_name);
        dictionary.Add(EVENT_CATEGORY_KEY, event_category);
        dictionary.Add(EVENT_LABEL_KEY, event_label);
        dictionary.Add(EVENT_VALUE_KEY, event_value);
        dictionary.Add(EVENT_COUNT_KEY, event_count);
        dictionary.Add(COIN_OPERATIONS_KEY, coin_operations);
        dictionary.Add(ITEM_OPERATIONS_KEY, item_operations);

        dictionary.Add(VALUE2_KEY, value2);
        dictionary.Add(VALUE3_KEY, value3);
        dictionary.Add(VALUE4_KEY, value4);
        dictionary.Add(VALUE5_KEY, value5);
        dictionary.Add(VALUE6_KEY, value6);

        dictionary.Add(SCREEN_KEY, screen);

        dictionary.Add(BALANCE_COIN_KEY, balance_coin);
        dictionary.Add(BALANCE_ITEM_KEY, balance_item);
        dictionary.Add(BALANCE_ATTEMPTS_KEY, balance_attempts);
        dictionary.Add(LOCATION_STAR_TOTAL_KEY, location_star_total);

        dictionary.Add(LEVEL_KEY, level);
        dictionary.Add(LEVEL_LABEL_KEY, level_label);
        dictionary.Add(MAX_LEVEL_KEY, max_level);
        dictionary.Add(GAME_COUNT_KEY, game_count);

        dictionary.Add(APP_VERSION_KEY, app_version);
        dictionary.Add(ENVIRONMENT_KEY, environment);
        dictionary.Add(IDFV_GADID_KEY, idfv_gadid);
        dictionary.Add(ANDROID_ID_KEY, android_id);
        dictionary.Add(DEVICE_LANGUAGE_KEY, device_language);
        dictionary.Add(DEVICE_MANUFACTURER_KEY, device_manufacturer);
        dictionary.Add(DEVICE_MODEL_KEY, device_model);

        dictionary.Add(INSTALL_TIME_KEY, install_time);

        dictionary.Add(UID_KEY, uid);
        dictionary.Add(USER_AGE_APP_KEY, user_age_app);
        dictionary.Add(USER_GENDER_APP_KEY, user_gender_app);
        dictionary.Add(USER_COUNTRY_APP_KEY, user_country_app);
        dictionary.Add(USER_CITY_APP_KEY, user_city_app);
        dictionary.Add(USER_FRIENDS_TOTAL_KEY, user_friends_total);

        dictionary.Add(USER_FRIENDS_APP_KEY, user_friends_app);

        dictionary.Add(USER_FRIENDS_INVITABLE_KEY, user_friends_invitable);

        dictionary.Add(SCREEN_RESOLUTION_KEY, screen_resolution);
        dictionary.Add(OS_VERSION_KEY, os_version);

        // The worker reads this entry to decide whether the event is sent at all.
        dictionary.Add(EVENT_ID_KEY, event_id);

        dictionary.Add(DEVICE_ROOT_KEY, device_root);

        dictionary.Add(TEXT1_KEY, text1);
        dictionary.Add(TEXT2_KEY, text2);
        dictionary.Add(TEXT3_KEY, text3);

        dictionary.Add(AUTH_PLATFORM_KEY, auth_platform);
        dictionary.Add(APP_LOCALE_KEY, app_locale);

        return dictionary;
    }
}
