/*
 * Awake loads the saved SocialData and starts the SDK, whose init callback restores an earlier
 * session. A successful Login updates and saves _data, then fills _profile, _appFriends and
 * _invitableFriends and starts a sync; Logout clears the same state. SDK calls are deferred
 * through the NextFrame coroutine, and login, invite and post calls are bracketed by
 * OnSocialProccessChanged start and end events. Friends' scores are cached per season and level in
 * _scores, and StartSynchronization lets only one sync run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's facade over the social networks (through the Integration SDK): log-in and log-out,
/// the player's profile and friends, friends' scores, invites, requests, wall posts and the start
/// of the progress sync with the game server. The log-in state is kept in PlayerPrefs as
/// SocialData: Type is the current network (None after a log-out) and PrevType the last one used,
/// so PrevType None means the player never logged in. Every answer arrives a frame after the call.
/// </summary>
public class SocialWorker : MonoBehaviour
{
    /// <summary>
    /// Response code that counts as success for log-in, requests and wall posts; any other code is
    /// a failure.
    /// </summary>
    private const int SUCCESS = 10;
    /// <summary>
    /// Cap on the lists the Get50 methods return.
    /// </summary>
    private const int MAX_FRIENDS_IN_WINDOW = 50;

    public event Action<bool> OnLoginFinished;
    public event Action<bool> OnLogoutFinished;
    public event Action<bool, SocialProccesType> OnSocialProccessChanged;
    public event Action<FriendsLevelScore> OnFriendScoreRecieved;
    public event Action<bool, PostWallData> OnPostFinished;
    public event Action<bool, InviteData> OnFriendsInviteFinished;
    public event Action<bool, InviteData> OnFriendsRequestFinished;
    public event Action<bool> OnSyncFinished;

    /// <summary>
    /// Loaded once in Awake and written back through PlayerPrefsSaver whenever log-in or log-out
    /// changes it.
    /// </summary>
    private SocialData _data;
    private SocialProfile _profile;
    private List<SocialProfile> _appFriends = new List<SocialProfile>();
    private List<SocialProfile> _invitableFriends = new List<SocialProfile>();
    /// <summary>
    /// Holds at most one entry per season and level, because GetFriendsScore removes the old entry
    /// before adding the new one; cleared on log-out.
    /// </summary>
    private List<FriendsLevelScore> _scores = new List<FriendsLevelScore>();
    /// <summary>
    /// Set only inside the SDK init callback, so it stays false until that callback runs.
    /// </summary>
    private bool _isReady;
    /// <summary>
    /// True from the start of a sync until its callback, so overlapping syncs are refused.
    /// </summary>
    private bool _isSyncStarted;
    /// <summary>
    /// Added to this object on the first sync and reused afterwards.
    /// </summary>
    private SocketWorker _socketWorker;

    private void Awake()
    {
        _data = PlayerPrefsSaver.ReadSocialData();
        Integration.Init(new InitOptions(), (InitResponse response) =>
        {
            _isReady = true;
            // A session is restored only when the SDK reports a login and the saved Type is not
            // None, so a player who logged out gets no profile loaded.
            if (response.Code == InitResponse.CODE_LOGIN && WasLoginedBefore())
            {
                LoadProfileAndFriends();
            }
        });
    }

    #region Log-in

    public bool IsReady()
    {
        return _isReady;
    }

    public bool IsLogined()
    {
        // Asks the SDK directly, so it can differ from WasLoginedBefore, which reads the saved
        // data.
        return Integration.IsLogined();
    }

    public bool WasLoginedBefore()
    {
        return _data.Type != SocialNetworkType.None;
    }

    public bool NeverLoginedBefore()
    {
        // PrevType is never cleared by Logout, so once any log-in succeeds this stays false.
        return _data.PrevType == SocialNetworkType.None;
    }

    public SocialNetworkType GetCurrentType()
    {
        return _data.Type;
    }

    public SocialNetworkType GetPrevNetworkType()
    {
        return _data.PrevType;
    }

    public string GetCurrentSocialPrefix()
    {
        // Used to build the sync type; for example, VK gives "vk_mobile", and any other type gives
        // just "_mobile".
        switch (_data.Type)
        {
            case SocialNetworkType.Facebook: return "fb";
            case SocialNetworkType.VK: return "vk";
            case SocialNetworkType.OK: return "ok";
        }
        return string.Empty;
    }

    public SocialProfile GetCurrentSocialProfile()
    {
        return _profile;
    }

    /// <summary>
    /// The first log-in ever pays UserDataHolder.OnSucessLoginedFirstTime and answers with
    /// IsTakeReward; every successful log-in loads the profile and friends and starts a sync.
    /// </summary>
    public void Login(SocialNetworkType type, Action<LoginResponse> callback)
    {
        // The start event fires at once, and the matching end event fires in OnLoginResponse after
        // the SDK answers.
        RaiseProccessChanged(true, SocialProccesType.Login);
        StartCoroutine(NextFrame(() =>
        {
            LoginOptions options = new LoginOptions();
            options.SocialNetwork = type;
            Integration.Login(options, (LoginResponse response) => OnLoginResponse(response, callback));
        }));
    }

    private void OnLoginResponse(LoginResponse response, Action<LoginResponse> callback)
    {
        bool success = response.Code == SUCCESS;
        if (success)
        {
            // Must be read before PrevType is assigned below, since that assignment makes
            // NeverLoginedBefore false.
            response.IsTakeReward = NeverLoginedBefore();
            _data.Type = response.Type;
            _data.PrevType = response.Type;
            _data.UserId = response.UserId;
            _data.AccessToken = response.AccessToken;
            // Saved before the profile loads and the sync starts, so the sync message can use the
            // new UserId and AccessToken.
            PlayerPrefsSaver.WriteSocialData(_data);
            if (response.IsTakeReward)
            {
                UserDataHolder.OnSucessLoginedFirstTime();
            }
            LoadProfileAndFriends();
            ViralController.SelectHelperFriends(_appFriends);
            StartSynchronization();
        }
        // Runs on failure too, and always before OnLoginFinished and the end event.
        callback(response);
        if (OnLoginFinished != null)
        {
            OnLoginFinished(success);
        }
        RaiseProccessChanged(false, SocialProccesType.Login);
    }

    /// <summary>
    /// Log-in from any screen: Russian players choose the network in the Auth window, others log
    /// in to Facebook. OnLoginFinished reports the result, false also when the choice is cancelled
    /// or there is no internet (the no-internet message is shown then).
    /// </summary>
    public void LoginAnyPlace()
    {
        if (!IsInternet())
        {
            ShowNoInternetMessage();
            // Routed through the None case so that listeners still receive OnLoginFinished(false).
            OnAnyPlaceNetworkChosen(SocialNetworkType.None);
            return;
        }
        if (LangManager.CurrentLanguage == LangType.RU)
        {
            // The window passes back the chosen network, or None when the choice is cancelled.
            AuthWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Auth) as AuthWindow;
            window.Init(OnAnyPlaceNetworkChosen);
        }
        else
        {
            OnAnyPlaceNetworkChosen(SocialNetworkType.Facebook);
        }
    }

    private void OnAnyPlaceNetworkChosen(SocialNetworkType type)
    {
        // No Login call is made here, so no process-changed events fire for this path.
        if (type == SocialNetworkType.None)
        {
            if (OnLoginFinished != null)
            {
                OnLoginFinished(false);
            }
            return;
        }
        Login(type, (LoginResponse response) =>
        {
            // The success window opens only on success; a failure is reported only through
            // OnLoginFinished.
            if (response.Code == SUCCESS)
            {
                AppController.GetInstance().WindowsController.ShowWindow<AuthSucessWindow>(WindowType.AuthSuccess).Init(response.IsTakeReward);
            }
        });
    }

    public void Logout(Action callback = null)
    {
        // Does not wait for an SDK answer, and always reports true.
        Integration.Logout();
        // PrevType is kept, so a later log-in does not pay the first-log-in reward again.
        _data.Type = SocialNetworkType.None;
        _data.UserId = string.Empty;
        _data.AccessToken = string.Empty;
        PlayerPrefsSaver.WriteSocialData(_data);
        _profile = null;
        // Resets the analytics social data to no profile and zero friends.
        AppController.GetInstance().AnalyticsSender.AddSocialData(null, 0, 0);
        _appFriends.Clear();
        _invitableFriends.Clear();
        _scores.Clear();
        ViralController.ReportClearFriends();
        if (callback != null)
        {
            callback();
        }
        if (OnLogoutFinished != null)
        {
            OnLogoutFinished(true);
        }
    }

    private void LoadProfileAndFriends()
    {
        Integration.GetProfile(new GetProfileOptions(), (ProfileResponse response) => _profile = response.Profile);
        // The same options object is sent twice: first with InApp true for friends who play the
        // game, then with false for friends who can be invited.
        GetFriendsOptions options = new GetFriendsOptions();
        options.InApp = true;
        Integration.GetFriends(options, (FriendsListResponse response) => _appFriends = response.FriendsList);
        options.InApp = false;
        Integration.GetFriends(options, (FriendsListResponse response) => _invitableFriends = response.FriendsList);
        // Reads _profile and both counts as they stand when this line runs.
        AppController.GetInstance().AnalyticsSender.AddSocialData(_profile, _appFriends.Count, _invitableFriends.Count);
        // Reported when there are three or more in-app friends.
        if (_appFriends.Count >= 3)
        {
            ViralController.Report3FriendsInGame();
        }
    }

    #endregion

    #region Friends

    public List<SocialProfile> Get50AppFriends()
    {
        // For example, 120 friends give the first 50, and 10 friends give all 10; GetRange returns
        // a new list.
        return _appFriends.GetRange(0, Math.Min(MAX_FRIENDS_IN_WINDOW, _appFriends.Count));
    }

    public List<SocialProfile> Get50InvitableFriends()
    {
        return _invitableFriends.GetRange(0, Math.Min(MAX_FRIENDS_IN_WINDOW, _invitableFriends.Count));
    }

    public List<SocialProfile> GetInvitableFriends()
    {
        // A copy, so the caller can change the list without changing the stored friends.
        return new List<SocialProfile>(_invitableFriends);
    }

    public List<FriendProgress> GetFriendsProgress()
    {
        // Score is left at 0; only the profile is filled.
        return _appFriends.ConvertAll(profile => new FriendProgress { profile = profile });
    }

    /// <summary>
    /// The scores last fetched for the level in this session, or null.
    /// </summary>
    public FriendsLevelScore GetCachedFriendsScore(int season, int level)
    {
        // List.Find returns null when no entry matches.
        return _scores.Find(score => score.Season == season && score.Level == level);
    }

    /// <summary>
    /// Fetches the friends' scores on a level (only while logged in), caches them and raises
    /// OnFriendScoreRecieved.
    /// </summary>
    public void GetFriendsScore(int season, int level)
    {
        // When not logged in, nothing is fetched and no event is raised.
        if (!IsLogined())
        {
            return;
        }
        StartCoroutine(NextFrame(() => Integration.GetFriendsScores(season, level, (List<FriendProgress> friends) =>
        {
            FriendsLevelScore score = new FriendsLevelScore();
            score.Season = season;
            score.Level = level;
            score.Friends = friends;
            // Replaces any older entry for the same level.
            _scores.RemoveAll(cached => cached.Season == season && cached.Level == level);
            _scores.Add(score);
            if (OnFriendScoreRecieved != null)
            {
                OnFriendScoreRecieved(score);
            }
        })));
    }

    #endregion

    #region Invites, requests and posts

    public void ShowInviteFriendsWindow(InviteWindowMode mode)
    {
        InviteWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.InviteFriends) as InviteWindow;
        // Passes an empty close callback.
        window.Init(delegate { }, mode);
    }

    public void Invite(InviteData data)
    {
        // The event's current delegate is passed as a value, so handlers added after this call are
        // not called for this invite; with no handlers it is null, which SendRequest checks for.
        SendRequest(data, OnFriendsInviteFinished);
    }

    /// <summary>
    /// A sent request also pays UserDataHolder.OnRequestSended.
    /// </summary>
    public void Request(InviteData data)
    {
        SendRequest(data, (bool success, InviteData sent) =>
        {
            if (success)
            {
                // The reward is paid only on success, before listeners are told.
                UserDataHolder.OnRequestSended();
            }
            if (OnFriendsRequestFinished != null)
            {
                OnFriendsRequestFinished(success, sent);
            }
        });
    }

    private void SendRequest(InviteData data, Action<bool, InviteData> finished)
    {
        RaiseProccessChanged(true, SocialProccesType.Invite);
        string message, link;
        // The message and link depend on the current network type.
        data.GetData(_data.Type, out message, out link);
        StartCoroutine(NextFrame(() => Integration.SendRequest(data.UserIds, message, link, (BaseResponse response) =>
        {
            if (finished != null)
            {
                finished(response.Code == SUCCESS, data);
            }
            // The end event fires after finished, whatever the result.
            RaiseProccessChanged(false, SocialProccesType.Invite);
        })));
    }

    public void PostWall(PostWallData data)
    {
        RaiseProccessChanged(true, SocialProccesType.PostWall);
        string message, link, picture;
        // The message, link and picture depend on the current network type.
        data.GetData(_data.Type, out message, out link, out picture);
        StartCoroutine(NextFrame(() => Integration.PostWall(message, link, picture, (BaseResponse response) =>
        {
            if (OnPostFinished != null)
            {
                OnPostFinished(response.Code == SUCCESS, data);
            }
            RaiseProccessChanged(false, SocialProccesType.PostWall);
        })));
    }

    #endregion

    #region Sync

    public bool IsSyncStarted()
    {
        return _isSyncStarted;
    }

    /// <summary>
    /// Sends the local progress with the player's ids to the game server; its answer is merged
    /// into the progress (never lowering it) before OnSyncFinished reports the result.
    /// </summary>
    public void StartSynchronization()
    {
        // A call made while a sync is running returns silently and gets no OnSyncFinished of its
        // own.
        if (_isSyncStarted)
        {
            return;
        }
        _isSyncStarted = true;
        AuthenticationMessage message = new AuthenticationMessage();
        // For example, Facebook gives "fb_mobile".
        message.@params.type = GetCurrentSocialPrefix() + "_mobile";
        message.@params.ppid = _data.UserId;
        message.@params.auth_key = _data.AccessToken;
        // Sends the uids of the in-app friends loaded so far.
        message.@params.friends = _appFriends.ConvertAll(friend => friend.Uid).ToArray();
        // Without a profile, the name, age and sex fields keep their defaults.
        if (_profile != null)
        {
            message.@params.first_name = _profile.FirstName;
            message.@params.last_name = _profile.LastName;
            message.@params.age = _profile.Age;
            message.@params.sex = _profile.Sex;
        }
        SyncHelper helper = new SyncHelper();
        // The same helper is handed to RefreshUserProgress when the answer comes, which pairs the
        // request with its reply.
        UserDataHolder.PrepareMessage(helper, message);
        if (_socketWorker == null)
        {
            _socketWorker = gameObject.AddComponent<SocketWorker>();
        }
        _socketWorker.Sync(message, (ServerDataModel.SocialPlayerData remoteData) =>
        {
            // Cleared before the merge and the event, so a handler can start another sync.
            _isSyncStarted = false;
            // Null when SocketWorker could not read player data from the reply; the progress is
            // then left unchanged.
            if (remoteData != null)
            {
                UserDataHolder.RefreshUserProgress(helper, remoteData);
            }
            if (OnSyncFinished != null)
            {
                OnSyncFinished(remoteData != null);
            }
        });
    }

    #endregion

    public bool IsInternet()
    {
        // Checks only that a network is reachable, not that the game server answers.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void ShowNoInternetMessage()
    {
        InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
        window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
    }

    private void RaiseProccessChanged(bool started, SocialProccesType type)
    {
        if (OnSocialProccessChanged != null)
        {
            OnSocialProccessChanged(started, type);
        }
    }

    private IEnumerator NextFrame(Action action)
    {
        // Waits exactly one frame before running the action.
        yield return null;
        action();
    }
}
