/// <summary>
/// Plain data holders. OpenedLevelData records the opened season and level, plus a Conches array
/// sized to Constants.MAX_SEASON_COUNT, and has a readable ToString. LevelEndData carries a level's
/// result, score, and move and time figures.
/// </summary>
public class OpenedLevelData
{
	public int[] Conches;

	public int OpenedSeason;

	public int OpenedLevel;

	public OpenedLevelData()
		: base()
	{
		this.Conches = new int[Constants.MAX_SEASON_COUNT];
	}

	public override string ToString()
	{
		return string.Format("season: {0}, level: {1}", this.OpenedSeason, this.OpenedLevel);
	}
}
public class LevelEndData
{
	public LevelEndData()
	{
	}

	public bool IsWin;

	public int LevelNumber;

	public int Season;

	public int Points;

	public int Moves;

	public int Time;

	public int Stars;

	public TermsData Terms;

	public int Task1Number;

	public int Task2Number;

	public int Task3Number;

	public int UsedMoves;

	public int UsedTime;
}
