/*
 * Keeps the player's social data, such as the quest flag, request timestamps, per-season helper
 * friends and the app-rate flag, in a static ViralData. Init reads it from PlayerPrefsSaver, and
 * each method that changes persisted fields writes the whole object back at once. Init must run
 * before any other member, because they all read _data. The friends-quest flag is kept in memory
 * only and is not saved.
 */
using System.Collections.Generic;
using ViralDataModel;

public class ViralController
{
    /// <summary>
    /// Id kept in helper slot 0 by both the ViralData constructor and ClearFriendHelper.
    /// </summary>
    public const string MERMAID_HELPER = "mermaid";

    private static ViralData _data;
    /// <summary>
    /// Set and cleared by the Report methods. It is not part of ViralData, so it starts false on
    /// every launch.
    /// </summary>
    private static bool _questFriends = false;

    public static void Init()
    {
        _data = PlayerPrefsSaver.ReadViralData();
    }

    public static void RefreshDataAfterUnpause()
    {

    }

    public static void MergeWithOldData(DataMerger merger, OldDataModel.RootObject oldData)
    {
        // The merger fills _data from the old model, and the result is saved straight away.
        merger.MergeOldDataWithViralData(oldData, _data);
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static void Report3FriendsInGame()
    {
        _questFriends = true;
    }

    public static void ReportClearFriends()
    {
        _questFriends = false;
    }

    public static void ReportQuestRewardToken()
    {
        _data.QuestCompleted = true;
        PlayerPrefsSaver.WriteViralData(_data);
    }

    /// <summary>
    /// Combines the in-memory friends flag, a score check on UserDataHolder.GetScoreForLevel(0, 9),
    /// and the saved completion flag into a fresh snapshot.
    /// </summary>
    public static ViralQuestData CheckViralQuest()
    {
        ViralQuestData result = new ViralQuestData();
        result.Friends = _questFriends;
        result.Levels = UserDataHolder.GetScoreForLevel(0, 9) > 0;
        result.AlreadyCompleted = _data.QuestCompleted;
        return result;
    }

    public static void ReportLiveRequestSended()
    {
        // Local time is stored as text in the same pattern that FriendRequestData.TIME_PATTERN
        // declares, and DateTime.Parse reads it back in IsCanSendLiveRequest.
        _data.LivesRequest = System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static void ReportStepsRequestSended()
    {
        // The daily lock starts once the count reaches 3, and the count starts again from 0, so
        // three more requests are allowed once the lock has passed.
        _data.StepsRequestCount++;
        if (_data.StepsRequestCount >= Constants.STEPS_REQUEST_MAX)
        {
            _data.StepsRequest = System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            _data.StepsRequestCount = 0;
        }
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static bool IsCanSendLiveRequest()
    {
        // An empty timestamp means no request was ever made, so sending is allowed. Otherwise more
        // than APP_REQUEST_TIMEOUT hours must have passed.
        if (!string.IsNullOrEmpty(_data.LivesRequest))
        {
            System.DateTime date = System.DateTime.Parse(_data.LivesRequest);
            return (System.DateTime.Now - date).TotalHours > Constants.APP_REQUEST_TIMEOUT;
        }
        else
            return true;
    }

    /// <summary>
    /// Same rule as lives, but StepsRequest is only stamped when the count reaches its limit, so
    /// requests below the limit are not blocked.
    /// </summary>
    public static bool IsCanSendStepsRequest()
    {
        if (!string.IsNullOrEmpty(_data.StepsRequest))
        {
            System.DateTime date = System.DateTime.Parse(_data.StepsRequest);
            return (System.DateTime.Now - date).TotalHours > Constants.APP_REQUEST_TIMEOUT;
        }
        else
            return true;
    }

    public static string GetFriendHelper(int season)
    {
        // A season at or past the array length returns an empty string instead of throwing.
        if (season < _data.FriendHelperData.Length)
            return _data.FriendHelperData[season];

        return string.Empty;
    }

    public static void SetFriendHelper(int season, string id)
    {
        // An out-of-range season is ignored, but the data is still saved.
        if (season < _data.FriendHelperData.Length)
            _data.FriendHelperData[season] = id;

        PlayerPrefsSaver.WriteViralData(_data);
    }

    /// <summary>
    /// Gives each new friend uid the first empty slot from index 1 on, so slot 0 is never touched.
    /// A uid already in slots 1 and up is skipped, and once every slot is full the remaining
    /// friends are dropped.
    /// </summary>
    public static void SelectHelperFriends(List<SocialProfile> friendsList)
    {
        foreach (SocialProfile profile in friendsList)
        {
            bool duplicated = false;
            // A repeat of a uid within friendsList is found here, because its first occurrence was
            // already written into a slot.
            for (int i = 1; i < _data.FriendHelperData.Length; i++)
            {
                if (_data.FriendHelperData[i] == profile.Uid)
                {
                    duplicated = true;
                    break;
                }
            }

            if (!duplicated)
            {
                for (int i = 1; i < _data.FriendHelperData.Length; i++)
                {
                    if (string.IsNullOrEmpty(_data.FriendHelperData[i]))
                    {
                        _data.FriendHelperData[i] = profile.Uid;
                        break;
                    }
                }
            }
        }
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static void ClearFriendHelper()
    {
        // Like the constructor this keeps the built-in mermaid helper in slot 0.
        _data.FriendHelperData = new string[Constants.MAX_SEASON_COUNT];
        _data.FriendHelperData[0] = MERMAID_HELPER;
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static bool IsAppRatePressed()
    {
        return _data.IsAppRatePressed;
    }

    public static void ReportAppRatePressed()
    {
        _data.IsAppRatePressed = true;
        PlayerPrefsSaver.WriteViralData(_data);
    }
}

namespace ViralDataModel
{
    /// <summary>
    /// The persisted model behind ViralController, written to and read from JSON under the key
    /// constants below.
    /// </summary>
    public class ViralData
    {
        private const string QUEST_COMPLETED_KEY = "quest_completed";
        private const string FRIEND_REQUESTS_KEY = "friend_requests";
        private const string FRIEND_REQUEST_TIME_KEY = "request_time";
        private const string FRIEND_HELPER = "friend_helper";
        private const string APP_RATE_PRESSED = "app_rate_pressed";
        private const string LIVES_REQUEST = "lives_request_time";
        private const string STEPS_REQUEST = "steps_request_time";
        private const string STEPS_REQUEST_COUNT = "steps_request_count";

        public bool QuestCompleted;
        public List<FriendRequestData> FriendsRequests;
        public string FriendRequestTime;
        /// <summary>
        /// One entry per season, sized Constants.MAX_SEASON_COUNT by the constructor, with slot 0
        /// set to the mermaid helper.
        /// </summary>
        public string[] FriendHelperData;
        public bool IsAppRatePressed;
        public string LivesRequest;
        public string StepsRequest;
        public int StepsRequestCount;

        public ViralData()
        {
            FriendsRequests = new List<FriendRequestData>();
            FriendHelperData = new string[Constants.MAX_SEASON_COUNT];
            FriendHelperData[0] = ViralController.MERMAID_HELPER;
        }

        public string ToJsonString()
        {
            JsonObject.JSON json = new JsonObject.JSON();
            json.fields.Add(QUEST_COMPLETED_KEY, QuestCompleted);

            JsonObject.JSON[] friendRequests = new JsonObject.JSON[FriendsRequests.Count];
            for (int i = 0; i < friendRequests.Length; i++)
            {
                friendRequests[i] = new JsonObject.JSON(FriendsRequests[i].ToJsonString());
            }
            json.fields.Add(FRIEND_REQUESTS_KEY, friendRequests);
            json.fields.Add(FRIEND_REQUEST_TIME_KEY, FriendRequestTime);
            json.fields.Add(FRIEND_HELPER, FriendHelperData);
            json.fields.Add(APP_RATE_PRESSED, IsAppRatePressed);
            json.fields.Add(LIVES_REQUEST, LivesRequest);
            json.fields.Add(STEPS_REQUEST, StepsRequest);
            json.fields.Add(STEPS_REQUEST_COUNT, StepsRequestCount);

            return json.serialized;
        }

        public void ReadFromJson(string json)
        {
            JsonObject.JSON jsonObject = new JsonObject.JSON(json);

            QuestCompleted = jsonObject.ToBoolean(QUEST_COMPLETED_KEY);
            JsonObject.JSON[] friendRequestsObject = jsonObject.ToArray<JsonObject.JSON>(FRIEND_REQUESTS_KEY);
            FriendsRequests = new List<FriendRequestData>();
            for (int i = 0; i < friendRequestsObject.Length; i++)
            {
                FriendRequestData data = new FriendRequestData();
                data.ReadFromJsonObject(friendRequestsObject[i]);
                FriendsRequests.Add(data);
            }
            FriendRequestTime = jsonObject.ToString(FRIEND_REQUEST_TIME_KEY);
            // When the key is missing, the constructor's array, with the mermaid in slot 0, is
            // kept.
            if (jsonObject.fields.ContainsKey(FRIEND_HELPER))
            {
                string[] helpers = jsonObject.ToArray<string>(FRIEND_HELPER);
                // A shorter stored array is copied over the front of the existing one, slot 0
                // included, and the rest keep their current values. For example, 3 stored entries
                // fill slots 0 to 2. An array of full length or longer replaces the field
                // outright.
                if (helpers.Length < Constants.MAX_SEASON_COUNT)
                {
                    System.Array.Copy(helpers, FriendHelperData, helpers.Length);
                }
                else
                {
                    FriendHelperData = helpers;
                }
            }
            IsAppRatePressed = jsonObject.ToBoolean(APP_RATE_PRESSED);
            LivesRequest = jsonObject.ToString(LIVES_REQUEST);
            StepsRequest = jsonObject.ToString(STEPS_REQUEST);
            StepsRequestCount = jsonObject.ToInt(STEPS_REQUEST_COUNT);
        }
    }


    public class FriendRequestData
    {
        /// <summary>
        /// Same pattern as the timestamps ViralController writes.
        /// </summary>
        public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";

        private const string ID_KEY = "Id";
        private const string LASTTIME_KEY = "LastTime";

        public string Id;
        public string LastTime;

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            Id = jsonObject.ToString(ID_KEY);
            LastTime = jsonObject.ToString(LASTTIME_KEY);
        }

        public string ToJsonString()
        {
            JsonObject.JSON json = new JsonObject.JSON();
            json.fields.Add(ID_KEY, Id);
            json.fields.Add(LASTTIME_KEY, LastTime);
            return json.serialized;
        }
    }

    /// <summary>
    /// A snapshot returned by ViralController.CheckViralQuest; changing it does not affect the
    /// stored data.
    /// </summary>
    public class ViralQuestData
    {
        public bool Friends;
        public bool Levels;
        public bool AlreadyCompleted;
    }
}
