/// <summary>
/// A reward of Count boosters of one kind.
/// </summary>
public class BonusRewardData
{
    public BonusTypes Type;
    public int Count;

    public BonusRewardData(BonusTypes type, int count)
    {
        Type = type;
        Count = count;
    }
}
