/// <summary>
/// One level's board as FieldGenerator builds it. Every grid is 8x8 and indexed [column, row];
/// Columns and Rows give the used part. Chances are the colour weights, index 0..6 = red, green,
/// blue, yellow, purple, orange, white. A SnailLiar cell holds 9 values: blue, breed size, green,
/// orange, purple, red, spawn step, white, yellow. Supertiles: 1 LongHorizontal, 2 LongVertical,
/// 3 Cross, 4 SuperLong.
/// </summary>
public class LevelFieldData
{
    public int Columns = 8;
    public int Rows = 8;
    public float[] Chances = new float[7];
    public ItemType[,] MainField = new ItemType[8, 8];
    public ItemType[,] BackField = new ItemType[8, 8];
    public int[,] Package = new int[8, 8];
    public int[,] UpperLock = new int[8, 8];
    public int[,] Conch = new int[8, 8];
    public int[,] Cocoon = new int[8, 8];
    public int[,] Echinus = new int[8, 8];
    public int[,] Root = new int[8, 8];
    public int[,] Cannon = new int[8, 8];
    public int[,] Locust = new int[8, 8];
    public int[,] Cabbage = new int[8, 8];
    public int[,] CabbageButterfly = new int[8, 8];
    public int[,] Supertiles = new int[8, 8];
    public bool[,] Star = new bool[8, 8];
    public bool[,] Oil = new bool[8, 8];
    public bool[,] Net = new bool[8, 8];
    public bool[,] Snail = new bool[8, 8];
    public float[,][] SnailLiar = new float[8, 8][];
    public TaskData Task = new TaskData();
}
