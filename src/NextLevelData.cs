/// <summary>
/// Holds the next level and season, and whether that season is locked or is the last one.
/// </summary>
public class NextLevelData
{
	public int NextLevel;

	public int NextSeason;

	public bool IsNextSeasonLocked;

	public bool IsLastSeason;

	public NextLevelData()
	{
	}
}
