/// <summary>
/// Three named outcome values: Coins, Moves and Lives; declaration order sets values 0–2.
/// </summary>
public enum AdRewardResults
{
	Coins,
	Moves,
	Lives
}
