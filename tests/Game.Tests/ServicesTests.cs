/*
 * Checks the game's network-facing parts against servers the tests run themselves: progress sync
 * with the game server, the offer wall's banners, cache and cross promo, analytics events, and
 * local reminders. The game server speaks frames made of a 4-byte big-endian length followed by a
 * JSON body. Server, ReadRequest and Reply let a test control that framing byte by byte. The
 * GAME_SERVER_PORT, OFFERWALL_URL and TZ environment variables point the game at these servers and
 * set its clock zone. Each test puts them back so later runs do not inherit them.
 */
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using static GameRun;

public class ServicesTests
{
    /// <summary>
    /// The play button of the cross-promo window, whose presence shows that the promo opened.
    /// </summary>
    const string PROMO = "CrossPromoWindow(Clone)/PlayButton";

    // The game server answers on another thread: frames run, with real time between them, till the sync ends.
    static bool? Sync(GameRun game, params string[] commands)
    {
        // This stays null if OnSyncFinished never fires, so a sync that never ends shows up as
        // null rather than false.
        bool? synced = null;
        AppController.GetInstance().SocialWorker.OnSyncFinished += ok => synced = ok;
        game.Do(commands);
        // Up to 100 rounds of 20 ms real sleep and 0.1 game seconds, about 2 real seconds and 10
        // game seconds, give the server thread time to answer.
        for (int i = 0; i < 100 && synced == null; i++)
        {
            Thread.Sleep(20);
            game.Do("wait 0.1");
        }
        return synced;
    }

    // A game server of the test's own, set as the game's: serve gets each connection's number and stream, on its own thread.
    static TcpListener Server(Action<int, NetworkStream> serve)
    {
        // Port 0 lets the system choose a free port, which is then handed to the game through
        // GAME_SERVER_PORT.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        new Thread(() =>
        {
            try
            {
                for (int n = 0; ; n++)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    // The loop variable is copied so each connection's thread keeps its own
                    // number, 0 for the first.
                    int connection = n;
                    // An IOException from a client that hung up ends only that connection's
                    // thread.
                    new Thread(() => { using (client) try { serve(connection, client.GetStream()); } catch (IOException) { } }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (InvalidOperationException) { }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void ReadRequest(NetworkStream stream)
    {
        byte[] header = new byte[4];
        stream.ReadExactly(header);
        // The length in the header says how many body bytes to read, and those bytes are then
        // discarded.
        stream.ReadExactly(new byte[BinaryPrimitives.ReadInt32BigEndian(header)]);
    }

    // A player with no progress, framed as the server frames it: the first `split` bytes, a pause, then the rest up to `end`.
    static void Reply(NetworkStream stream, int split, int end = int.MaxValue)
    {
        byte[] body = Encoding.UTF8.GetBytes("{\"data\":{\"player\":{\"levels_complete\":{},\"opened_bags\":{},\"unlocked_levels\":{}}}}");
        byte[] packet = new byte[body.Length + 4];
        BinaryPrimitives.WriteInt32BigEndian(packet, body.Length);
        body.CopyTo(packet, 4);
        // With split 2, half of the header arrives first. With end 20, the packet stops short of
        // the length its header promises, and the connection then closes.
        stream.Write(packet, 0, split);
        Thread.Sleep(100);
        stream.Write(packet, split, Math.Min(end, packet.Length) - split);
    }

    // The menu loads the offer wall on a process's first start only, so it is started here as the menu does.
    static GameRun StartWithOfferWall(string url, string data = null)
    {
        // The URL is read while the offer wall loads and is cleared afterwards, so runs made later
        // do not pick it up.
        Environment.SetEnvironmentVariable("OFFERWALL_URL", url);
        GameRun game = new GameRun(data);
        AppController app = AppController.GetInstance();
        app.StartCoroutine(app.OfferWallLoader.LoadOfferWall());
        game.Do("wait 1");
        Environment.SetEnvironmentVariable("OFFERWALL_URL", null);
        return game;
    }

    static string LastEvent()
    {
        return EventTracker.Instance.SentEvents.Last();
    }

    // Reminders fall only in 9:00-21:00 local time: the time zone is set so that it is now that hour.
    static void AtLocalHour(int hour, Action test)
    {
        string tz = Environment.GetEnvironmentVariable("TZ");
        // The result lies between -12 and 11. For example, at 20:00 UTC and hour 12: (12 - 20 +
        // 36) % 24 - 12 = -8, and UTC minus 8 hours is noon.
        int offset = (hour - DateTime.UtcNow.Hour + 36) % 24 - 12;
        // Etc/GMT names carry the opposite sign, so an offset of -8 becomes Etc/GMT+8.
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
        // The cached local zone is dropped so that the new TZ takes effect. The finally block does
        // the same after restoring it.
        TimeZoneInfo.ClearCachedData();
        try { test(); }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void ProgressSyncedFromOneSaveArrivesOnAFreshOneAfterLoggingInAsTheSamePlayerAndIsNeverLowered()
    {
        using (GameServer server = new GameServer(0))
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_PORT", server.Port.ToString());
            using (GameRun game = new GameRun())
            {
                // Logging in starts the first sync on the server.
                Assert.True(Sync(game, "click FacebookButton", "wait 1"));
                // Level 0 gets 3 stars and level 1 gets 5000 points. With levels 2 to 5 at 3
                // stars, the total is 17 stars, enough to open bag 0.
                Win(0, 0, 3);
                Win(0, 1, 2, 5000);
                for (int level = 2; level < 6; level++)
                    Win(0, level, 3);
                game.Do("click CloseButton", "click PlayButton", "wait 2");
                // Pausing and resuming starts another sync, which uploads the wins.
                Assert.True(Sync(game, "pause", "resume"));
            }
            using (GameRun game = new GameRun())
            {
                // The fresh save has a weaker star count but a higher score for level 0.
                Win(0, 0, 1, 20000);
                Assert.True(Sync(game, "click FacebookButton"));
                // After logging in as the same player, each value takes the higher of the two:
                // stars 3 from the server, score 20000 from this save, level 1's 5000 from the
                // server, and the opened bag from the server.
                Assert.Equal(3, UserDataHolder.GetStarsForLevel(0, 0));
                Assert.Equal(20000, UserDataHolder.GetScoreForLevel(0, 0));
                Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 1));
                Assert.True(UserDataHolder.GetBagState(0, 0));
            }
            Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
        }
    }

    [Fact]
    public void WithTheServerDownTheSyncEndsFalseKeepsTheProgressAndCanStartAgain()
    {
        // The server is disposed at once, so its port is known but nothing listens on it.
        GameServer server = new GameServer(0);
        server.Dispose();
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", server.Port.ToString());
        using (GameRun game = new GameRun())
        {
            Win(0, 0, 2, 4000);
            Assert.False(Sync(game, "click FacebookButton"));
            Assert.Equal(4000, UserDataHolder.GetScoreForLevel(0, 0));
            // The space key starts another sync, which also ends false without blocking the retry.
            Assert.False(Sync(game, "key Space"));
        }
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
    }

    [Fact]
    public void AReplyWhoseHeaderComesInPiecesIsReadWholeAndOneCutShortEndsTheSyncFalse()
    {
        using (GameRun game = new GameRun())
        {
            TcpListener server = Server((connection, stream) =>
            {
                // Both requests arrive on the same connection. The first reply's header comes in
                // two pieces, and the second reply is cut off after 20 bytes.
                ReadRequest(stream);
                Reply(stream, 2);
                ReadRequest(stream);
                Reply(stream, 4, 20);
            });
            Assert.True(Sync(game, "click FacebookButton"));
            Assert.False(Sync(game, "key Space"));
            server.Stop();
        }
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
    }

    [Fact]
    public void ASyncThatTimesOutLeavesTheNextOneItsOwnReply()
    {
        using (GameRun game = new GameRun())
        {
            TcpListener server = Server((connection, stream) =>
            {
                ReadRequest(stream);
                // On the first connection, the first request gets no answer until the second
                // request arrives; then two replies follow, one owed to each.
                if (connection == 0)
                {
                    ReadRequest(stream);
                    Reply(stream, 0);
                }
                Reply(stream, 0);
            });
            // Sixteen game seconds let the unanswered sync time out false.
            Assert.False(Sync(game, "click FacebookButton", "wait 16"));
            Assert.True(Sync(game, "key Space"));
            server.Stop();
        }
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
    }

    [Fact]
    public void ARequestSentFromTheLastOnesAnswerGetsItsOwnAnswerAndOneMoreMeanwhileIsTurnedAway()
    {
        using (GameServer server = new GameServer(0))
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_PORT", server.Port.ToString());
            using (GameRun game = new GameRun())
            {
                // The SocketWorker is driven directly so one sync can start from inside another's
                // callback.
                SocketWorker worker = new GameObject("Sync").AddComponent<SocketWorker>();
                AuthenticationMessage message = new AuthenticationMessage();
                List<string> answers = new List<string>();
                IEnumerator OneMore()
                {
                    yield return null;
                    // The third sync is started one frame later, while the second is still
                    // waiting.
                    worker.Sync(message, data => answers.Add("third " + (data != null)));
                }
                worker.Sync(message, first =>
                {
                    // This second sync starts from within the first one's answer.
                    worker.Sync(message, data => answers.Add("second " + (data != null)));
                    worker.StartCoroutine(OneMore());
                });
                for (int i = 0; i < 50 && answers.Count < 2; i++)
                {
                    Thread.Sleep(20);
                    game.Do("wait 0.1");
                }
                // The third sync is answered first with no data, while the second one still gets
                // its real answer.
                Assert.Equal(new[] { "third False", "second True" }, answers);
            }
            Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
        }
    }

    [Fact]
    public void TheOfferWallsBannersLoadAndTheMapOpensTheWallWhoseBannerLeadsToTheStore()
    {
        using (OfferWallServer server = new OfferWallServer())
        using (GameRun game = StartWithOfferWall(server.Url))
        {
            Win(0, 0, 3);
            // After a won level, the map shows the offer wall button.
            Assert.Contains("Map/OfferWallButton", game.Do("click PlayButton", "wait 2", "screen"));
            game.CloseWindows();

            string wall = game.Do("click OfferWallButton", "wait 1", "screen");
            // The wall shows five banners.
            Assert.Equal(5, wall.Split('\n').Count(line => line.Contains("OfferWallBanner(Clone)/_button")));
            // A banner's button opens its store page and sends a click event naming its project.
            Assert.Contains("open url: market://details?id=com.example.funnyfarm", game.Do("click OfferWallBanner(Clone)/_button", "wait 1"));
            Assert.Contains("\"event\":\"click\"", LastEvent());
            Assert.Contains("\"ad_project\":\"funny-farm\"", LastEvent());
        }
    }

    [Fact]
    public void TheBannersAreCachedInTheGamesFolderAndLoadAgainOnceTheirCacheHasExpired()
    {
        using (OfferWallServer server = new OfferWallServer())
        {
            string data;
            using (GameRun game = StartWithOfferWall(server.Url))
            {
                data = game.Data;
                OfferWallCacheData cache = PlayerPrefsSaver.ReadOfferWallCacheData();
                Assert.NotEmpty(cache.Items);
                // Each cached banner file sits under the run's data folder and exists on disk.
                Assert.All(cache.Items, item => Assert.True(item.Path.StartsWith(data) && File.Exists(item.Path)));
                // The player comes back after the cache's 30 days.
                cache.Items.ForEach(item => item.ExpirationDate = DateTime.Now.AddDays(-1).ToString("yyyy.MM.dd HH:mm:ss"));
                PlayerPrefsSaver.WriteOfferWallCacheData(cache);
            }
            using (GameRun game = StartWithOfferWall(server.Url, data))
            {
                Win(0, 0, 3);
                Assert.Contains("Map/OfferWallButton", game.Do("click PlayButton", "wait 2", "screen"));
                // Loading again after expiry leaves every cached file present.
                Assert.All(PlayerPrefsSaver.ReadOfferWallCacheData().Items, item => Assert.True(File.Exists(item.Path)));
            }
        }
    }

    [Fact]
    public void PastLevelFiveTheLivesWindowShowsTheCrossPromoTillTheDaysPromosAreUsed()
    {
        using (OfferWallServer server = new OfferWallServer())
        using (GameRun game = StartWithOfferWall(server.Url))
        {
            // Five wins take the player past level five.
            for (int level = 0; level < 5; level++)
                Win(0, level, 3);
            game.Do("click PlayButton", "wait 2");
            game.CloseWindows();
            string[] opened = new string[3];
            // The lives window is opened three times: the first shows the promo, and by the third
            // the day's promos are used.
            for (int i = 0; i < opened.Length; i++)
            {
                opened[i] = game.Do("click BuyLivesButton", "wait 1", "screen");
                game.CloseWindows();
            }
            Assert.Contains(PROMO, opened[0]);
            Assert.DoesNotContain(PROMO, opened[2]);
            // The promo sends an event marked with the end attempts screen.
            Assert.Contains(EventTracker.Instance.SentEvents, e => e.Contains("\"event_label\":\"funny-farm-Android\"") && e.Contains("\"screen\":\"end attempts\""));
        }
    }

    [Fact]
    public void WithoutTheOfferWallServerNoBannerLoadsTheMapHidesTheWallButtonAndNoCrossPromoShows()
    {
        // The server is disposed, so its URL points to nothing listening.
        OfferWallServer server = new OfferWallServer();
        server.Dispose();
        using (GameRun game = StartWithOfferWall(server.Url))
        {
            for (int level = 0; level < 5; level++)
                Win(0, level, 3);
            Assert.DoesNotContain("OfferWallButton", game.Do("click PlayButton", "wait 2", "screen"));
            game.CloseWindows();
            Assert.DoesNotContain(PROMO, game.Do("click BuyLivesButton", "wait 1", "screen"));
        }
    }

    [Fact]
    public void AGameEventReachesTheTrackerFilledWithThePlayersDataAndAnUnlistedOneDoesNot()
    {
        using (GameRun game = new GameRun())
        {
            game.Do("click FacebookButton", "wait 1");
            game.CloseWindows();
            game.Do("click settingsButton", "wait 1");
            string sent = LastEvent();
            // The event carries the logged-in player's data and the current coin balance, each
            // matched as a JSON field.
            foreach (string field in new[] { "\"event\":\"settings\"", "\"event_id\":\"10.17\"", "\"uid\":\"facebook100\"", "\"auth_platform\":\"fb\"",
                "\"user_friends_app\":3", "\"balance_coin\":" + UserDataHolder.GetCoins() + ",", "\"app_locale\":\"en\"" })
                Assert.Contains(field, sent);

            AppController.GetAnalyticsSender().SendEvent(new AnalyticsEvent { event_id = "7.11" });
            // An event id the tracker does not list sends nothing, so the last event is still the
            // same string.
            Assert.Same(sent, LastEvent());
        }
    }

    [Fact]
    public void PausingSchedulesTheRemindersWithTheLivesOneFirstWhenALifeIsSpentAndResumingReschedulesThem()
    {
        AtLocalHour(12, () =>
        {
            using (GameRun game = new GameRun())
            {
                game.Do("pause");
                // At noon with full lives, pausing schedules 7 reminders, the first two days
                // ahead.
                Assert.Equal(7, LocalNotificationManager.Scheduled.Count);
                Assert.Equal(2 * 86400, LocalNotificationManager.Scheduled[0].Seconds);

                UserDataHolder.StartBattle();
                game.Do("resume", "pause");
                var lives = LocalNotificationManager.Scheduled[0];
                Assert.Equal(LangManager.GetText(LangElement.noti_lives_restored), lives.Text);
                Assert.Equal(LangManager.GetText(LangElement.appTitle), lives.Title);
                // After a life is spent, the lives reminder comes first, about 1800 seconds ahead;
                // the time already passed can trim it slightly.
                Assert.InRange(lives.Seconds, 1790, 1800);
                // The next reminder is pushed back by the lives reminder's delay.
                Assert.Equal(2 * 86400 + lives.Seconds, LocalNotificationManager.Scheduled[1].Seconds);
                game.Do("resume");
                // Resuming reschedules them, now 8 in all.
                Assert.Equal(8, LocalNotificationManager.Scheduled.Count);
            }
        });
    }

    [Fact]
    public void NoReminderIsScheduledForTheNight()
    {
        AtLocalHour(22, () =>
        {
            using (GameRun game = new GameRun())
            {
                UserDataHolder.StartBattle();
                game.Do("pause");
                // At 22:00, with a life spent, pausing schedules nothing.
                Assert.Empty(LocalNotificationManager.Scheduled);
            }
        });
    }
}
