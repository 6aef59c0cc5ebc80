/*
 * Checks that level results, star bags and the parents' day offer live in the save data rather
 * than only in memory. Each test drives UserDataHolder and the static Win helper inside a GameRun.
 * Where a restart matters, the first run's Data folder is passed to a new GameRun(data), so the
 * second run reads only what the first one wrote.
 */
using System;
using UnityEngine;
using static GameRun;

public class ProgressTests
{
    [Fact]
    public void AWinIsSavedAndReadBackAfterARestart()
    {
        string data;
        using (GameRun game = new GameRun())
        {
            // Data is taken while the first run is open, so the second run reopens the same save.
            data = game.Data;
            Assert.False(UserDataHolder.IsLevelPassed(0, 0));
            // Season 0, level 0, won with 2 stars and 4500 points.
            Win(0, 0, 2, 4500);
        }
        using (new GameRun(data))
        {
            Assert.True(UserDataHolder.IsLevelPassed(0, 0));
            Assert.Equal(2, UserDataHolder.GetStarsForLevel(0, 0));
            Assert.Equal(4500, UserDataHolder.GetScoreForLevel(0, 0));
        }
    }

    [Fact]
    public void AWorseReplayKeepsTheBestResult()
    {
        using (new GameRun())
        {
            Win(0, 0, 3, 9000);
            // A weaker replay of a won level is not a first win, and the stored stars and score
            // stay at the 3 and 9000 of the earlier win.
            EndBattleResult replay = Win(0, 0, 1, 1200);
            Assert.False(replay.IsFirstWin);
            Assert.Equal(3, UserDataHolder.GetStarsForLevel(0, 0));
            Assert.Equal(9000, UserDataHolder.GetScoreForLevel(0, 0));
        }
    }

    [Fact]
    public void FifteenStarsInASeasonOpenTheFirstBagOnceAndPayItsReward()
    {
        using (new GameRun())
        {
            // Four wins at 3 stars give 12 stars, short of 15, so no bag opens yet.
            for (int level = 0; level < 4; level++)
                Assert.False(Win(0, level, 3, 9000).IsAnyBagOpened());
            int coins = UserDataHolder.GetCoins();
            // The fifth 3-star win brings the total to 15 and opens bag 0, whose reward is paid
            // into the coins.
            EndBattleResult fifth = Win(0, 4, 3, 9000);
            Assert.True(fifth.IsAnyBagOpened());
            Assert.Equal(0, fifth.GetOpenedBagIndex());
            Assert.Equal(coins + UserDataHolder.GetBagReward(0), UserDataHolder.GetCoins());
            // The sixth win gives 18 stars, but bag 0 is already open, so the index is -1 and
            // nothing opens or pays a second time.
            Assert.Equal(-1, Win(0, 5, 3, 9000).GetOpenedBagIndex());
        }
    }

    [Fact]
    public void TheOneSecondTimersTurnTheParentsDayOfferOverAfterFourDaysInTheSaveData()
    {
        string data;
        using (GameRun game = new GameRun())
            data = game.Data;
        // The save is edited between runs so the second run starts with an offer that began four
        // days ago and is still showable.
        UserData saved = PlayerPrefsSaver.ReadUserData();
        (saved.ParentsDayTimeStart, saved.CanShowParentsDay) = (DateTime.Now.AddDays(-4), true);
        PlayerPrefsSaver.WriteUserData(saved);
        using (GameRun game = new GameRun(data))
        {
            // Loading the save does not turn the offer over on its own; only a second of running
            // timers does.
            Assert.True(PlayerPrefsSaver.ReadUserData().CanShowParentsDay);
            game.Do("wait 1");
            saved = PlayerPrefsSaver.ReadUserData();
            Assert.False(saved.CanShowParentsDay);
            // Turning the offer over also restarts its start time at about now.
            Assert.InRange((DateTime.Now - saved.ParentsDayTimeStart).TotalSeconds, 0, 5);
        }
    }
}
