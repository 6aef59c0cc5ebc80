/*
 * Loads shipped levels through AppController. Setting currentSeason and currentLevel chooses the
 * level, and LoadCurrentLevel returns its LevelFieldData with field size, special tiles, colour
 * chances, goals and move terms. A GameRun is opened only to have the game running and is disposed
 * at the end.
 */
using UnityEngine;

public class LevelDataTests
{
    [Fact]
    public void AShippedLevelBecomesTheFieldDataWithItsGoalsAndTerms()
    {
        using (new GameRun())
        {
            AppController app = AppController.GetInstance();
            app.currentSeason = 0;
            app.currentLevel = 3;
            LevelFieldData level = app.LoadCurrentLevel();

            Assert.Equal(8, level.Columns);
            Assert.Equal(1, level.Supertiles[2, 1]);
            Assert.Equal(2, level.Supertiles[5, 3]);
            Assert.Equal(0, level.Chances[5]);
            Assert.Equal(25, level.Task.Tasks[TaskType.TileYellow]);
            Assert.Equal(25, level.Task.Terms.Moves);
            // The readable number is the zero-based level index plus one: 3 gives 4.
            Assert.Equal(4, app.GetCurrentReadableLevelNumber());
        }
    }

    [Fact]
    public void CellsOutsideASmallBoardAreHoles()
    {
        using (new GameRun())
        {
            AppController app = AppController.GetInstance();
            app.currentSeason = 0;
            app.currentLevel = 0;
            LevelFieldData level = app.LoadCurrentLevel();

            Assert.Equal(7, level.Rows);
            // The first level is 7 by 7, so indices 0 to 6 hold tiles in both directions and index
            // 7 is a hole.
            Assert.Equal(ItemType.Hole, level.MainField[7, 0]);
            Assert.Equal(ItemType.Hole, level.MainField[0, 7]);
            Assert.Equal(ItemType.RandomTile, level.MainField[6, 6]);
        }
    }

    [Fact]
    public void EverySeasonTheMapOffersLoadsEachOfItsLevels()
    {
        using (new GameRun())
        {
            AppController app = AppController.GetInstance();
            // The loops use the controller's own fields as counters, so each LoadCurrentLevel
            // reads the season and level just set. Every level of every season must allow at least
            // one move.
            for (app.currentSeason = 0; app.currentSeason < Constants.MAX_SEASON_COUNT; app.currentSeason++)
            {
                for (app.currentLevel = 0; app.currentLevel < Constants.MAX_LEVEL_IN_SEASON; app.currentLevel++)
                {
                    Assert.True(app.LoadCurrentLevel().Task.Terms.Moves > 0);
                }
            }
        }
    }
}
