/*
 * Collects the game's tuning numbers, prices, timers and text patterns as compile-time constants.
 * Because they are const, callers copy the values at build time, so changing one means rebuilding
 * every assembly that reads it. In the code shown, AnalyticsSender uses MAX_LEVEL_IN_SEASON to
 * number levels across seasons and TIME_PATTERN to format the install time. Several values are
 * written as products, and the compiler folds them into a single number.
 */
using UnityEngine;

public class Constants
{
    public const int CELL_SIZE = 80;
    public const int ITEM_SPEED = 750;
    public const int FIELD_SIZE = 8;
    public const int LONG_COUNT = 4;
    public const int SUPER_LONG_COUNT = 5;

    public const int BOOT_POINTS = 5000;
    public const int FISH_POINTS = 100;
    public const int FISH_TARGET_POINTS = 500;
    public const int JAR_POINTS = 1000;
	public const int PACKAGE_POINTS = 1000;
    public const int MOLE_POINTS = 3000;
    public const int ROOT_POINTS = 10000;
    public const int LOCUST1_POINTS = 1500;
    public const int LOCUST2_POINTS = 2000;
    public const int DOWN_ITEM_POINTS = 5000;
    public const int TILE_POINTS = 100;
    public const int TILE_TARGET_POINTS = 500;
    public const int BACK_ITEM_POINTS = 1000;
    public const int LONG_POINTS = 300;
    public const int SUPER_LONG_POINTS = 500;
    public const int SNAIL_POINTS = 3000;	
    public const int CABBAGE_BUTTERFLY_POINTS = 10000;
    public const int UPPER_POINTS = 1000;

    public const int BONUS_PRICE_HOOP = 300;
    public const int BONUS_PRICE_DOLPHIN = 400;
    public const int BONUS_PRICE_TORNADO = 500;
    public const int MOVES_PRICE = 300;
    public const int MOVES_PRICE_ADD = 200;
    public const int MOVES_RESTORED = 10;
    public const int TIME_RESTORED = 30;
    public const int MOVES_REQUEST = 5;
    public const int TIME_REQUEST = 15;
    public const int HELPER_STEPS = 3;
    public const int MAX_LIVES = 5;
    /// <summary>
    /// Multiplies the season index in AnalyticsSender's level numbering. With 20, level 3 of season
    /// 1 is reported as 1 * 20 + 3 + 1 = 24. Changing it renumbers every reported level.
    /// </summary>
    public const int MAX_LEVEL_IN_SEASON = 20;
    public const int MAX_BAGS_COUNT = 4;
    public const int STARS_PER_BAG = 15;
    /// <summary>
    /// AnalyticsSender numbers levels as season * MAX_LEVEL_IN_SEASON + level + 1, so this count
    /// and MAX_LEVEL_IN_SEASON together set the highest number that formula can produce.
    /// </summary>
    public const int MAX_SEASON_COUNT = 89;
    public const int CONCHES_TO_BOUNS = 20;
    public const int DEFAULT_COINS = 150;
    public const int GIFT_MIN_MINUTES = 1440;
    public const int GIFT_MAX_MINUTES = 2880;
    public const int GIFT_DAYS = 7;
    public const int CROSSPROMO_MIN_MINUTES = 1440;
    public const int CROSSPROMO_MIN_LEVEL = 5;
    public const int SEASON_PRICE = 1000;
    public const int ACTION_TIME_MINUTES = 4320;
    public const int ACTION_TIME_MINUTES_MAX = 15840;
    public const int ACTION_VIP_MONEY = 20;
    public const int AUTH_REWARD = 1000;
    /// <summary>
    /// Folded to 1800. The factors stay written out so the value reads as 30 times 60.
    /// </summary>
    public const int LIVE_RESTORE_TIME = 30 * 60;
    /// <summary>
    /// Folded to 3 * 24 * 3600 = 259200, which easily fits in an int.
    /// </summary>
    public const int UNLIMITED_TIME = 3 * 24 * 3600;
    
    public const float INVITE_WINDOW_TIMER = 180f;
    public const int	COINS_1 = 600;
    public const int	COINS_2 = 1200;
    public const int	COINS_3 = 7800;
    public const int	COINS_4 = 26000;
    public const int	ACTION_1_COINS = 2600;
    public const int	ACTION_2_COINS = 4200;
    public const int	ACTION_VIP = 60000;
    public const int	ACTION_39 = 8000;
    /// <summary>
    /// The install time is stored in this format in PlayerPrefs and read back as raw text. Changing
    /// the pattern does not rewrite times already stored, so old and new records would differ in
    /// format.
    /// </summary>
    public const string	TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";

    public const int	COINS_5 = 700;
    public const int	COINS_6 = 3500;
    public const int	COINS_7 = 10500;
    public const int	COINS_8 = 25000;

    public const int	ACTION_3 = 700;
    public const int	ACTION_4 = 3500;
    public const int	ACTION_VIP_2 = 25000;

	public const int	COINS_TEN_MOVES = 300;
    /// <summary>
    /// Folded to 86400.
    /// </summary>
    public const int	ACTION_MAKEAWORD_UNLIMTIME_SEC = 24 * 3600;
	public const int	ACTION_MAKEAWORD_MAXATTEMPS_LETTER2 = 3;
	public const int	ACTION_MAKEAWORD_MAXATTEMPS_LETTER3	       = 4;
	public const int	ACTION_MAKEAWORD_MAXATTEMPS_LETTER4        = 10;
	public const int	ACTION_MAKEAWORD_MAXATTEMPS_LETTER5        = 20;
	public const int	ACTION_MAKEAWORD_MAXATTEMPS_LETTER6        = 40;

	/// <summary>
	/// Folded to 6000 here and 7000 on the next line.
	/// </summary>
	public const int	ACTION_PLANTTREE_SALE = 6 * 1000;
	public const int	ACTION_PLANTTREE_SALE_SHARED = 7 * 1000;

	/// <summary>
	/// Defined by reference to COINS_TEN_MOVES, so changing that constant also changes this price
	/// at the next build.
	/// </summary>
	public const int	LIVES_PRICE = COINS_TEN_MOVES;	// same price as ten moves

	public const int 	PACKAGE_1 = 2100;
	public const int 	PACKAGE_2 = 2400;
	public const int 	PACKAGE_3 = 2500;

	public const int 	PACKAGE_1_1 = 3500;
	public const int 	PACKAGE_2_1 = 4800;
	public const int 	PACKAGE_3_1 = 6300;

	public const int 	PACKAGE_1_SIZE = 5;
	public const int 	PACKAGE_2_SIZE = 6;
	public const int 	PACKAGE_3_SIZE = 7;

    public const int COINS_BRIBE_BOMB = 500;
    public const int COINS_BRIBE_BOMB_ITERATION = 100;
    public const int BRIBE_BOMB_TIME = 5;

    public const int COINS_BRIBE_SNAIL = 500;
    public const int COINS_BRIBE_SNAIL_ITERATION = 100;

    public const int DUMMY2_SCORE = 6000;

    public const int QUEST_COINS = 700;

    /// <summary>
    /// Folded to 1440.
    /// </summary>
    public const int REQUEST_MINUTES = 24 * 60;
	public const int MAX_REQUESTS = 20;
	public const int REQUEST_COINS = 10;

    public const int TUTORIAL_HOOP = 5;
    public const int TUTORIAL_DOLPHIN = 8;
    public const int TUTORIAL_TORNADO = 12;

    public const int LEVEL_SPECIAL_OFFER = 38;

    public const string	APP_LINK_FB = "https://apps.facebook.com/funnyfarmgame/";
    public const string APP_LINK_VK = "http://vk.com/app4207803";
    public const string APP_LINK_OK = "http://ok.ru/game/gardengame";
    public const string RATE_URL = "market://details?id=com.mitaro.funnyfarm";
    public const string RATE_URL_IOS = "itms-apps://itunes.apple.com/app/id951002428";

    public const string	EngCollectionName = "Eng";
    public const string	RusCollectionName = "Ru";

    public const int AD_SESSIONS = 3;
    public const int AD_REWARD = 50;
    public const int AD_REPLAYS_FOR_MOVES = 5;

    public const string AD_ID_ANDROID = "YOUR_AD_ID_ANDROID";
    public const string AD_ID_IOS = "YOUR_AD_ID_IOS";

    public const int APP_REQUEST_TIMEOUT = 24;
    public const int STEPS_REQUEST_MAX = 3;

    public const int OFFER_SESSION = 3;
    public const int OFFER_TIMEOUT = 24;
    /// <summary>
    /// Folded to 3600.
    /// </summary>
    public const int MAX_OFFER_TIMER = 60 * 60;

	/// <summary>
	/// Folded to 2 * 24 * 60 * 60 - 1 = 172799, one less than the plain product.
	/// </summary>
	public const int		MAX_PARENTS_DAY_TIMER = 2 * 24 * 60 * 60 - 1;

    public const int OFFER_GAMES_COUNT = 3;

    public const int DAILY_COINS_1 = 10;
    public const int DAILY_COINS_2 = 20;
    public const int DAILY_COINS_3 = 80;
    public const int DAILY_COINS_4 = 150;
    public const int DAILY_STEPS = 5;

    public const int DAILY_BONUS_SINGLE = 1;
    public const int DAILY_BONUS_LINE = 1;

    public const int DENIAL_TIMES_TO_BLOCK_RATE = 3;

    public const int PARENTS_DAY_3K = 3500;
    public const int PARENTS_DAY_12K = 12000;
}
