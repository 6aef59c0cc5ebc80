/// <summary>
/// Three named bonus kinds; declaration order gives SingleTile 0, LineVertical 1, Mixer 2.
/// </summary>
public enum BonusTypes
{
	SingleTile,
	LineVertical,
	Mixer
}
