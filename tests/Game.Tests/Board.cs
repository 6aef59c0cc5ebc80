using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Run = System.Collections.Generic.List<(int c, int r)>;

/// <summary>
/// The tiles as `screen` shows them by cell (80 units a cell, row 0 at the top): colour (empty when it can't
/// match: under sand, a crate, a root, a cocoon or a snail), special, covers, and whether the hint bobs it.
/// </summary>
public class Board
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

    public Board(string screen)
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

    /// <summary>
    /// A drag of two free neighbours whose runs across and down (a and b swapped) pass the test for either tile
    /// (or both), trying the cells column by column (or in the screen's order).
    /// </summary>
    public string Swap(Func<Run, Run, bool> runs, bool both = false, bool shown = false)
    {
        foreach ((int c, int r) a in shown ? Tiles.Keys.AsEnumerable() : Tiles.Keys.OrderBy(k => k))
            foreach ((int, int) b in new[] { (a.c + 1, a.r), (a.c, a.r + 1) })
            {
                Func<(int, int), bool> passes = cell => runs(Line(cell, a, b, 1, 0), Line(cell, a, b, 0, 1));
                if (Tiles.ContainsKey(b) && !Tiles[a].Fixed && !Tiles[b].Fixed && Colour(a) != null && Colour(b) != null
                    && (both ? new[] { a, b }.All(passes) : new[] { a, b }.Any(passes)))
                    return "drag " + Tiles[a].Number + " " + Tiles[b].Number;
            }
        return null;
    }

    public static bool Scores(Run across, Run down) { return across.Count >= 3 || down.Count >= 3; }

    /// <summary>The first swap in the screen's order of uncovered tiles that makes a line: of the colour when there is one.</summary>
    public string ScoringSwap(string colour = null)
    {
        foreach (Tile covered in Tiles.Values.Where(t => t.Covers.Count > 0))
            covered.Colour = "";
        return Swap((h, v) => new[] { h, v }.Any(run => run.Count >= 3 && run.Count(p => Colour(p) == colour) > 1), shown: true)
            ?? Swap(Scores, shown: true);
    }

    public string NonScoringSwap() { return Swap((h, v) => !Scores(h, v), true); }

    /// <summary>The colours of the tiles that can match, column after column.</summary>
    public string Colours() { return string.Join(" ", Tiles.Keys.OrderBy(k => k).Select(Colour).Where(c => c != null)); }
}
