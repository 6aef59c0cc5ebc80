/// <summary>
/// A Small/Big kind, plus a plain struct carrying ID, Path, Weight, Url and that kind.
/// </summary>
public enum BunnerType
{
	Small,
	Big
}
public struct Bunner
{
	public int ID;
	public string Path;
	public int Weight;
	public string Url;
	public BunnerType Type;
}
