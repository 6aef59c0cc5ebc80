using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Run = System.Collections.Generic.List<(int c, int r)>;

/// <summary>
/// The tiles as `screen` shows them by cell (80 units a cell, row 0 at the top): colour (empty when it can't
/// match: under sand, a crate, a root, a cocoon or a snail), special, covers, and whether the hint bobs it.
/// </summary>
public class FieldView
{
    public class Tile
    {
        public int Number;
        public string Colour, Special;
        public bool Fixed, Bobs;
        public List<string> Covers = new List<string>();
        public bool Has(string cover) { return Covers.Any(c => c.StartsWith(cover)); }
    }
    public readonly Dictionary<(int c, int r), Tile> Tiles = new Dictionary<(int, int), Tile>();

    public FieldView(string screen)
    {
        Tile tile = null;
        foreach (Match m in Regex.Matches(screen, @"^(\d+) Field/FieldParent/Tile\(Clone\)(\S*) \((-?\d+), (-?\d+)\)  ?(.*?)\r?$", RegexOptions.Multiline))
        {
            string part = m.Groups[2].Value, text = m.Groups[5].Value;
            int y = int.Parse(m.Groups[4].Value);
            if (part == "")
                Tiles[(int.Parse(m.Groups[3].Value) / 80, -y / 80)] = tile = new Tile { Number = int.Parse(m.Groups[1].Value) };
            else if (part.EndsWith("/MainSprite"))
                (tile.Colour, tile.Bobs) = (tile.Colour ?? text.Replace("explosive_", ""), y % 80 != 0);
            else if (part == "/SpriteSuperIndicatior")
                tile.Special = text;
            else
            {
                tile.Covers.Add(text);
                bool carried = Regex.IsMatch(part, "UpperLayer|star|Explosive");
                tile.Fixed |= !carried;
                if (!carried && !Regex.IsMatch(part, "UpperLock|Net"))
                    tile.Colour = "";
            }
        }
    }

    /// <summary>Covers counted by level (a sprite's last digit).</summary>
    public int Covers(string sprite)
    {
        return Tiles.Values.SelectMany(t => t.Covers).Where(c => c.StartsWith(sprite)).Sum(c => char.IsDigit(c[^1]) ? c[^1] - '0' : 1);
    }

    public bool Touches(Run run, string cover, bool beside)
    {
        return run.Any(p => new[] { (0, 0), (1, 0), (-1, 0), (0, 1), (0, -1) }.Take(beside ? 5 : 1)
            .Any(d => Tiles.TryGetValue((p.c + d.Item1, p.r + d.Item2), out Tile t) && t.Has(cover)));
    }

    public string Colour((int, int) cell) { return Tiles.TryGetValue(cell, out Tile t) && t.Colour != "" ? t.Colour : null; }

    Run Line((int c, int r) cell, (int, int) a, (int, int) b, int dc, int dr)
    {
        (int, int) At(int d) { (int, int) p = (cell.c + d * dc, cell.r + d * dr); return p == a ? b : p == b ? a : p; }
        string colour = Colour(At(0));
        int lo = 0, hi = 0;
        while (colour != null && Colour(At(lo - 1)) == colour) lo--;
        while (colour != null && Colour(At(hi + 1)) == colour) hi++;
        return Enumerable.Range(lo, colour == null ? 0 : hi - lo + 1).Select(d => (cell.c + d * dc, cell.r + d * dr)).ToList();
    }

    /// <summary>A drag of two free neighbours whose runs across and down (a and b swapped) pass the test.</summary>
    public string Swap(Func<Run, Run, bool> runs)
    {
        foreach ((int c, int r) a in Tiles.Keys.OrderBy(k => k))
            foreach ((int, int) b in new[] { (a.c + 1, a.r), (a.c, a.r + 1) })
                if (Tiles.ContainsKey(b) && !Tiles[a].Fixed && !Tiles[b].Fixed && Colour(a) != null && Colour(b) != null)
                    foreach ((int, int) cell in new[] { a, b })
                        if (runs(Line(cell, a, b, 1, 0), Line(cell, a, b, 0, 1)))
                            return "drag " + Tiles[a].Number + " " + Tiles[b].Number;
        return null;
    }

    public static bool Scores(Run across, Run down) { return across.Count >= 3 || down.Count >= 3; }
}

public class FieldRulesTests
{
    static string Start(GameRun game, int season, int level)
    {
        AppController app = AppController.GetInstance();
        (app.currentSeason, app.currentLevel) = (season, level);
        app.StartBattle();
        return game.Do("wait 2", "screen");
    }

    /// <summary>Runs the commands, then waits till the screen stays the same for a second.</summary>
    static string Settled(GameRun game, params string[] commands)
    {
        string last = null, screen = game.Do(commands.Append("wait 2").Append("screen").ToArray());
        for (int i = 0; i < 15 && screen != last; i++)
            (last, screen) = (screen, game.Do("wait 1", "screen"));
        return screen;
    }

    /// <summary>Steps from the drag to the frame the match goes off (fewer tiles show).</summary>
    static FieldView Fired(GameRun game, string drag)
    {
        string screen = game.Do("screen");
        int before = Regex.Matches(screen, "/MainSprite ").Count;
        game.Do(drag);
        for (int frame = 0; frame < 30 && Regex.Matches(screen, "/MainSprite ").Count == before; frame++)
            screen = game.Do("wait 0.034", "screen");
        return new FieldView(screen);
    }

    /// <summary>A swap matching a tile with the cover, or beside one; other moves first while there is none.</summary>
    static string Hitting(GameRun game, ref string screen, string cover, bool beside)
    {
        for (int move = 0; ; move++)
        {
            FieldView view = new FieldView(screen);
            foreach (FieldView.Tile held in view.Tiles.Values.Where(t => t.Has(cover)))
                held.Fixed = true;
            string drag = view.Swap((h, v) => new[] { h, v }.Any(run => run.Count >= 3 && view.Touches(run, cover, beside)));
            if (drag != null || move == 6)
                return drag;
            screen = Settled(game, view.Swap(FieldView.Scores));
        }
    }

    [Fact]
    public void LinesOfFourAndFiveAndCrossingLinesMakeTheirSpecials()
    {
        using (GameRun game = new GameRun())
        {
            Func<Run, Run, bool> Straight(int n) { return (h, v) => h.Count == n && v.Count < 3 || v.Count == n && h.Count < 3; }
            var made = new Dictionary<string, Func<Run, Run, bool>> { ["SuperLong"] = Straight(5), ["LightHorizontal"] = Straight(4) };
            made["LightBoth"] = (h, v) => h.Count == 3 && v.Count == 3;
            foreach (int level in new[] { 2, 6, 1 })
            {
                string screen = Start(game, 0, level);
                for (int move = 0; move < 12 && made.Count > 0; move++)
                {
                    FieldView before = new FieldView(screen);
                    string special = made.Keys.FirstOrDefault(k => before.Swap(made[k]) != null);
                    screen = Settled(game, before.Swap(special == null ? FieldView.Scores : made[special]));
                    if (special != null)
                        Assert.True(Regex.Matches(screen, " " + special).Count > before.Tiles.Values.Count(t => t.Special == special), special);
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
            FieldView view = new FieldView(Start(game, 0, 3));
            view.Tiles[(2, 1)].Fixed = true;
            view = Fired(game, view.Swap((h, v) => new[] { h, v }.Any(run => run.Count >= 3 && run.Contains((2, 1)))));
            Assert.All(Enumerable.Range(0, 8), c => Assert.Null(view.Colour((c, 1))));

            view = new FieldView(Settled(game));
            Assert.Equal(64, view.Tiles.Values.Count(t => t.Colour != null || t.Special != null));
            string colour = view.Colour((4, 7));
            view = Fired(game, "drag " + view.Tiles[(5, 7)].Number + " " + view.Tiles[(4, 7)].Number);
            Assert.DoesNotContain(colour, view.Tiles.Values.Select(t => t.Colour));
            Assert.Contains("StepsText (0, 0) 23", Settled(game));
        }
    }

    [Fact]
    public void AfterFiveIdleSecondsTheHintBobsTwoTilesWhoseSwapScores()
    {
        using (GameRun game = new GameRun())
        {
            Start(game, 0, 6);
            Assert.DoesNotContain(new FieldView(game.Do("wait 2", "screen")).Tiles.Values, t => t.Bobs);
            game.Do("wait 2");
            int[] hinted = Enumerable.Range(0, 4).SelectMany(i => new FieldView(game.Do("wait 0.1", "screen")).Tiles.Values)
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
            string screen = Start(game, 0, level);
            string drag = Hitting(game, ref screen, cover, beside);
            Assert.True(new FieldView(Settled(game, drag)).Covers(cover) < new FieldView(screen).Covers(cover));
        }
    }

    [Fact]
    public void ARootCountsOnceAllFourCellsOfItsBlockAreWornThrough()
    {
        using (GameRun game = new GameRun())
        {
            string screen = Start(game, 0, 16);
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
            string screen = Start(game, season, level);
            FieldView view = new FieldView(screen);
            string drag = view.Swap((h, v) => FieldView.Scores(h, v) && !view.Touches(h, "", true) && !view.Touches(v, "", true));
            Assert.Equal(Regex.Matches(screen, shown).Count + more, Regex.Matches(Settled(game, drag), shown).Count);
        }
    }
}
