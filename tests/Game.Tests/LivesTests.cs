/*
 * Tests lives, the life store, videos, the daily gift and the friends quest. PlayAndLeave spends
 * one life by opening level 1 and quitting it with confirmation. Save edits the stored UserData
 * while a run is open, and the next GameRun(data) reads that data at start. This lets a test move
 * saved times into the past without waiting. OpenIAB.TestSetNextPurchasePaid makes the next bank
 * or store purchase succeed.
 */
using System;
using OnePF;

public class LivesTests
{
    /// <summary>
    /// Several commands joined by newlines in one string, passed to Do as one argument, as at the
    /// call that also clicks BuyLivesButton.
    /// </summary>
    const string PlayAndLeave = "click Level1\nwait 1\nclick playButton\nwait 3\nclick ExitButton\nwait 1\nclick ConfirmButton\nwait 1\nclick BackButton\nwait 3";

    // Rewrites the saved progress, as a clock that moved on would find it at the next start.
    static void Save(Action<UserData> change)
    {
        UserData data = PlayerPrefsSaver.ReadUserData();
        change(data);
        PlayerPrefsSaver.WriteUserData(data);
    }

    static string Ago(double minutes)
    {
        // Formats now minus the given minutes with the pattern UserData keeps its times in. For
        // example, Ago(31) is a time 31 minutes ago.
        return DateTime.Now.AddMinutes(-minutes).ToString(UserData.TIME_PATTERN);
    }

    [Fact]
    public void WithNoLivesLeftTheStoreRestoresFiveForThreeHundredCoinsElseOpensTheBank()
    {
        using (GameRun game = new GameRun().OnMap())
        {
            for (int i = 0; i < 5; i++)
                game.Do(PlayAndLeave);
            // Five plays and quits use up all five lives.
            Assert.Contains("LivesCommonGroup/numberSprite (0, 0) 0_life", game.Do("screen"));

            // The restore needs 300 coins, which the player lacks here, so the bank opens. The
            // paid 700-coin package bought next covers the restore.
            Assert.Contains("BankWindow(Clone)", game.Do("click Level1", "wait 1", "click RestoreButton/_button", "wait 1", "screen"));
            OpenIAB.TestSetNextPurchasePaid();
            game.Do("click Package1/_button", "wait 1");
            game.CloseWindows();
            int coins = UserDataHolder.GetCoins();
            Assert.Contains("numberSprite (0, 0) 5_life", game.Do("click Level1", "wait 1", "click RestoreButton/_button", "wait 2", "screen"));
            Assert.Equal(coins - 300, UserDataHolder.GetCoins());
        }
    }

    [Fact]
    public void ALifeComesBackEveryThirtyMinutesUpToFive()
    {
        string data;
        using (GameRun game = new GameRun())
        {
            data = game.Data;
            // Two started battles leave 3 of 5 lives.
            UserDataHolder.StartBattle();
            UserDataHolder.StartBattle();
            Save(d => d.LiveTime = Ago(29));
        }
        using (new GameRun(data))
        {
            // 29 minutes after the saved life time, no life has come back yet.
            Assert.Equal(3, UserDataHolder.GetLives());
            Save(d => d.LiveTime = Ago(31));
        }
        using (new GameRun(data))
        {
            // 31 minutes after, one life is back, and the timer must read between 60 and 70.
            Assert.Equal(4, UserDataHolder.GetLives());
            Assert.InRange(UserDataHolder.GetTimer(), 60, 70);
            Save(d => d.LiveTime = Ago(600));
        }
        using (new GameRun(data))
            Assert.Equal(5, UserDataHolder.GetLives());
    }

    [Fact]
    public void InALevelThePanelShowsTheLivesHeldAtItsStartUntilTheLevelIsLost()
    {
        using (GameRun game = new GameRun())
        {
            // The panel shows 5 when the level starts. It drops to 4 only after moves run out and
            // the offer of more moves is declined.
            Assert.Contains("GUI/LivesPanel/numberSprite (0, 0) 5_life", game.Do("click PlayButton", "wait 2", "screen"));
            string screen = game.Do("click LooseButton", "wait 1", "screen");
            game.Do(new Board(screen).ScoringSwap("green"), "wait 5", "click BackButton", "wait 1");
            Assert.Contains("GUI/LivesPanel/numberSprite (0, 0) 4_life", game.Do("screen"));
        }
    }

    [Fact]
    public void UnlimitedLivesKeepFiveLivesAndTheStoreShut()
    {
        using (GameRun game = new GameRun().OnMap())
        {
            game.Do(PlayAndLeave);
            OpenIAB.TestSetNextPurchasePaid();
            AppController.GetInstance().PaymentController.PurchaseItem(PurchaseType.Unlimited);
            Assert.Contains("RewardWindow(Clone)/Background/Light (0, 0) Unlim_big", game.Do("wait 1", "screen"));
            Assert.Equal(5, UserDataHolder.GetLives());
            game.CloseWindows();

            // After Unlimited is bought, another play and quit keeps five lives, and
            // BuyLivesButton opens no store.
            Assert.DoesNotContain("BuyLivesWindow", game.Do(PlayAndLeave, "click BuyLivesButton", "wait 1", "screen"));
            Assert.Equal(5, UserDataHolder.GetLives());
        }
    }

    [Fact]
    public void AFreeLifeComesFromAVideoOnceADay()
    {
        using (GameRun game = new GameRun().OnMap())
        {
            game.Do(PlayAndLeave);
            Assert.Contains("AdWindow(Clone)/headerText (0, 0) Free life", game.Do("click BuyLivesButton", "wait 1", "click FreeButton/_button", "wait 1", "screen"));
            Assert.Contains("RewardWindow(Clone)/liveReward/Label", game.Do("click AdButton", "wait 1", "screen"));
            // The video gives back the life PlayAndLeave spent.
            Assert.Equal(5, UserDataHolder.GetLives());
            game.CloseWindows();

            // The next free life of the day is asked of friends (SocialJobsTests), not paid by a video.
            Assert.DoesNotContain("AdWindow", game.Do(PlayAndLeave, "click BuyLivesButton", "wait 1", "click FreeButton/_button", "wait 1", "screen"));
            // One more play and quit, with no video this time, leaves 4 lives.
            Assert.Equal(4, UserDataHolder.GetLives());
        }
    }

    [Fact]
    public void TheEverydayGiftIsTakenOnceADayAndTheNextDayGivesTheNext()
    {
        string data;
        using (GameRun game = new GameRun())
        {
            data = game.Data;
            GameRun.Win(0, 0, 3);
            int coins = UserDataHolder.GetCoins();
            Assert.Contains("EverydayGiftWindow(Clone)/Day1/_dayTextMesh (0, 0) Today", game.Do("click PlayButton", "wait 3", "screen"));
            game.Do("click _takeButton", "wait 1");
            // The first day's gift pays 10 coins.
            Assert.Equal(coins + 10, UserDataHolder.GetCoins());
        }
        using (GameRun game = new GameRun(data))
        {
            // Same day, a new start shows no gift window.
            Assert.DoesNotContain("EverydayGiftWindow", game.Do("click PlayButton", "wait 3", "screen"));
            // Moving the last visit back one day makes the next start offer the second day's gift,
            // worth 20 coins.
            Save(d => d.VisitTime = Ago(24 * 60));
        }
        using (GameRun game = new GameRun(data))
        {
            int coins = UserDataHolder.GetCoins();
            Assert.Contains("Day2/_dayTextMesh (0, 0) Today", game.Do("click PlayButton", "wait 3", "screen"));
            game.Do("click _takeButton", "wait 1");
            Assert.Equal(coins + 20, UserDataHolder.GetCoins());
        }
    }

    [Fact]
    public void TheQuestPaysSevenHundredOnceLevelTenIsPassedAndThreeFriendsPlay()
    {
        using (GameRun game = new GameRun().OnMap())
        {
            int coins = UserDataHolder.GetCoins();
            // Before level 10 is passed, the quest's button is grey and pays nothing.
            Assert.Contains("GetButtonGraphics (0, 0) btnGrey", game.Do("click CrabButton", "wait 1", "click GetButton", "wait 1", "screen"));
            Assert.Equal(coins, UserDataHolder.GetCoins());
            game.CloseWindows();
            for (int level = 1; level < 10; level++)
                GameRun.Win(0, level, 1, 1000);
            game.Do("click InviteButton", "wait 1");
            game.CloseWindows();
            coins = UserDataHolder.GetCoins();
            Assert.Contains("GetButtonGraphics (0, 0) btnBlue", game.Do("click CrabButton", "wait 1", "screen"));
            Assert.Contains("_coinsCount (0, 0) +700", game.Do("click GetButton", "wait 1", "screen"));
            Assert.Equal(coins + 700, UserDataHolder.GetCoins());
            game.CloseWindows();
            // Once paid, the quest's button leaves the map.
            Assert.DoesNotContain("CrabButton", game.Do("screen"));
        }
    }

    [Fact]
    public void AVideoFromTheMapPaysFiftyCoins()
    {
        using (GameRun game = new GameRun().OnMap())
        {
            game.Do(PlayAndLeave);
            int coins = UserDataHolder.GetCoins();
            Assert.Contains("AdWindow(Clone)/headerText (0, 0) Free coins", game.Do("click FreeCoinsButton", "wait 1", "screen"));
            // One video from the map pays 50 coins.
            Assert.Contains("_coinsCount (0, 0) +50", game.Do("click AdButton", "wait 1", "screen"));
            Assert.Equal(coins + 50, UserDataHolder.GetCoins());
        }
    }

    [Fact]
    public void TheFifthPlayOfALevelOffersThreeMovesForAVideoAndThePlayGoesOn()
    {
        using (GameRun game = new GameRun().OnMap())
        {
            string screen = game.Do("click Level1", "wait 1", "click playButton", "wait 3");
            // Loses level 1 five times: LooseButton leaves one move, and a green swap spends it.
            // The first four losses are replayed.
            for (int play = 1; play <= 5; play++)
            {
                screen = game.Do("click LooseButton", "wait 1", "screen");
                screen = game.Do(new Board(screen).ScoringSwap("green"), "wait 5", "screen");
                if (play < 5)
                    game.Do("click BackButton", "wait 1", "click ReplayButton", "wait 3");
            }
            // Only the fifth loss offers three free moves for a video.
            Assert.Contains("askButtonText (0, 0) +3 moves free", screen);
            Assert.Contains("threeMovesText (0, 0) +3 moves", game.Do("click askButton", "wait 1", "screen"));
            Assert.Contains("movesReward/Label", game.Do("click AdButton", "wait 1", "screen"));
            screen = game.Do("click GetButton", "wait 2", "screen");
            // After the reward the same play goes on with 3 moves and no window left open.
            Assert.Contains("GUI/StepsText (0, 0) 3", screen);
            Assert.DoesNotContain("Window(Clone)", screen);
        }
    }
}
