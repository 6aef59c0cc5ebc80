/*
 * Holds the whole local player state (lives, currencies, boosters, offer and gift timers, tutorial
 * flags and per-season progress) and converts it to and from one JSON string. The constructor sets
 * first-run defaults. ReadFromJson then overwrites every scalar field from the stored JSON and
 * loads seasons in place, so Seasons must already hold Season objects. Times are kept as strings;
 * ParentsDayTimeStart is the one DateTime, formatted with TIME_PATTERN on the way out and parsed
 * back on the way in.
 */
using System;
using JsonObject;
using PlayerData;
using UnityEngine;

public class UserData
{
	/// <summary>
	/// Each key names the same field in ReadFromJson and ToJsonString; renaming a key string leaves
	/// values saved under the old name unread.
	/// </summary>
	private const string LIVES_KEY = "lives";
	private const string UNLIMITED_KEY = "unlimited";
	private const string SEASONS_KEY = "seasons";
	private const string LAST_LIVE_TIME_KEY = "live_time";
	private const string COINS_KEY = "coins";
	private const string PITCHFORK_KEY = "pitchfork";
	private const string PLOW_KEY = "plow";
	private const string TORNADOS_KEY = "tornados";
	private const string VISIT_TIME_KEY = "visit_time";
	private const string CROSSPROMO_TIME_KEY = "crosspromo_time";
	private const string DAY_GIFT_KEY = "day_gift";
	private const string GIFT_TOKEN_KEY = "gift_token";
	private const string CROSSPROMO_TOKEN_KEY = "crosspromo_token";
	private const string EXTRA_MOVES_GIFT_KEY = "extra_moves_gift";
	private const string ACTION_TIME_KEY = "special_action_time";
	private const string FIRST_ACTION_PURCHASED_KEY = "frist_action_purchased";
	private const string TOTAL_PURCHASED_KEY = "total_purchased";
	/// <summary>
	/// Used for the default time strings in the constructor and to write ParentsDayTimeStart.
	/// </summary>
	public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";
	private const string TUTORIAL_SELECTION_COMPLETE_KEY = "tutorial_selection";
	private const string TUTORIAL_NORMAL_MODE_COMPLETE_KEY = "tutorial_normal";
	private const string TUTORIAL_JAR_MODE_COMPLETE_KEY = "tutorial_jar";
	private const string TUTORIAL_TIME_MODE_COMPLETE_KEY = "tutorial_time";
    private const string CROSSPROMO_GOODIES_TOKEN_KEY = "crosspromo_goodies_token";
    private const string PREV_OFFER_START = "prev_offer_time";
    private const string LAST_OFFER_PURCHASE_TIME = "last_offer_purchase_time";
    private const string AD_DAILY_LIFE_FOR_VIDEO = "ad_daily_life_for_video";
    private const string RATE_WINDOW_BLOCK = "rate_window_block";
    private const string LAST_OFFER_PURCHASE_TIME_PLANTTREESALE = "last_offer_purchase_time_planttree";
    private const string LAST_OFFER_PURCHASE_TIME_BONUSESFORCOINS = "last_offer_purchase_time_bonusesforcoins";
    private const string BONUSESFORCOINS_GIFT_WAS_GIVEN = "bonusesforcoins_gift_was_given";
    private const string BONUSESFORCOINS_LAST_GIFT = "bonusesforcoins_last_gift";
    private const string BONUSESFORCOINS_COINS_AMOUNT = "bonusesforcoins_coins_amount";
    private const string BONUSESFORCOINS_PREVIOUS_COINS_AMOUNT = "bonusesforcoins_previous_coins_amount";
    private const string BONUSESFORCOINS_END_TIME = "bonusesforcoins_end_time";
    private const string PARENTS_DAY_TIME_START = "parents_day_timer_start";
    private const string CAN_SHOW_PARENTS_DAY = "can_show_parents_day";
    private const string DAY_SHOWS_COUNT_PARENTS_DAY = "day_shows_count_parents_day";

    public int Lives;
	public string Unlimited;
	/// <summary>
	/// Sized to MAX_SEASON_COUNT by the constructor and never resized here, so stored data with
	/// more seasons is cut short.
	/// </summary>
	public Season[] Seasons;
	public string LiveTime;
	public int Pitchfork;
	public int Plow;
	public int Tornados;
	public int Coins;
	public int DayGift;
	public string VisitTime;
	public string CrossPromoTime;
	public string SpecialActionTime;
	public bool FistActionPurchased;
	public bool GiftToken;
	public bool CrossPromoToken;
	public bool TutorialSelectionComplete;
	public bool TutorialNormalModeComplete;
	public bool TutorialJarModeComplete;
	public bool TutorialTimeModeComplete;
	public float TotalPurchased;
	public int ExtraMovesGift;
    public bool CrossPromoGoodiesToken = false;
    /// <summary>
    /// These strings, like BonusesForCoinsEndTime, get no default and stay null until ReadFromJson
    /// sets them; ToJsonString writes them as they are.
    /// </summary>
    public string PrevOfferStartTime;
    public string LastOfferPurchaseTime;
    public string AdDailyLifeForVideo;
    public int RateWindowBlock = 0;
    /// <summary>
    /// The constructor overwrites these string.Empty initializers with dated values.
    /// </summary>
    public string LastOfferPurchaseTimePlantTreeSale = string.Empty;
    public string LastOfferPurchaseTimeBonusesForCoins = string.Empty;
    public bool BonusesForCoinsGiftWasGiven = false;
    public int BonusesForCoinsLastGift = 0;
    public int BonusesForCoinsCoinsAmount = 0;
    public int BonusesForCoinsPreviousCoinsAmount = 0;
    public string BonusesForCoinsEndTime;
    public DateTime ParentsDayTimeStart = DateTime.MinValue;
    public bool CanShowParentsDay = true;
    public int DayShowsCountParentsDay = 0;

    public UserData()
	{
		Lives = Constants.MAX_LIVES;
		Pitchfork = 1;
        Plow = 1;
        Tornados = 1;
		Unlimited = string.Empty;
		VisitTime = string.Empty;
		// Defaults to the current local time in TIME_PATTERN form.
		SpecialActionTime = DateTime.Now.ToString(TIME_PATTERN);
		ExtraMovesGift = 0;
		Seasons = new Season[Constants.MAX_SEASON_COUNT];
		LiveTime = DateTime.Now.ToString(TIME_PATTERN);
        // Set four days in the past, and the next one a day in the future, relative to
        // construction time.
        LastOfferPurchaseTimePlantTreeSale = DateTime.Now.AddDays(-4).ToString(TIME_PATTERN);
        LastOfferPurchaseTimeBonusesForCoins = DateTime.Now.AddDays(1).ToString(TIME_PATTERN);
        BonusesForCoinsGiftWasGiven = false;
        BonusesForCoinsCoinsAmount = 0;
        BonusesForCoinsPreviousCoinsAmount = 0;
        BonusesForCoinsLastGift = 2;
        Coins = Constants.DEFAULT_COINS;
		DayGift = 0;
		CrossPromoToken = false;
		CrossPromoTime = string.Empty;
        for (int i = 0; i < Seasons.Length; i++)
        {
			Seasons[i] = new Season();

			// Only the first season starts opened; the rest stay closed until something sets
			// IsOpened, such as SyncHelper.ChangeUserProgress.
			if (i == 0)
			{
				Seasons[i].IsOpened = true;
			}
        }

	    // These three repeat their field initializers, so both places hold the same defaults.
	    CanShowParentsDay = true;
	    ParentsDayTimeStart = DateTime.MinValue;
	    DayShowsCountParentsDay = 0;
    }

    /// <summary>
    /// Takes raw JSON text rather than a JSON object, unlike Season.ReadFromJson;
    /// PlayerPrefsSaver.ReadUserData passes it the decrypted string directly.
    /// </summary>
    public void ReadFromJson(string inputJson)
    {
		JSON json = new JSON(inputJson);

        // Every scalar field is overwritten here. Whether a missing key keeps anything of the
        // constructor's defaults depends on what the JSON accessors return for it.
        Lives = json.ToInt(LIVES_KEY);
		LiveTime = json.ToString(LAST_LIVE_TIME_KEY);
        Coins = json.ToInt(COINS_KEY);
        Unlimited = json.ToString(UNLIMITED_KEY);
        VisitTime = json.ToString(VISIT_TIME_KEY);
	    CrossPromoTime = json.ToString(CROSSPROMO_TIME_KEY);
        Pitchfork = json.ToInt(PITCHFORK_KEY);
        Plow = json.ToInt(PLOW_KEY);
        Tornados = json.ToInt(TORNADOS_KEY);
		DayGift = json.ToInt(DAY_GIFT_KEY);
	    GiftToken = json.ToBoolean(GIFT_TOKEN_KEY);
	    CrossPromoToken = json.ToBoolean(CROSSPROMO_TOKEN_KEY);
	    SpecialActionTime = json.ToString(ACTION_TIME_KEY);
	    ExtraMovesGift = json.ToInt(EXTRA_MOVES_GIFT_KEY);
	    FistActionPurchased = json.ToBoolean(FIRST_ACTION_PURCHASED_KEY);
	    TotalPurchased = json.ToFloat(TOTAL_PURCHASED_KEY);
		TutorialSelectionComplete = json.ToBoolean(TUTORIAL_SELECTION_COMPLETE_KEY);
		TutorialNormalModeComplete = json.ToBoolean(TUTORIAL_NORMAL_MODE_COMPLETE_KEY);
		TutorialJarModeComplete = json.ToBoolean(TUTORIAL_JAR_MODE_COMPLETE_KEY);	
		TutorialTimeModeComplete = json.ToBoolean(TUTORIAL_TIME_MODE_COMPLETE_KEY);

        PrevOfferStartTime = json.ToString(PREV_OFFER_START);
        LastOfferPurchaseTime = json.ToString(LAST_OFFER_PURCHASE_TIME);
        AdDailyLifeForVideo = json.ToString(AD_DAILY_LIFE_FOR_VIDEO);
        RateWindowBlock = json.ToInt(RATE_WINDOW_BLOCK);
        LastOfferPurchaseTimePlantTreeSale = json.ToString( LAST_OFFER_PURCHASE_TIME_PLANTTREESALE );
        LastOfferPurchaseTimeBonusesForCoins = json.ToString( LAST_OFFER_PURCHASE_TIME_BONUSESFORCOINS );
        BonusesForCoinsGiftWasGiven = json.ToBoolean( BONUSESFORCOINS_GIFT_WAS_GIVEN );
        BonusesForCoinsCoinsAmount = json.ToInt( BONUSESFORCOINS_COINS_AMOUNT );
        BonusesForCoinsPreviousCoinsAmount = json.ToInt( BONUSESFORCOINS_PREVIOUS_COINS_AMOUNT );
        BonusesForCoinsLastGift = json.ToInt( BONUSESFORCOINS_LAST_GIFT );
        // BonusesForCoinsEndTime is the only one of these five with no default, so it stays null
        // until read.
        BonusesForCoinsEndTime = json.ToString( BONUSESFORCOINS_END_TIME );
        // When the text does not parse, TryParse leaves DateTime.MinValue in ParentsDayTimeStart,
        // so a missing or bad value resets it rather than throwing.
        DateTime.TryParse( json.ToString( PARENTS_DAY_TIME_START ), out ParentsDayTimeStart );
        CanShowParentsDay = json.ToBoolean( CAN_SHOW_PARENTS_DAY );
        DayShowsCountParentsDay = json.ToInt( DAY_SHOWS_COUNT_PARENTS_DAY );

        // Seasons are loaded in place into the constructor's objects. Stored seasons past
        // Seasons.Length are skipped, and seasons missing from the JSON keep their defaults, with
        // only the first opened.
        var jsonSeasons = json.ToArray<JSON>(SEASONS_KEY);
		for (int i = 0; i < jsonSeasons.Length; i++)
		{
			// Example: with 5 slots and 7 stored seasons, i reaches 5 and the loop stops, dropping
			// the last two.
			if (i + 1 > Seasons.Length)
				break;

			Seasons[i].ReadFromJson(jsonSeasons[i]);
		}

		CrossPromoGoodiesToken = json.ToBoolean(CROSSPROMO_GOODIES_TOKEN_KEY);
    }
	
	/// <summary>
	/// Keys must match those in ReadFromJson. Dictionary.Add throws on a duplicate key, so each key
	/// must be unique.
	/// </summary>
	public string ToJsonString()
	{
        var json = new JSON();

		// Every season slot is written, including untouched ones, so the stored array has
		// Seasons.Length entries.
		var jsonSeasons = new JSON[Seasons.Length];

        for (int i = 0; i < Seasons.Length; i++)
        {
			jsonSeasons[i] = Seasons[i].ToJsonObject();
        }

		// The order of the Add calls does not have to match ReadFromJson, which looks fields up by
		// key.
		json.fields.Add(LIVES_KEY, Lives);
		json.fields.Add(SEASONS_KEY, jsonSeasons);
		json.fields.Add(LAST_LIVE_TIME_KEY, LiveTime);
        json.fields.Add(COINS_KEY, Coins);
        json.fields.Add(UNLIMITED_KEY, Unlimited);
        json.fields.Add(PITCHFORK_KEY, Pitchfork);
        json.fields.Add(PLOW_KEY, Plow);
        json.fields.Add(TORNADOS_KEY, Tornados);
        json.fields.Add(VISIT_TIME_KEY, VisitTime);
	    json.fields.Add(CROSSPROMO_TIME_KEY, CrossPromoTime);
		json.fields.Add(DAY_GIFT_KEY, DayGift);
        json.fields.Add(GIFT_TOKEN_KEY, GiftToken);
		json.fields.Add(CROSSPROMO_TOKEN_KEY, CrossPromoToken);
        json.fields.Add(EXTRA_MOVES_GIFT_KEY, ExtraMovesGift);
        json.fields.Add(ACTION_TIME_KEY, SpecialActionTime);
	    json.fields.Add(FIRST_ACTION_PURCHASED_KEY, FistActionPurchased);
        json.fields.Add(TOTAL_PURCHASED_KEY, TotalPurchased);
        json.fields.Add(TUTORIAL_SELECTION_COMPLETE_KEY, TutorialSelectionComplete);
		json.fields.Add(TUTORIAL_NORMAL_MODE_COMPLETE_KEY, TutorialNormalModeComplete);
		json.fields.Add(TUTORIAL_JAR_MODE_COMPLETE_KEY, TutorialJarModeComplete);	
		json.fields.Add(TUTORIAL_TIME_MODE_COMPLETE_KEY, TutorialTimeModeComplete);
        json.fields.Add( CROSSPROMO_GOODIES_TOKEN_KEY, CrossPromoGoodiesToken );
		json.fields.Add(LAST_OFFER_PURCHASE_TIME, LastOfferPurchaseTime);
		json.fields.Add(PREV_OFFER_START, PrevOfferStartTime);
		json.fields.Add(AD_DAILY_LIFE_FOR_VIDEO, AdDailyLifeForVideo);
		json.fields.Add(RATE_WINDOW_BLOCK, RateWindowBlock);
		json.fields.Add(LAST_OFFER_PURCHASE_TIME_PLANTTREESALE, LastOfferPurchaseTimePlantTreeSale);
		json.fields.Add(LAST_OFFER_PURCHASE_TIME_BONUSESFORCOINS, LastOfferPurchaseTimeBonusesForCoins);
        json.fields.Add( BONUSESFORCOINS_COINS_AMOUNT, BonusesForCoinsCoinsAmount );
        json.fields.Add( BONUSESFORCOINS_PREVIOUS_COINS_AMOUNT, BonusesForCoinsPreviousCoinsAmount );
        json.fields.Add( BONUSESFORCOINS_GIFT_WAS_GIVEN, BonusesForCoinsGiftWasGiven );
		json.fields.Add( BONUSESFORCOINS_LAST_GIFT, BonusesForCoinsLastGift );
        json.fields.Add( BONUSESFORCOINS_END_TIME, BonusesForCoinsEndTime );
	    // Written as text in TIME_PATTERN form; ReadFromJson turns it back into a DateTime.
	    json.fields.Add( PARENTS_DAY_TIME_START, ParentsDayTimeStart.ToString(TIME_PATTERN) );
	    json.fields.Add( CAN_SHOW_PARENTS_DAY, CanShowParentsDay );
	    json.fields.Add( DAY_SHOWS_COUNT_PARENTS_DAY, DayShowsCountParentsDay );

        // Returns the serialized text; PlayerPrefsSaver.WriteUserData scrambles it before storing.
        return json.serialized;
    }
}
