/*
 * Tests match rules, specials, hints, covers and creatures on real levels. Board reads the tiles
 * from a screen dump and picks swaps: Swap takes a test over the horizontal and vertical runs a
 * swap would make and returns a drag command, or null if none passes. Settled plays commands and
 * waits until the screen stops changing. Fired catches the frame in which a match removes tiles.
 * Hitting looks for a swap whose match reaches a given cover, making filler moves while none
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Run = System.Collections.Generic.List<(int c, int r)>;

public class FieldRulesTests
{
    /// <summary>Runs the commands, then waits till the screen stays the same for a second.</summary>
    static string Settled(GameRun game, params string[] commands)
    {
        // Waits two seconds, then polls once a second until two screens in a row are equal, for at
        // most fifteen more seconds. If the first poll already matches, the loop ends after one
        // pass.
        string last = null, screen = game.Do(commands.Append("wait 2").Append("screen").ToArray());
        for (int i = 0; i < 15 && screen != last; i++)
            (last, screen) = (screen, game.Do("wait 1", "screen"));
        return screen;
    }

    /// <summary>Steps from the drag to the frame the match goes off (fewer tiles show).</summary>
    static Board Fired(GameRun game, string drag)
    {
        string screen = game.Do("screen");
        // Counts the tiles shown before the drag, so the loop below can stop on the first frame
        // with a different count.
        int before = Regex.Matches(screen, "/MainSprite ").Count;
        game.Do(drag);
        // The screen still holds the pre-drag dump, so the loop always polls at least once. It
        // steps in 0.034-second frames for at most 30 frames, about one second, and returns
        // whatever is shown then.
        for (int frame = 0; frame < 30 && Regex.Matches(screen, "/MainSprite ").Count == before; frame++)
            screen = game.Do("wait 0.034", "screen");
        return new Board(screen);
    }

    /// <summary>A swap matching a tile with the cover, or beside one; other moves first while there is none.</summary>
    static string Hitting(GameRun game, ref string screen, string cover, bool beside)
    {
        for (int move = 0; ; move++)
        {
            Board view = new Board(screen);
            // Tiles carrying the cover are flagged Fixed before the swap search.
            foreach (Board.Tile held in view.Tiles.Values.Where(t => t.Has(cover)))
                held.Fixed = true;
            string drag = view.Swap((h, v) => new[] { h, v }.Any(run => run.Count >= 3 && view.Touches(run, cover, beside)));
            // Gives up with null after six filler moves. Each filler move updates the caller's
            // screen through ref, so the caller compares against the board just before the
            // returned drag.
            if (drag != null || move == 6)
                return drag;
            screen = Settled(game, view.Swap(Board.Scores));
        }
    }

    [Fact]
    public void LinesOfFourAndFiveAndCrossingLinesMakeTheirSpecials()
    {
        using (GameRun game = new GameRun())
        {
            // Exactly n in one direction and fewer than 3 in the other, so a line of four inside
            // an L or T shape does not count as a straight four.
            Func<Run, Run, bool> Straight(int n) { return (h, v) => h.Count == n && v.Count < 3 || v.Count == n && h.Count < 3; }
            var made = new Dictionary<string, Func<Run, Run, bool>> { ["SuperLong"] = Straight(5), ["LightHorizontal"] = Straight(4) };
            made["LightBoth"] = (h, v) => h.Count == 3 && v.Count == 3;
            // Levels 3, 7 and 2 are tried in turn, with up to twelve moves each, until every
            // special in the table has been made.
            foreach (int level in new[] { 2, 6, 1 })
            {
                string screen = game.StartLevel(0, level);
                for (int move = 0; move < 12 && made.Count > 0; move++)
                {
                    Board before = new Board(screen);
                    // Picks the first special whose shape some swap can make. If there is none, an
                    // ordinary scoring swap is played.
                    string special = made.Keys.FirstOrDefault(k => before.Swap(made[k]) != null);
                    screen = Settled(game, before.Swap(special == null ? Board.Scores : made[special]));
                    if (special != null)
                        Assert.True(Regex.Matches(screen, " " + special).Count > before.Tiles.Values.Count(t => t.Special == special), special);
                    // Dictionary.Remove throws on a null key, so when no special was made it
                    // removes the empty key, which is not in the table and changes nothing.
                    made.Remove(special ?? "");
                }
            }
            Assert.Empty(made);
        }
    }

    [Fact]
    public void ALineTileClearsItsRowAndASuperTileEveryTileOfTheColourItIsSwappedWith()
    {
        using (GameRun game = new GameRun())
        {
            Board view = new Board(game.StartLevel(0, 3));
            // Holds (2, 1) in place so that the chosen swap makes a run that includes that tile.
            view.Tiles[(2, 1)].Fixed = true;
            view = Fired(game, view.Swap((h, v) => new[] { h, v }.Any(run => run.Count >= 3 && run.Contains((2, 1)))));
            // All eight columns of row 1 must have lost their colour in the frame the match goes
            // off.
            Assert.All(Enumerable.Range(0, 8), c => Assert.Null(view.Colour((c, 1))));

            view = new Board(Settled(game));
            // 64 is the full 8-by-8 board, every cell refilled with a coloured or special tile.
            Assert.Equal(64, view.Tiles.Values.Count(t => t.Colour != null || t.Special != null));
            string colour = view.Colour((4, 7));
            view = Fired(game, "drag " + view.Tiles[(5, 7)].Number + " " + view.Tiles[(4, 7)].Number);
            // No tile of the colour swapped into may remain once the super tile fires.
            Assert.DoesNotContain(colour, view.Tiles.Values.Select(t => t.Colour));
            // Level 4 has 25 moves and two swaps were made, leaving 23.
            Assert.Contains("StepsText (0, 0) 23", Settled(game));
        }
    }

    [Fact]
    public void AfterFiveIdleSecondsTheHintBobsTwoTilesWhoseSwapScores()
    {
        using (GameRun game = new GameRun())
        {
            game.StartLevel(0, 6);
            // Two seconds in, no tile may bob yet.
            Assert.DoesNotContain(new Board(game.Do("wait 2", "screen")).Tiles.Values, t => t.Bobs);
            game.Do("wait 2");
            // Samples four screens 0.1 s apart and collects the distinct numbers of bobbing tiles.
            // The hint must mark exactly two tiles, and dragging one onto the other must cost a
            // move.
            int[] hinted = Enumerable.Range(0, 4).SelectMany(i => new Board(game.Do("wait 0.1", "screen")).Tiles.Values)
                .Where(t => t.Bobs).Select(t => t.Number).Distinct().ToArray();
            Assert.Equal(2, hinted.Length);
            Assert.Contains("StepsText (0, 0) 29", Settled(game, "drag " + hinted[0] + " " + hinted[1]));
        }
    }

    [Theory]
    [InlineData(5, "upper_layer", false)]
    [InlineData(10, "lock_", false)]
    [InlineData(14, "net", false)]
    [InlineData(11, "block_", true)]
    [InlineData(12, "sand", true)]
    [InlineData(15, "cocoon", true)]
    [InlineData(16, "root_", true)]
    public void ACoverLosesALevelToAMatchThroughOrBesideItsTile(int level, string cover, bool beside)
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.StartLevel(0, level);
            string drag = Hitting(game, ref screen, cover, beside);
            // Compares cover counts against the board just before the drag, after Hitting's filler
            // moves, so only the hitting swap is measured.
            Assert.True(new Board(Settled(game, drag)).Covers(cover) < new Board(screen).Covers(cover));
        }
    }

    [Fact]
    public void ARootCountsOnceAllFourCellsOfItsBlockAreWornThrough()
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.StartLevel(0, 16);
            // Keeps hitting roots, up to thirty moves, while the first goal still shows 2. The
            // goal must then show 1 with all four root graphics still drawn.
            for (int move = 0; move < 30 && screen.Contains("Task1/taskText (0, 0) 2"); move++)
                screen = Settled(game, Hitting(game, ref screen, "root_", true));
            Assert.Contains("Task1/taskText (0, 0) 1", screen);
            Assert.Equal(4, Regex.Matches(screen, "/RootGraphics ").Count);
        }
    }

    [Theory]
    [InlineData(1, 4, " net\n", 2)]
    [InlineData(1, 5, " upper_layer\n", 2)]
    [InlineData(1, 3, " breaked\n", 1)]
    [InlineData(1, 2, " locust_nest_1\n", 1)]
    [InlineData(0, 12, " sand\n", 1)]
    [InlineData(0, 13, "Mesh .* 11\n", 4)]
    [InlineData(0, 18, "SnailShellSprite \\(\\d+, -160", 2)]
    [InlineData(1, 9, "SnailShellSprite \\(\\d+, -560", 2)]
    public void AfterAMoveThatTouchesNoCoverEachCreatureTakesItsTurn(int season, int level, string shown, int more)
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.StartLevel(season, level);
            Board view = new Board(screen);
            // Plays a scoring swap for which Touches with these arguments is false for both runs.
            // Any growth in the pattern count then comes from the creatures' own turn.
            string drag = view.Swap((h, v) => Board.Scores(h, v) && !view.Touches(h, "", true) && !view.Touches(v, "", true));
            // The shown pattern must appear exactly `more` times more after the move than before
            // it.
            Assert.Equal(Regex.Matches(screen, shown).Count + more, Regex.Matches(Settled(game, drag), shown).Count);
        }
    }
}
