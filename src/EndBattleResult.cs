/// <summary>
/// What a finished level changed; UserDataHolder.EndBattle fills it and the victory windows read
/// it. BagOpened has one flag per bag of a season (4).
/// </summary>
public class EndBattleResult
{
    public LevelEndData levelWinData;
    public bool IsFirstWin;
    public bool ItemInCollection;
    public bool IsNewLevel;
    public bool IsNewSeason;
    public bool IsNextSeasonLocked;
    public bool IsChampion;
    public bool[] BagOpened = new bool[Constants.MAX_BAGS_COUNT];

    /// <summary>
    /// The first bag this win opened, or -1.
    /// </summary>
    public int GetOpenedBagIndex()
    {
        for (int i = 0; i < BagOpened.Length; i++)
        {
            if (BagOpened[i])
            {
                return i;
            }
        }
        return -1;
    }

    public bool IsAnyBagOpened()
    {
        return GetOpenedBagIndex() >= 0;
    }
}
