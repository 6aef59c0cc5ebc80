/// <summary>
/// One level's board as FieldGenerator builds it. Every grid is 8x8 and indexed [column, row];
/// Columns and Rows give the used part. Chances are the colour weights, index 0..6 = red, green,
/// blue, yellow, purple, orange, white. A SnailLair cell holds 9 values: blue, breed size, green,
/// orange, purple, red, spawn step, white, yellow. Supertiles: 1 LongHorizontal, 2 LongVertical,
/// 3 Cross, 4 SuperLong.
/// </summary>
public class LevelFieldData
{
    public int Columns = Constants.FIELD_SIZE;
    public int Rows = Constants.FIELD_SIZE;
    public float[] Chances = new float[7];
    public ItemType[,] MainField = new ItemType[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public ItemType[,] BackField = new ItemType[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Package = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] UpperLock = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Conch = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Cocoon = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Echinus = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Root = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Cannon = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Locust = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Cabbage = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] CabbageButterfly = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public int[,] Supertiles = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public bool[,] Star = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public bool[,] Oil = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public bool[,] Net = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public bool[,] Snail = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
    public float[,][] SnailLair = new float[Constants.FIELD_SIZE, Constants.FIELD_SIZE][];
    public TaskData Task = new TaskData();
}
