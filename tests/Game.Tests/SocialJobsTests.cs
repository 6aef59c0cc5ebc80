/*
 * Exercises the social features: logging in and out, group links, invites, life and move requests,
 * the level mini top and posting to the wall. InSettings and OnMap put each test in a known
 * logged-in state, and Social always reads the SocialWorker of the running AppController. Tests
 * drive the game by clicks and waits through GameRun.Do, whose returned text holds the screen dump
 * or the URLs that were opened. Some tests subscribe to SocialWorker events or call a window's
 * Init directly to catch results the screen does not show.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialJobsTests
{
    /// <summary>
    /// Fetched again on every use, so each test reaches the worker of its own running game rather
    /// than one kept from an earlier run.
    /// </summary>
    static SocialWorker Social { get { return AppController.GetInstance().SocialWorker; } }

    // Logged in from the menu (in Russian with the Auth window's network button), in the settings.
    static GameRun InSettings(string network = null)
    {
        GameRun game = new GameRun();
        // Switching to Russian first makes the log-in button open the Auth window, whose network
        // button is then clicked.
        if (network != null)
            LangManager.ChangeLanguage(LangType.RU);
        // With no network, "wait 0" stands in for the Auth click, so the login comes straight from
        // the menu button.
        game.Do("click FacebookButton", "wait 1", network == null ? "wait 0" : "click " + network, "wait 1");
        // Closes the windows the login opened, such as the login success window, before settings
        // are opened.
        game.CloseWindows();
        game.Do("click settingsButton", "wait 1");
        return game;
    }

    // Logged in, level 1 won with 9000 points, on the map with the start-up windows closed.
    static GameRun OnMap(string network = null)
    {
        // Closes the settings window first, then lets GameRun.OnMap set up the won level and the
        // map.
        return InSettings(network).OnMap("click _closeButton", "wait 1");
    }

    [Fact]
    public void LoggingOutInTheSettingsBringsBackTheLogInButtonAndANewLogInPaysNoSecondReward()
    {
        using (GameRun game = InSettings())
        {
            // Logging out removes the logout button from the open settings window.
            Assert.DoesNotContain("_logoutButton", game.Do("click _logoutButton", "wait 1", "screen"));
            Assert.Contains("Menu/FacebookButton (", game.Do("click _closeButton", "wait 1", "screen"));
            Assert.False(Social.IsLogined());
            int coins = UserDataHolder.GetCoins();
            game.Do("click FacebookButton", "wait 1");
            Assert.True(Social.IsLogined());
            // Coins stay the same on the second login because the first-login reward is paid only
            // once for the saved data.
            Assert.Equal(coins, UserDataHolder.GetCoins());
        }
    }

    [Fact]
    public void TheSupportWindowSendsAMailToSupport()
    {
        using (GameRun game = InSettings())
            Assert.Contains("open url: mailto:android.support@studio.example?subject=Funny%20Farm&body=Id%3A%20",
                game.Do("click _techSupportButton", "wait 1", "click _sendMailButton", "wait 1"));
    }

    [Fact]
    public void TheSettingsGroupLinksLogInToTheirNetworkAndOpenItsPage()
    {
        using (GameRun game = new GameRun())
        {
            // Clicking the group button both opens the page and logs in to that network, as the
            // current type afterwards shows.
            Assert.Contains("open url: https://www.facebook.com/funnyfarmgame/", game.Do("click settingsButton", "wait 1", "click FBBigButton", "wait 1"));
            Assert.Equal(SocialNetworkType.Facebook, Social.GetCurrentType());
            LangManager.ChangeLanguage(LangType.RU);
            // Settings is closed and opened again so it is rebuilt in Russian, where the other
            // network's button shows; that button asks first, and ButtonYes confirms.
            game.Do("click _closeButton", "wait 1", "click settingsButton", "wait 1", "click OKButton", "wait 1");
            Assert.Contains("open url: http://ok.ru/veselyogor", game.Do("click ButtonYes", "wait 1"));
            Assert.Equal(SocialNetworkType.OK, Social.GetCurrentType());
        }
    }

    [Fact]
    public void TheVkGroupsWindowJoinsTheGroupThenOpensIt()
    {
        using (GameRun game = InSettings("VKButton"))
        {
            // Before joining, the group button's text in the groups window offers to join.
            Assert.Contains("VKButton/VkGamesText (0, 0) Вступить", game.Do("click SettingsWindow(Clone)/VKButton", "wait 1", "screen"));
            Assert.Contains("Message (0, 0) Вы успешно вступили в группу", game.Do("click VkGroupsWindow(Clone)/VKButton", "wait 1", "screen"));
            // Once the result window is closed, the same button offers to open the group instead,
            // and the next click opens its page.
            Assert.Contains("VKButton/VkGamesText (0, 0) Перейти", game.Do("click InfoWindow(Clone)/CloseButton", "wait 1", "screen"));
            Assert.Contains("open url: http://vk.com/vkgames", game.Do("click VkGroupsWindow(Clone)/VKButton", "wait 1"));
        }
    }

    [Fact]
    public void TheMapsInviteButtonSendsTheChosenFriendsTheInvite()
    {
        using (GameRun game = OnMap())
        {
            InviteData sent = null;
            // Keeps the data only on success, so a failed invite leaves sent null and the length
            // check below throws.
            Social.OnFriendsInviteFinished += (ok, data) => sent = ok ? data : null;
            string screen = game.Do("click InviteButton", "wait 1", "screen");
            Assert.Contains("FriendInviteNode(Clone)/_nameTextMesh (0, -60) Eva", screen);
            // The invite list shows only some of the test friends; this one must not be offered.
            Assert.DoesNotContain("Boris", screen);
            int coins = UserDataHolder.GetCoins();
            // The wait lets the invite finish and the window close before the screen is read.
            Assert.DoesNotContain("InviteFriendsWindow", game.Do("click _inviteButton", "wait 3", "screen"));
            // The invite goes out to five chosen friends in one request.
            Assert.Equal(5, sent.UserIds.Length);
            Assert.Equal(coins, UserDataHolder.GetCoins());
        }
    }

    [Fact]
    public void TheInviteWindowReportsItsResultOnceAlsoAfterAWindowOnItCloses()
    {
        using (GameRun game = OnMap())
        {
            List<string> results = new List<string>();
            WindowsController windows = AppController.GetInstance().WindowsController;
            // Runs both modes on the same map, each with its own window and callback.
            foreach (InviteWindowMode mode in new[] { InviteWindowMode.Invitation, InviteWindowMode.Request })
            {
                (windows.ShowWindow(WindowType.InviteFriends) as InviteWindow).Init(ok => results.Add(mode + " " + ok), mode);
                // An Info window is opened on top, so the invite window must still report
                // correctly after that window closes.
                windows.ShowWindow(WindowType.Info);
                game.Do("wait 1", "click InfoWindow(Clone)/CloseButton", "wait 1", "click _inviteButton", "wait 3");
            }
            // Each mode's callback fires exactly once, with true, and in the order the modes ran.
            Assert.Equal(new[] { "Invitation True", "Request True" }, results);
        }
    }

    [Fact]
    public void TheRequestWindowAsksTheChosenFriendsForALife()
    {
        using (GameRun game = OnMap())
        {
            // Starting a battle spends a life, so the life gained by the request shows in the
            // count.
            UserDataHolder.StartBattle();
            int lives = UserDataHolder.GetLives();
            RequestWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Request) as RequestWindow;
            // Init gets the app friends list and the Lives reason, so the main button sends a life
            // request.
            window.Init(Social.Get50AppFriends(), null, RequestWindowReason.Lives);
            Assert.Contains("request to ", game.Do("wait 1", "click mainButton", "wait 2"));
            Assert.Equal(lives + 1, UserDataHolder.GetLives());
            // After one life request the controller refuses another one.
            Assert.False(ViralController.IsCanSendLiveRequest());
        }
    }

    [Fact]
    public void OnVkTheInviteWindowInvitesOneFriendAtATime()
    {
        using (GameRun game = OnMap("VKButton"))
        {
            List<string> invited = new List<string>();
            // Collects every user id from each finished invite, so a single id proves one friend
            // per click.
            Social.OnFriendsInviteFinished += (ok, data) => invited.AddRange(data.UserIds);
            string screen = game.Do("click InviteButton", "wait 1", "click VkInviteFriendNode(Clone)/ActionButton", "wait 1", "screen");
            Assert.Single(invited);
            // The friend's action button turns into the gray sprite once the invite is sent; the
            // newline anchors the sprite name to the end of the line.
            Assert.Contains("VkInviteFriendNode(Clone)/ActionButton (-240, 100) InviteButtonGray\n", screen);
        }
    }

    [Fact]
    public void OnVkTheInviteWindowTellsOnCloseThatAnInviteWasSent()
    {
        using (GameRun game = OnMap("VKButton"))
        {
            bool? invited = null;
            (AppController.GetInstance().WindowsController.ShowWindow(WindowType.VkInvite) as VkInviteWindow).Init(ok => invited = ok);
            game.Do("wait 1", "click VkInviteFriendNode(Clone)/ActionButton", "wait 1", "click VkInviteWindow(Clone)/CloseButton", "wait 1");
            // True only if the window reported on close that an invite had been sent.
            Assert.True(invited);
        }
    }

    [Fact]
    public void TheLevelStartMiniTopShowsTheFriendsScoresAndAvatars()
    {
        using (GameRun game = OnMap())
        {
            // Opening level 1 shows the start window with the mini top of friends' scores.
            string screen = game.Do("click Level1", "wait 1", "screen");
            Assert.Contains("_miniTop/Item1/_scoreParent/_scoreTextMesh (0, 0) 9000", screen);
            Assert.Contains("_miniTop/Item2/_nameTextMesh (0, 0) Carla Diaz", screen);
            // The third item holds a friend's 5000, below the player's 9000 in the first item.
            Assert.Contains("_miniTop/Item3/_scoreParent/_scoreTextMesh (0, 0) 5000", screen);
            // No default avatar is left, so every item loaded a picture.
            Assert.DoesNotContain("_defaultAvatar", screen);
        }
    }

    [Fact]
    public void BeatingEveryFriendShowsTheChampionAndItsAndTheWinWindowsSharesPostToTheWall()
    {
        using (GameRun game = OnMap())
        {
            List<string> posts = new List<string>();
            // Records each post's success flag with its message text for the network used in these
            // tests.
            Social.OnPostFinished += (ok, data) =>
            {
                data.GetData(SocialNetworkType.Facebook, out string message, out string link, out string picture);
                posts.Add(ok + " " + message);
            };
            // Plays level 1 and wins it; the long wait lets the champion screen appear.
            string screen = game.Do("click Level1", "wait 1", "click playButton", "wait 3", "click WinButton", "wait 10", "screen");
            // The player's name in the top column means every friend's score was beaten.
            Assert.Contains("TopController/Column2/_nameTextMesh (0, 0) Test User", screen);
            // Sharing the champion post leads on to the win window, which has its own share
            // button.
            Assert.Contains("WinLevelWindow(Clone)/_shareButton", game.Do("click ShareButton", "wait 3", "screen"));
            game.Do("click _shareButton", "wait 3");
            // Both posts succeeded, the champion post first and the win post second.
            Assert.Equal(new[] { "True I am the champion of level 1 on Funny Farm!", "True I completed level 1 on Funny Farm!" }, posts);
            // After sharing, the game is back on the map scene.
            Assert.Equal("map", Application.loadedLevelName);
        }
    }

    [Fact]
    public void AskingVkFriendsForALifeComesAfterTheDaysVideoAndGivesOneLife()
    {
        using (GameRun game = OnMap("VKButton"))
        {
            // Three battles spend three lives so the free life offers can be used.
            for (int i = 0; i < 3; i++)
                UserDataHolder.StartBattle();
            // The first free life offer of the day shows the video window.
            Assert.Contains("AdWindow(Clone)/AdButton", game.Do("click BuyLivesButton", "wait 1", "click FreeButton/_button", "wait 1", "screen"));
            game.Do("click AdButton", "wait 2");
            // Watching the video gives one life, leaving three.
            Assert.Equal(3, UserDataHolder.GetLives());
            // The same offer now asks friends instead, and one invite gives one more life.
            game.Do("click BuyLivesButton", "wait 1", "click FreeButton/_button", "wait 1", "click _inviteButton", "wait 2");
            Assert.Equal(4, UserDataHolder.GetLives());
        }
    }

    [Fact]
    public void ALogInFromTheMapLogsNobodyInWhenTheChoiceIsClosedOrThereIsNoInternet()
    {
        // This run is on the map without having logged in.
        using (GameRun game = new GameRun().OnMap())
        {
            List<bool> results = new List<bool>();
            // Every login result is recorded, successful or not.
            Social.OnLoginFinished += results.Add;
            LangManager.ChangeLanguage(LangType.RU);
            // Without a login the invite button opens the Auth window; closing it ends the attempt
            // with false.
            game.Do("click InviteButton", "wait 1", "click AuthWindow(Clone)/CloseButton", "wait 1");
            // The no-connection state is static, so the finally block puts it back for the tests
            // that follow.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                Assert.Contains("InfoWindow(Clone)/Header (0, 0) Нет соединения", game.Do("click InviteButton", "wait 1", "screen"));
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            // Both attempts, the closed choice and the missing connection, reported a failed
            // login.
            Assert.Equal(new[] { false, false }, results);
            Assert.False(Social.IsLogined());
        }
    }
}
