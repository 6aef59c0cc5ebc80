/*
 * Tests the map: level caps and stars, the level start window, the collection's path back to a
 * season, season swipes and season unlocking. xUnit makes a new instance per test and calls
 * Dispose after it, so the constructor and Dispose reset static UserDataHolder state around each
 * test. OnMap reaches the map with level 1 won, optionally after the cheat. Seasons hold twenty
 * levels, so season s starts at level (s-1)*20+1: season 89 at 1761, season 13 at 241.
 */
using System;
using System.Linq;
using OnePF;
using UnityEngine;
using static GameRun;

public class MapTests : IDisposable
{
    // Each test starts as a fresh launch would: no remembered map season, the paywall probe not yet run.
    public MapTests()
    {
        // Also resets the remembered season before the test, not only after it.
        Dispose();
        UserDataHolder.gameLaunchForPayWall = false;
    }

    public void Dispose()
    {
        UserDataHolder.PreviousSeason = -1;
    }

    // On the map, start-up windows closed: level 1 won with 2 stars, or (the map's cheat) seasons 1-88 passed with 2 stars a level.
    static GameRun OnMap(bool cheat = false)
    {
        GameRun game = new GameRun();
        // Level 1 won with 2 stars and 4500 points, the values the start window and top list check
        // below.
        Win(0, 0, 2, 4500);
        if (cheat)
            UserDataHolder.Cheat();
        game.Do("click PlayButton", "wait 2");
        game.CloseWindows();
        // Gives the map two more seconds to settle after the windows close.
        game.Do("wait 2");
        return game;
    }

    [Fact]
    public void TheMapShowsPassedLevelsWithTheirStarsOpensTheNextAndKeepsTheRestClosed()
    {
        using (GameRun game = OnMap())
        {
            string screen = game.Do("click Level3", "wait 1", "screen");
            Assert.Contains("Map/Level1/Cap (-285, 0) cap_passed", screen);
            Assert.Contains("Map/Level1/Star2 (-285, 0) star", screen);
            Assert.DoesNotContain("Map/Level1/Star3", screen);
            Assert.Contains("Map/Level2/Cap/MermaidIndicator (-255, 120) mermaid", screen);
            Assert.Contains("Map/Level3/Cap (-225, 0) cap_closed", screen);
            // Two stars of the season's fifteen have been won.
            Assert.Contains("Map/Bag1/Stars (0, 0) 2/15", screen);
            Assert.DoesNotContain("Window(Clone)", screen);
            // The first season has no previous-season button.
            Assert.DoesNotContain("SeasonDecreaseButton", screen);

            // The next season stays blocked until this season's levels are passed.
            Assert.Contains("BlockSeasonWindow(Clone)/Label (0, 0) Pass the levels", game.Do("click SeasonIncreaseButton", "wait 1", "screen"));
            game.CloseWindows();
            game.Do("click ExitButton", "wait 2");
            Assert.Equal("menu", Application.loadedLevelName);
        }
    }

    [Fact]
    public void ALevelOpensItsStartWindowWithTheBestScoreAndStarsAndPlayLoadsThatLevel()
    {
        using (GameRun game = OnMap())
        {
            string screen = game.Do("click Level1", "wait 1", "screen");
            Assert.Contains("LevelStartWindow(Clone)/_headerTextMesh (0, 0) Level 1", screen);
            Assert.Contains("LevelStartWindow(Clone)/scoreText (0, 0) 4500", screen);
            Assert.Contains("_miniTop/Item2/_scoreParent/_scoreTextMesh (0, 0) 4500", screen);
            Assert.Contains("LevelStartWindow(Clone)/Star2", screen);
            Assert.DoesNotContain("LevelStartWindow(Clone)/Star3", screen);

            game.Do("click closeButton", "wait 1");
            Assert.Equal(0, AppController.GetInstance().WindowsController.WindowsCount());
            screen = game.Do("click Level2", "wait 1", "click playButton", "wait 3", "screen");
            Assert.Equal("game", Application.loadedLevelName);
            Assert.Contains("GUI/LevelNumber (0, 0) 2", screen);
            // Level 2 starts with 22 moves.
            Assert.Contains("GUI/StepsText (0, 0) 22", screen);
        }
    }

    [Fact]
    public void ACollectionItemLeadsBackToItsSeasonAndTheCollectionOpensOnTheViewedSeasonsPage()
    {
        using (GameRun game = OnMap(true))
        {
            string screen = game.Do("click SeafriendsButton", "wait 2", "screen");
            Assert.Contains("Collection/Shelf1/Item1/Counter/Season (-300, 150) Season 85", screen);
            Assert.Contains("Collection/Shelf1/Item1/Counter/Score (-300, 150) 40/60", screen);
            Assert.Contains("Collection/Shelf2/Item1/Empty (-300, 0) storage_empty", screen);

            // Six LeftButton clicks page the collection back before its first shelf item is
            // clicked.
            game.Do(Enumerable.Repeat("click LeftButton", 6).ToArray());
            screen = game.Do("click Shelf1/Item1", "wait 2", "screen");
            Assert.Equal("map", Application.loadedLevelName);
            // Season 13's first level is (13-1)*20+1 = 241.
            Assert.Contains("Map/Level1/LevelNumberTextMesh (-285, 0) 241", screen);
            Assert.Contains("LevelStartWindow(Clone)/_headerTextMesh (0, 0) Level 241", game.Do("click Level1", "wait 1", "screen"));
            game.Do("click closeButton", "wait 1");
            // The collection reopens on the viewed season's page, season 13.
            Assert.Contains("Collection/Shelf1/Item1/Counter/Season (-300, 150) Season 13", game.Do("click SeafriendsButton", "wait 2", "screen"));
        }
    }

    [Fact]
    public void ASwipeChangesTheSeasonLikeTheArrows()
    {
        using (GameRun game = OnMap(true))
        {
            // After the cheat the map opens on season 89, whose first level is 1761.
            Assert.Contains("Map/Level1/LevelNumberTextMesh (-285, 0) 1761", game.Do("screen"));
            // Dragging from Level1 to Level20 goes back one season to 1741, and the reverse drag
            // comes back.
            Assert.Contains("Map/Level1/LevelNumberTextMesh (-285, 0) 1741", game.Do("drag Level1 Level20", "wait 2", "screen"));
            Assert.Contains("Map/Level1/LevelNumberTextMesh (-285, 0) 1761", game.Do("drag Level20 Level1", "wait 2", "screen"));
            // With moving buttons the season changes mid-drag, and the finger held there and lifted changes it no more.
            Find<SwipeController>().moveButons = true;
            Assert.Contains("Map/Level1/LevelNumberTextMesh (-285, 0) 1741", game.Do("drag Level20 Level1 0.4", "wait 2", "screen"));
        }
    }

    [Fact]
    public void TheSecondSeasonOpensFreeAndALaterOneForAThousandCoinsElseTheBankOpens()
    {
        using (GameRun game = new GameRun())
        {
            // Passes all twenty levels of season 1, so season 2 can be asked for.
            for (int level = 0; level < 20; level++)
                Win(0, level, 1);
            game.Do("click PlayButton", "wait 2");
            game.CloseWindows();
            int coins = UserDataHolder.GetCoins();
            Assert.Contains("OpenSeasonWindow(Clone)/MessageText (0, 0) Feed the horse to open", game.Do("click Level1", "wait 1", "screen"));
            Assert.Contains("SeasonDescriptionWindow(Clone)", game.Do("click ActionButton", "wait 1", "screen"));
            Assert.True(UserDataHolder.IsSeasonOpened(1));
            // Season 2 opens through the horse without costing coins.
            Assert.Equal(coins, UserDataHolder.GetCoins());

            for (int level = 0; level < 20; level++)
                Win(1, level, 1);
            game.Do("click _actionButton", "wait 1", "click ExitButton", "wait 2", "click PlayButton", "wait 2");
            game.CloseWindows();
            game.Do("click SeasonIncreaseButton", "wait 2", "click Level1", "wait 1");
            // Too few coins for the thousand-coin season, so ActionButton opens the bank.
            Assert.True(UserDataHolder.GetCoins() < 1000);
            Assert.Contains("BankWindow(Clone)", game.Do("click ActionButton", "wait 1", "screen"));
            Assert.False(UserDataHolder.IsSeasonOpened(2));

            OpenIAB.TestSetNextPurchasePaid();
            // Expected balance: current coins plus the 700 package, then minus 1000 for the
            // season.
            coins = UserDataHolder.GetCoins() + 700;
            game.Do("click Package1/_button", "wait 1", "click CloseButton", "wait 1", "click ActionButton", "wait 1");
            Assert.True(UserDataHolder.IsSeasonOpened(2));
            Assert.Equal(coins - 1000, UserDataHolder.GetCoins());
        }
    }
}
