/*
 * Plays level 1 as a new player through the menu's PlayButton and checks the screen dumps. It
 * covers a scoring swap, winning by collecting the goal, running out of moves, a swap that makes
 * no line, and goal counters on level 2. Board reads the tiles from a dump and picks the swap
 * commands.
 */
using UnityEngine;

public class FieldTests
{
    [Fact]
    public void PlayAsANewPlayerOpensLevelOneAndASwapThatMatchesScoresAndCostsAMove()
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.Do("click PlayButton", "wait 2", "screen");
            Assert.Equal("game", Application.loadedLevelName);
            Board board = new Board(screen);
            // 49 tiles fill the 7-by-7 first board.
            Assert.Equal(49, board.Tiles.Count);
            Assert.Contains("GUI/StepsText (0, 0) 20", screen);
            Assert.Contains("GUI/Task1/taskText (0, 0) 12", screen);

            // One scoring swap takes the move counter from 20 to 19 and gives a nonzero score.
            screen = game.Do(board.ScoringSwap(), "wait 3", "screen");
            Assert.Contains("GUI/StepsText (0, 0) 19", screen);
            Assert.DoesNotContain("pointsText (0, 0) 0\n", screen);
            // Cleared cells are refilled, so the tile count is back to 49.
            Assert.Equal(49, new Board(screen).Tiles.Count);
        }
    }

    [Fact]
    public void CollectingTheGoalWinsTheLevelWithItsFinaleAndTheWinIsSaved()
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.Do("click PlayButton", "wait 2", "screen");
            // At most twenty red-matching moves, the level's move count, or until the red goal
            // reads 0.
            for (int move = 0; move < 20 && !screen.Contains("Task1/taskText (0, 0) 0\n"); move++)
                screen = game.Do(new Board(screen).ScoringSwap("red"), "wait 3", "screen");

            // After the goal is met, the remaining moves are spent in the finale, so the counter
            // ends at 0.
            screen = game.Do("wait 10", "screen");
            Assert.Contains("GUI/StepsText (0, 0) 0", screen);
            Assert.Contains("WinLevelWindow(Clone)/_headerTextMesh (0, 0) Level 1 complete!", screen);
            game.Do("click closeButton", "wait 2");
            Assert.Equal("map", Application.loadedLevelName);
            Assert.Equal(3, UserDataHolder.GetStarsForLevel(0, 0));
        }
    }

    [Fact]
    public void OutOfMovesOffersMoreMovesAndDecliningLosesTheLevel()
    {
        using (GameRun game = new GameRun())
        {
            // The LooseButton leaves a single move, so the next scoring swap runs the moves out.
            string screen = game.Do("click PlayButton", "wait 2", "click LooseButton", "wait 1", "screen");
            Assert.Contains("GUI/StepsText (0, 0) 1", screen);
            screen = game.Do(new Board(screen).ScoringSwap("green"), "wait 5", "screen");
            Assert.Contains("EndMovesWindow(Clone)/ControlGroup/BuyButton", screen);
            // Declining the offer of more moves with BackButton opens the lose window. A second
            // BackButton returns to the map with the level still not passed.
            Assert.Contains("LooseLevelWindow(Clone)/ReplayButton", game.Do("click BackButton", "wait 1", "screen"));
            game.Do("click BackButton", "wait 2");
            Assert.Equal("map", Application.loadedLevelName);
            Assert.False(UserDataHolder.IsLevelPassed(0, 0));
        }
    }

    [Fact]
    public void ASwapThatMakesNoLineSwapsBackAndCostsNoMove()
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.Do("click PlayButton", "wait 2", "screen");
            string first = new Board(screen).NonScoringSwap();
            string after = game.Do(first, "wait 3", "screen");
            Assert.Contains("GUI/StepsText (0, 0) 20", after);
            // The whole screen dump must match the one before the swap, so the tiles went back and
            // nothing else changed.
            Assert.Equal(screen, after);
        }
    }

    [Fact]
    public void GoalsShowInTheLevelsOrderAndEachCountsDownItsOwnColour()
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.StartLevel(0, 1);
            Assert.Contains("GUI/Task1/taskIcon (0, 0) task_tile_green", screen);
            Assert.Contains("GUI/Task2/taskIcon (0, 0) task_tile_blue", screen);

            screen = game.Do(new Board(screen).ScoringSwap("green"), "wait 3", "screen");
            // A green swap changes the first goal's count while the blue goal still reads 15.
            Assert.DoesNotContain("GUI/Task1/taskText (0, 0) 15\n", screen);
            Assert.Contains("GUI/Task2/taskText (0, 0) 15\n", screen);
        }
    }
}
