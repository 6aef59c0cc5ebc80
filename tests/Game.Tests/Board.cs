using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// The level's tiles as `screen` shows them: each tile's number and colour by cell, from the positions
/// (80 units a cell, row 0 at the top).
/// </summary>
public class Board
{
    readonly Dictionary<(int, int), (int number, string colour)> _cells = new Dictionary<(int, int), (int, string)>();

    public Board(string screen)
    {
        MatchCollection tiles = Regex.Matches(screen, @"^(\d+) Field/FieldParent/Tile\(Clone\) \((-?\d+), (-?\d+)\)  \[click\]\r?\n\d+ \S+/MainSprite \S+ \S+ (\w+)$", RegexOptions.Multiline);
        foreach (Match m in tiles)
            _cells[(int.Parse(m.Groups[2].Value) / 80, -int.Parse(m.Groups[3].Value) / 80)] = (int.Parse(m.Groups[1].Value), m.Groups[4].Value);
    }

    public int Count { get { return _cells.Count; } }

    /// <summary>The colours cell by cell, column after column.</summary>
    public string Colours()
    {
        return string.Join(" ", _cells.OrderBy(c => c.Key).Select(c => c.Value.colour));
    }

    string Colour(int column, int row, (int, int) a, (int, int) b)
    {
        (int, int) cell = (column, row);
        if (cell == a) cell = b;
        else if (cell == b) cell = a;
        return _cells.TryGetValue(cell, out var tile) ? tile.colour : null;
    }

    bool Matches(int column, int row, (int, int) a, (int, int) b)
    {
        string colour = Colour(column, row, a, b);
        for (int d = -2; d <= 0; d++)
        {
            if (colour == Colour(column + d, row, a, b) && colour == Colour(column + d + 1, row, a, b) && colour == Colour(column + d + 2, row, a, b)) return true;
            if (colour == Colour(column, row + d, a, b) && colour == Colour(column, row + d + 1, a, b) && colour == Colour(column, row + d + 2, a, b)) return true;
        }
        return false;
    }

    /// <summary>
    /// The numbers of two neighbouring tiles whose swap makes a line of three, as a drag command: a
    /// line of the given colour when there is one.
    /// </summary>
    public string ScoringSwap(string colour = null)
    {
        string any = null;
        foreach ((int column, int row) a in _cells.Keys)
            foreach ((int, int) b in new[] { (a.column + 1, a.row), (a.column, a.row + 1) })
            {
                if (!_cells.ContainsKey(b)) continue;
                foreach ((int, int) c in new[] { a, b })
                    if (Matches(c.Item1, c.Item2, a, b))
                    {
                        string drag = "drag " + _cells[a].number + " " + _cells[b].number;
                        if (colour == null || Colour(c.Item1, c.Item2, a, b) == colour) return drag;
                        any = any ?? drag;
                    }
            }
        return any;
    }

    /// <summary>Two neighbouring tiles whose swap makes no line, as a drag command.</summary>
    public string NonScoringSwap()
    {
        foreach ((int column, int row) a in _cells.Keys)
        {
            (int, int) b = (a.column + 1, a.row);
            if (_cells.ContainsKey(b) && _cells[a].colour != _cells[b].colour && !Matches(a.column, a.row, a, b) && !Matches(b.Item1, b.Item2, a, b))
                return "drag " + _cells[a].number + " " + _cells[b].number;
        }
        return null;
    }
}
