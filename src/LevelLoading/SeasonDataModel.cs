/*
 * Describes a loaded season and its levels as plain public-field objects: a Season holds its
 * SeasonLevel array, and each level holds a grid of LevelItem cells, colour Factor values, star
 * thresholds and a LevelTargetItem of goal counts. The only logic is GetTargetsCount, which
 * combines a scan of the grid with LevelTargetItem.getCount.
 */
namespace LevelLoading
{
	public class Season
	{
		public Season() {}
		
		public string description;
		public string flying_object_name;
		public string level_background;
		public SeasonLevel[] levels;
		public int season;
		public string season_background;
		public string collection_image;
		public string _id;
	}

	public class SeasonLevel
	{
		public SeasonLevel() {}

		public int cols;
		public Factor factor;
		public bool isBonusLevel;
		/// <summary>
		/// Jagged grid: each row is walked with its own length, and a null entry marks a cell with
		/// no item.
		/// </summary>
		public LevelItem[][] items;
		public int level;
		public int need_points;
		public Rewards rewards;
		public int rows;
		public LevelTargetItem target_items;
		public int moves;
		public int bronze;
		public int silver;
		public int gold;
		public int maxSnails;

		/// <summary>
		/// Counts goal kinds, not amounts. Worm, stone and bank tile each add at most one, however
		/// many cells have them, and then each positive colour goal adds one. Example: worms in two
		/// cells, one stone, red=10 and blue=5 give 1 + 1 + 2 = 4. Both items and target_items must
		/// be set.
		/// </summary>
		public int GetTargetsCount()
		{
			bool worm = false;
			bool stone = false;
			bool bank = false;
			
			for (int i = 0; i < items.Length; i++)
			{
				for (int j = 0; j < items[i].Length; j++)
				{
					if (items[i][j] != null)
					{
						if (items[i][j].worm > 0)
							worm = true;
						
						if (items[i][j].stone > 0)
							stone = true;
						
						if (items[i][j].tile == "bank")
							bank = true;
					}
				}
			}
			
			int c = 0;
			
			if (worm) c++;
			if (stone) c++;
			if (bank) c++;
			
			c += target_items.getCount();
			
			return c;
		}
	}

	public class Factor
	{
		public Factor() {}

		public float blue;
		public float green;
		public float orange;
		public float purple;
		public float red;
		public float white;
		public float yellow;
	}

	public class LevelItem
	{
		public LevelItem() {}

		public int worm;
		public bool star;
		public string tile;
		public int bomb;
		public int stone;
		public int @lock;
		public int crate;
		public bool sand;
		public int locust;
		public int nest;
		public bool destroyer;
		public int spider;
		public bool net;
		public int root;
		public bool mole;
		public int cannon;
		public bool rock;
		public bool snail;
		public int cabbage;
		public int cabbageButterfly;
		public int cocoon;
		public float[] snailLair;
	    public string supertile;
	}

	public class Rewards
	{
		public Rewards() {}
	}

	public class LevelTargetItem
	{
		public LevelTargetItem() {}

		public int allcolor;
		public int red;
		public int green;
		public int blue;
		public int yellow;
		public int purple;
		public int orange;
		public int white;
		public int mole;
		public int root;
		public int cabbageButterfly;
		public int snailAll;
		public int snailGreen;
		public int snailBlue;
		public int snailYellow;
		public int snailPurple;
		public int snailOrange;
		public int snailWhite;
		public int snailRed;
		
		/// <summary>
		/// Only allcolor and the seven colour fields are counted; mole, root, cabbageButterfly and
		/// the snail fields never add to the result.
		/// </summary>
		public int getCount()
		{
			int c = 0;
			
			if (allcolor > 0) c++;
			if (red > 0) c++;
			if (green > 0) c++;
			if (blue > 0) c++;
			if (yellow > 0) c++;
			if (purple > 0) c++;
			if (orange > 0) c++;
			if (white > 0) c++;
			
			return c;
		}
	}

	public class LevelTerm
	{
		public LevelTerm() {}

		public int bronze;
		public int gold;
		public int moves;
		public int silver;
		public int time;
		public int maxSnails;
	}
}
