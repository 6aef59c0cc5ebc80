using System.Collections.Generic;

/// <summary>
/// The combinations one destroy pass fires, filed by figure, plus the bottom items that reached
/// the floor. IsHasCombos counts both; NoBottomLength counts only the figures.
/// </summary>
public class ComboInfoContainer
{
    public List<CombinationInfo> Simple = new List<CombinationInfo>();
    public List<CombinationInfo> Crosses = new List<CombinationInfo>();
    public List<CombinationInfo> LongHorizontal = new List<CombinationInfo>();
    public List<CombinationInfo> LongVertical = new List<CombinationInfo>();
    public List<CombinationInfo> SuperLong = new List<CombinationInfo>();
    public List<CombinationInfo> SameColor = new List<CombinationInfo>();
    public List<CombinationInfo> Double = new List<CombinationInfo>();
    public List<BaseItem> BottomItems = new List<BaseItem>();

    public bool IsHasCombos()
    {
        return NoBottomLength() + GetBottomItemsCount() > 0;
    }

    public int GetBottomItemsCount()
    {
        return BottomItems.Count;
    }

    public int NoBottomLength()
    {
        return Simple.Count + Crosses.Count + LongHorizontal.Count + LongVertical.Count
            + SuperLong.Count + SameColor.Count + Double.Count;
    }
}

/// <summary>
/// One figure: the tile it is built around and the other tiles it takes.
/// </summary>
public class CombinationInfo
{
    public BaseItem Center;
    public List<BaseItem> Items = new List<BaseItem>();
}
