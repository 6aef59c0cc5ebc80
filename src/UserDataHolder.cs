/*
 * Keeps the player's saved progress in one static UserData record, read through PlayerPrefsSaver
 * and written back whole by WriteUserData after many changes. Beside it sit session-only values
 * such as life and offer timers, offer tiers, replay and bribe counters, none of which are saved.
 * Level results enter through EndBattle, which updates stars, score, bags, coins and lives.
 * Purchases and rewards adjust coins or bonus counts and then save and raise OnCoinsChanged.
 * Time-based features keep timestamps as "yyyy.MM.dd HH:mm:ss" strings and recompute their state
 * from the current clock. LoadUserData must run before nearly every accessor, since most of them
 * dereference _userData without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Staging holder for user data
/// </summary>
public class UserDataHolder
{
    /// <summary>
    /// Boxed progress
    /// </summary>
    private static UserData _userData;
    /// <summary>
    /// User options
    /// </summary>
	public static UserOptions Options;
	/// <summary>
	/// Life regeneration timer. CalculateLives sets it from the seconds since LiveTime, or to
	/// LIVE_RESTORE_TIME when lives are full. IncreaseTimer then adds one per call. It is held in
	/// memory only.
	/// </summary>
	private static float _timer;
	/// <summary>
	/// Lives count captured by StartBattle before a life is spent, then raised together with real
	/// lives in CalculateLives and capped at MAX_LIVES. It is held in memory only.
	/// </summary>
	private static int _fakeLives;
    /// <summary>
    /// Unlimited time
    /// </summary>
	private static int _unlimitedTime;
    /// <summary>
    /// Unlimited enabled
    /// </summary>
	private static bool _isUnlimitedEnabled;

    #region Offers

    /// <summary>
    /// Previous open season
    /// </summary>
    public static int PreviousSeason = -1;
    /// <summary>
    /// First action enabled
    /// </summary>
    private static bool _firstOffer;
    /// <summary>
    /// Second action enabled
    /// </summary>
    private static bool _secondOffer;
    /// <summary>
    /// Vip action enabled
    /// </summary>
    private static bool _vipOffer;
    /// <summary>
    /// Offer timer
    /// </summary>
    private static float _offerTimer;
    /// <summary>
    /// Offer sessions counter
    /// </summary>
    private static int _offerSessionCounter;
    /// <summary>
    /// If time is ready
    /// </summary>
    private static bool _isTimeReady;
    /// <summary>
    /// Offers games counter
    /// </summary>
    private static int _offerGamesCount;
    #endregion

    #region Fields
    /// <summary>
    /// Previous map position
    /// </summary>
	public static Vector3 PreviousMapPosition;
    /// <summary>
    /// Public session flags that this class never reads or writes; they are not saved with the
    /// record.
    /// </summary>
    public static bool gameLaunchForPayWall;
    public static bool statisticsPlayerReplay;
    public static bool firstCrosspromoSession;
    #endregion

    #region Events
    /// <summary>
    /// On coins changed event
    /// </summary>
    public static event Action OnCoinsChanged;
    /// <summary>
    /// Fires, when status changes
    /// </summary>
    public static event Action OnOfferStatusChanges;
    /// <summary>
    /// Timers changed event
    /// </summary>
    public static event Action OnTimersChanged;

    #endregion

    #region Tutorial
    /// <summary>
    /// Is selection tutorial complete
    /// </summary>
    /// <returns></returns>
    public static bool IsSelectionTutorialComplete()
    {
        // Throws NullReferenceException if LoadUserData has not run, because the record is
        // dereferenced directly.
        return _userData.TutorialSelectionComplete;
    }
    /// <summary>
    /// Call when complete selection tutorial
    /// Each call of this function will replace all old data
    /// </summary>
    public static void ReportSelectionTutorialCompleted()
    {
        // Sets the flag and saves the whole record at once, so repeated calls only rewrite the
        // same state.
        _userData.TutorialSelectionComplete = true;
        WriteUserData();
    }
    /// <summary>
    /// Is normal tutorial complete
    /// </summary>
    /// <returns></returns>
    public static bool IsNormalModeCompleted()
    {
        // Any stars on season 0, level 0 override the stored flag, so this tutorial counts as done
        // once that level is passed.
        if (IsLevelPassed(0, 0))
        {
            return true;
        }
        return _userData.TutorialNormalModeComplete;
    }
    /// <summary>
    /// Call when complete normal mode tutorial
    /// Each call of this function will replace all old data
    /// </summary>
    public static void ReportNormalModeTutorialComplete()
    {
        _userData.TutorialNormalModeComplete = true;
        WriteUserData();
    }
    /// <summary>
    /// Is jar tutorial complete
    /// </summary>
    /// <returns></returns>
    public static bool IsJarModeCompleted()
    {
        // Uses the same first-level override as IsNormalModeCompleted.
        if (IsLevelPassed(0, 0))
        {
            return true;
        }
        return _userData.TutorialJarModeComplete;
    }
    /// <summary>
    /// Call when complete jar mode tutorial
    /// Each call of this function will replace all old data
    /// </summary>
    public static void ReportJarModeTutorialComplete()
    {
        _userData.TutorialJarModeComplete = true;
        WriteUserData();
    }
    /// <summary>
    /// Is time mode was complete
    /// </summary>
    /// <returns></returns>
    public static bool IsTimeModeTutorialComplete()
    {
        // Uses the same first-level override as IsNormalModeCompleted.
        if (IsLevelPassed(0, 0))
        {
            return true;
        }
        return _userData.TutorialTimeModeComplete;
    }
    /// <summary>
    /// Call when complete time mode
    /// Each call of this function will replace all old data
    /// </summary>
    public static void ReportTimeModeTutorialComplete()
    {
        _userData.TutorialTimeModeComplete = true;
        WriteUserData();
    }

    #endregion

    #region Offers & Timers
    /// <summary>
    /// Is first action
    /// </summary>
    /// <returns></returns>
    public static bool GetFirstAction()
    {
        // Only TryStartOffers sets these tier flags and only ReportOfferPurchsed clears them. They
        // are not saved, so each launch starts with all three false.
        return _firstOffer;
    }
    /// <summary>
    /// Is second action
    /// </summary>
    /// <returns></returns>
    public static bool GetSecondAction()
    {
        return _secondOffer;
    }
    /// <summary>
    /// Is vip action
    /// </summary>
    /// <returns></returns>
    public static bool GetVipAction()
    {
        return _vipOffer;
    }
    /// <summary>
    /// Offers is avaliable
    /// </summary>
    /// <returns></returns>
    public static bool IsAnyOfferAvaliable()
    {
        return false;
    }
    /// <summary>
    /// Get offers timer
    /// </summary>
    /// <returns></returns>
    public static float GetOfferTimer()
    {
        // Counts IncreaseOfferTimer calls since TryStartOffers last reset it to zero.
        return _offerTimer;
    }
    /// <summary>
    /// Recalculate offer time
    /// </summary>
    public static void CalculateTimeOffer()
    {
    }
    /// <summary>
    /// Check, player bought anything or not
    /// </summary>
    /// <returns></returns>
    public static bool PlayerBoughtAnything()
    {
        // TotalPurchased sums the float prices passed to ReportPurchaseForAction, so any non-zero
        // total counts as a purchase.
        return _userData.TotalPurchased != 0;
    }
    /// <summary>
    /// Start offers
    /// </summary>
    private static void TryStartOffers()
    {
        // Chooses one tier from lifetime spend: nothing spent gives the first offer, a total below
        // 20 the second, and 20 or more the VIP offer. Example: a TotalPurchased of 4.99 sets
        // _secondOffer.
        if (_userData.TotalPurchased == 0)
        {
            _firstOffer = true;
        }
        else if (_userData.TotalPurchased < 20)
        {
            _secondOffer = true;
        }
        else
        {
            _vipOffer = true;
        }

        // The start stamp is only changed in memory here; it reaches storage with the next
        // WriteUserData call.
        _userData.PrevOfferStartTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        // Restarts the count that IncreaseOfferTimer advances while a tier is active.
        _offerTimer = 0;
        FireOnOffersStatusChanges();
    }
    /// <summary>
    /// Fires, when offers status changes
    /// </summary>
    private static void FireOnOffersStatusChanges()
    {
        // The null check keeps an event with no subscribers from throwing NullReferenceException.
        if (OnOfferStatusChanges != null)
        {
            OnOfferStatusChanges();
        }
    }
    /// <summary>
    /// Increase offera session coounter
    /// </summary>
    private static void IncreaseOfferSessionCounter()
    {
        // The first two calls only count. From the third call on, the counter is pinned at
        // OFFER_SESSION, and an offer starts only when no tier is active and _isTimeReady is set.
        if (_offerSessionCounter < 2)
        {
            _offerSessionCounter++;
            Debug.Log(string.Format("offer session: {0}/{1}", _offerSessionCounter, Constants.OFFER_SESSION));
        }
        else
        {
            _offerSessionCounter = Constants.OFFER_SESSION;
            Debug.Log(string.Format("offer session: {0}/{1}", _offerSessionCounter, Constants.OFFER_SESSION));
            if (_firstOffer || _secondOffer || _vipOffer)
            {
                Debug.Log("offer already started");
            }
            else if (_isTimeReady)
            {
                TryStartOffers();
                Debug.Log("activate offer after 3 sessions");
            }
            else
            {
                Debug.Log("not ready for next action");
            }
        }

        // A separate games counter climbs by one per call and wraps to zero on the call after it
        // reaches OFFER_GAMES_COUNT. With a limit of 3 it runs 1, 2, 3, 0, 1.
        if (_offerGamesCount < Constants.OFFER_GAMES_COUNT)
        {
            _offerGamesCount++;
        }
        else
        {
            _offerGamesCount = 0;
        }
        Debug.Log(string.Format("offers games count: " + _offerGamesCount));
    }
    /// <summary>
    /// Check, last offer was ready or not
    /// </summary>
    /// <returns></returns>
    private static bool IsLastOfferReady()
    {
        // With no recorded offer purchase, the next offer is allowed at once.
        if (string.IsNullOrEmpty(_userData.LastOfferPurchaseTime))
        {
            return true;
        }
        // DateTime.Parse follows the current culture and throws FormatException on a malformed
        // stamp; nothing here catches it.
        DateTime prevTime = DateTime.Parse(_userData.LastOfferPurchaseTime);
        TimeSpan span = DateTime.Now - prevTime;

        double hours = span.TotalHours;
        // Ready only when strictly more than 24 hours have passed. Example: 23.5 hours returns
        // false and logs the span.
        if (hours > 0 && hours > 24)
        {
            return true;
        }

        Debug.Log(string.Format("Last offer purchased {0} h later", span.TotalHours));

        return false;
    }
    /// <summary>
    /// Increase offer timer
    /// </summary>
    public static void IncreaseOfferTimer()
    {
        if (_firstOffer || _secondOffer || _vipOffer)
        {
            // The offer timer counts one unit per call up to 3600. After that every call
            // re-notifies listeners, since CalculateTimeOffer does nothing.
            if (_offerTimer < Constants.MAX_OFFER_TIMER)
            {
                _offerTimer++;
            }
            else
            {
                CalculateTimeOffer();
                FireOnOffersStatusChanges();
            }
        }
    }
    /// <summary>
    /// Call, then offer purchased
    /// </summary>
    private static void ReportOfferPurchsed()
    {
        // Clears every tier, which stops IncreaseOfferTimer counting, and stamps the purchase time
        // that IsLastOfferReady compares against. Its only caller, ReportPurchaseForAction, saves
        // the record afterwards.
        _firstOffer = false;
        _secondOffer = false;
        _vipOffer = false;
        _userData.LastOfferPurchaseTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");

        CalculateTimeOffer();
        Debug.Log("reset actions after purchase");
        FireOnOffersStatusChanges();
    }
    /// <summary>
    /// Check, if game can shod offer popup
    /// </summary>
    /// <returns></returns>
    public static bool IsCanShowOfferWindow()
    {
        // True only while _offerGamesCount sits exactly at the limit, which lasts until the next
        // IncreaseOfferSessionCounter call wraps it to zero.
        return _offerGamesCount == Constants.OFFER_GAMES_COUNT;
    }

    #endregion

    #region Parents day

    public static bool IsCanShowParentsDay()
    {
        return _userData.CanShowParentsDay;
    }
    public static void ResetParentsDay()
    {
        // Starts a fresh cycle: the stamp drives GetParentsDayTime, and the flag makes the window
        // showable at once.
        _userData.ParentsDayTimeStart = DateTime.Now;
        _userData.CanShowParentsDay = true;
        WriteUserData();
    }
    private static void UpdateParentsDayTimer()
    {
        // DateTime.MinValue marks a cycle that was never started, so nothing toggles until
        // ResetParentsDay writes a stamp. Once the elapsed seconds exceed 345600 - 2, the stamp
        // restarts and the flag flips, so shown and hidden phases alternate with equal lengths.
        if (_userData.ParentsDayTimeStart != DateTime.MinValue && GetParentsDayTime() > 345600 - 2)
        {
            _userData.ParentsDayTimeStart = DateTime.Now;
            _userData.CanShowParentsDay = !_userData.CanShowParentsDay;
            WriteUserData();
        }
    }

    #endregion

    #region Timers
    public static void IncreaseTimers()
    {
        // The offer timer advances first, then OnTimersChanged listeners run, and only after that
        // can the parents-day phase flip and save.
        IncreaseOfferTimer();

        if (OnTimersChanged != null)
        {
            OnTimersChanged();
        }
        UpdateParentsDayTimer();
    }
    #endregion

    #region Parents day

    /// <summary>
    /// Returns the seconds since the cycle start, or 0 when no cycle was started. A clock set back
    /// before the stamp gives a negative value.
    /// </summary>
    public static float GetParentsDayTime()
    {
        if (_userData.ParentsDayTimeStart != DateTime.MinValue)
        {
            TimeSpan span = DateTime.Now - _userData.ParentsDayTimeStart;
            return (float)span.TotalSeconds;
        }
        return 0;
    }
    public static DateTime GetParentsDayTimeStart()
    {
        return _userData.ParentsDayTimeStart;
    }
    public static bool GetIsCanShowParentsDayTime()
    {
        return _userData.CanShowParentsDay;
    }
    /// <summary>
    /// Changes memory only; the value is saved by the next WriteUserData call.
    /// </summary>
    public static void SetIsCanShowParentsDayTime(bool value)
    {
        _userData.CanShowParentsDay = value;
    }
    /// <summary>
    /// The daily show count is not saved here either; it reaches storage with the next write of the
    /// record.
    /// </summary>
    public static void AddDayShowsParentsWindow()
    {
        _userData.DayShowsCountParentsDay++;
    }
    public static void ResetDayShowsParentsWindow()
    {
        _userData.DayShowsCountParentsDay = 0;
    }
    public static int getDayShowsParentsWindow()
    {
        return _userData.DayShowsCountParentsDay;
    }

    #endregion

    #region Unlimited
    /// <summary>
    /// Check, is unlimited enabled
    /// </summary>
    /// <returns></returns>
	public static bool GetUnlimitedState()
	{
		return _isUnlimitedEnabled;
	}
    /// <summary>
    /// Get unlimited time in seconds
    /// </summary>
    /// <returns></returns>
	public static int GetUnlimitedTime()
	{
		// This is the number of seconds already spent inside the unlimited window, not the time
		// left. CalculateLives sets it from the purchase stamp, and IncreaseTimer adds one per
		// call.
		return _unlimitedTime;
	}
    /// <summary>
    /// Get current lives count
    /// </summary>
    /// <returns></returns>
    public static int GetLives()
    {
        // Unlike most accessors here, this one tolerates an unloaded record and reports 0.
        if (_userData != null)
            return _userData.Lives;
        return 0;
    }
    /// <summary>
    /// Get fake lives (start lives)
    /// </summary>
    /// <returns></returns>
    public static int GetFakeLives()
    {
        // Returns the lives count from the start of the current battle as kept by StartBattle, not
        // the stored count.
        return _fakeLives;
    }
    /// <summary>
    /// Get opened last level
    /// </summary>
    /// <returns></returns>
    public static OpenedLevelData GetOpenedLevel()
    {
        // Finds the furthest playable level. It walks every opened season in order, and for each
        // level with a non-zero score it points at the following level. When the season is
        // finished and the next season is opened, it points at that season's first level instead.
        // Later hits overwrite earlier ones, so the last scored level decides. Example: season 0
        // with levels 0 to 4 scored gives season 0, level 5.
        OpenedLevelData openedData = new OpenedLevelData();
        int seasonOpenedLevel = 0;
        int openedSeason = 0;

        // With no score on the very first level the result stays at season 0, level 0, and every
        // Conches entry keeps its default.
        if (_userData.Seasons[0].Levels[0].Score == 0)
        {
        }
        else
        {
            for (int t = 0; t < _userData.Seasons.Length; t++)
            {
                if (_userData.Seasons[t].IsOpened)
                {
                    // Counts scored levels in this season and allows gaps. Example: levels 0 and 2
                    // scored give a count of 2.
                    int conchesOpened = 0;
                    for (int i = 0; i < _userData.Seasons[t].Levels.Length; i++)
                    {
                        if (_userData.Seasons[t].Levels[i].Score != 0)
                        {
                            int next = i + 1;
                            if (next < (_userData.Seasons[t].Levels.Length))
                            {
                                seasonOpenedLevel = next;
                                openedSeason = t;
                            }
                            else
                            {
                                int nextSeason = t + 1;

                                if (nextSeason < _userData.Seasons.Length)
                                {
                                    if (_userData.Seasons[nextSeason].IsOpened)
                                    {
                                        seasonOpenedLevel = 0;
                                        openedSeason = nextSeason;
                                    }
                                    else
                                    {
                                        // The last level of a season stays the target when the
                                        // next season is locked or when it is the final season.
                                        seasonOpenedLevel = i;
                                        openedSeason = t;
                                    }
                                }
                                else
                                {
                                    seasonOpenedLevel = i;
                                    openedSeason = t;
                                }
                            }
                            conchesOpened++;
                        }
                    }
                    // Conches is indexed by season, so its length must cover Seasons.Length or
                    // this assignment throws.
                    openedData.Conches[t] =  conchesOpened;
                }
            }
        }
        openedData.OpenedLevel = seasonOpenedLevel;
        openedData.OpenedSeason = openedSeason;
        // Every call also stores the result in AnalyticsSender.OLevelData, including the call made
        // from GetCrossPromoData.
        AnalyticsSender.OLevelData = openedData;
        return openedData;
    }
    /// <summary>
    /// Get season number by level
    /// </summary>
    /// <param name="levelNumber"></param>
    /// <returns></returns>
    public static int GetSeasonNumberFromLevel(int levelNumber)
    {
        // Integer division with zero-based numbering: levels 0 to MAX_LEVEL_IN_SEASON - 1 map to
        // season 0, the next block to season 1, and so on.
        return levelNumber / Constants.MAX_LEVEL_IN_SEASON;
    }
    /// <summary>
    /// Set season opened for current user
    /// </summary>
    /// <param name="season"></param>
    /// <returns></returns>
	public static bool IsSeasonOpened(int season)
	{
		// The season array is indexed directly, so an out-of-range season throws
		// IndexOutOfRangeException.
		return _userData.Seasons[season].IsOpened;
    }
    /// <summary>
    /// Get stars count per level
    /// </summary>
    /// <param name="season"></param>
    /// <param name="level"></param>
    /// <returns></returns>
	public static int GetStarsForLevel(int season, int level)
	{
		return _userData.Seasons[season].Levels[level].Stars;
    }
    /// <summary>
    /// Get stars per season
    /// </summary>
    /// <param name="season"></param>
    /// <returns></returns>
    public static int GetStarsForSeason(int season)
    {
        int totalStars = 0;

        // An unloaded record gives 0, but an invalid season index still throws further down.
        if (_userData == null)
            return 0;

        for (int i = 0; i < _userData.Seasons[season].Levels.Length; i++)
        {
            // Adds only positive star counts, so a stored negative value cannot lower the season
            // total.
            if (_userData.Seasons[season].Levels[i].Stars > 0)
            {
                totalStars += _userData.Seasons[season].Levels[i].Stars;
            }
        }

        return totalStars;
    }
    /// <summary>
    /// Check, was level played before
    /// </summary>
    /// <param name="season"></param>
    /// <param name="level"></param>
    /// <returns></returns>
	public static bool IsLevelPlayedBefore(int season, int level)
	{
		// A level counts as played once NormalAttempts, which IncreaseAttempts raises, is above
		// zero. A win through EndBattle does not change it.
		return _userData.Seasons[season].Levels[level].NormalAttempts > 0;
    }
    /// <summary>
    /// Get attempts counter
    /// </summary>
    /// <param name="season"></param>
    /// <param name="level"></param>
    /// <returns></returns>
	public static int GetLevelAttempt(int season, int level)
	{
        return _userData.Seasons[season].Levels[level].NormalAttempts;
	}
    /// <summary>
    /// Is level passed
    /// </summary>
    /// <param name="season"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static bool IsLevelPassed(int season, int level)
    {
        // Only the season index is bounds-checked: a season past the end gives false, while a
        // level index outside the season still throws. A level counts as passed when it has at
        // least one star, whatever its score.
        if(season<_userData.Seasons.Length)
        {
            return _userData.Seasons[season].Levels[level].Stars > 0;
        }
        return false;

    }
    /// <summary>
    /// Get score per level
    /// </summary>
    /// <param name="season"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int GetScoreForLevel(int season, int level)
    {
        return _userData.Seasons[season].Levels[level].Score;
	}
    /// <summary>
    /// Get state of bag
    /// </summary>
    /// <param name="season"></param>
    /// <param name="bagIndex"></param>
    /// <returns></returns>
    public static bool GetBagState(int season, int bagIndex)
    {
        // EndBattle, OpenBagsAfterLoad and Cheat set these flags once the season's stars reach the
        // bag's threshold.
        return _userData.Seasons[season].OpenedBags[bagIndex];
    }
    /// <summary>
    /// Get required stars for bag
    /// </summary>
    /// <param name="bagIndex"></param>
    /// <returns></returns>
    public static int GetStarsForBag(int bagIndex)
    {
        // Thresholds grow linearly: bag 0 needs STARS_PER_BAG stars, and bag 2 needs three times
        // that.
        return (bagIndex + 1) * Constants.STARS_PER_BAG;
    }
    /// <summary>
    /// Get total coins count
    /// </summary>
    /// <returns></returns>
    public static int GetCoins()
    {
        if (_userData != null)
            return _userData.Coins;
        return 0;
    }
    /// <summary>
    /// Get bonus from user inventory
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static int GetBonus(BonusTypes type)
    {
        // The switch is the whole body of the if, so an unloaded record falls through to the final
        // return 0. Types other than the three mapped ones also give 0.
        if(_userData != null)
        switch (type)
        {
            case BonusTypes.LineVertical:
                return _userData.Plow;
            case BonusTypes.SingleTile:
                return _userData.Pitchfork;
            case BonusTypes.Mixer:
                return _userData.Tornados;

            default:
                return 0;
        }
        return 0;
    }
    /// <summary>
    /// User bonus with coins
    /// </summary>
    /// <param name="type"></param>
    public static void UseBonusWithCoins(BonusTypes type)
    {
        // Deducts the price without a balance check, so coins can go negative unless CheckCoins
        // was tested first. The spend is also added to the bonuses-for-coins tally.
        int price = GetBonusPrice(type);
        _userData.Coins -= price;
        BonusesForCoinsUpdateCoins(price);

        WriteUserData();
        FireOnCoinsChangedEvent();
    }
    /// <summary>
    /// Get bonus price by type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static int GetBonusPrice(BonusTypes type)
    {
        // SingleTile uses the HOOP price and LineVertical the DOLPHIN price; any unmapped type
        // costs 0.
        switch (type)
        {
            case BonusTypes.SingleTile:
                return Constants.BONUS_PRICE_HOOP;
            case BonusTypes.LineVertical:
                return Constants.BONUS_PRICE_DOLPHIN;
            case BonusTypes.Mixer:
                return Constants.BONUS_PRICE_TORNADO;
        }
        return 0;
    }
    /// <summary>
    /// Consume bonus
    /// </summary>
    /// <param name="type"></param>
    public static void UseBonus(BonusTypes type)
    {
        // A count never drops below zero. An empty slot leaves the count unchanged, but the record
        // is still saved.
        switch (type)
        {
            case BonusTypes.LineVertical:
                if (_userData.Plow > 0)
                    _userData.Plow--;
                break;
            case BonusTypes.SingleTile:
                if (_userData.Pitchfork > 0)
                    _userData.Pitchfork--;
                break;
            case BonusTypes.Mixer:
                if (_userData.Tornados > 0)
                    _userData.Tornados--;
                break;
        }

        WriteUserData();
    }
    /// <summary>
    /// Buy package for coins
    /// </summary>
    /// <param name="type"></param>
    public static void BuyBonusPackage(BonusPackageType type)
    {
        // Each package adds itemsCount of two different bonus types. The initial values and the
        // default case both match Package3, so an unknown package is treated as Package3. Example:
        // Package2 adds itemsCount Tornados and itemsCount Pitchforks.
        int price = 0;
        int itemsCount = 0;
        BonusTypes firstBonus = BonusTypes.LineVertical;
        BonusTypes secondBonus = BonusTypes.SingleTile;
        switch (type)
        {
            case BonusPackageType.Package1:
                price = Constants.PACKAGE_1;
                itemsCount = Constants.PACKAGE_1_SIZE;
                firstBonus = BonusTypes.LineVertical;
                secondBonus = BonusTypes.SingleTile;
                break;
            case BonusPackageType.Package2:
                price = Constants.PACKAGE_2;
                itemsCount = Constants.PACKAGE_2_SIZE;
                firstBonus = BonusTypes.Mixer;
                secondBonus = BonusTypes.SingleTile;
                break;
            case BonusPackageType.Package3:
                price = Constants.PACKAGE_3;
                itemsCount = Constants.PACKAGE_3_SIZE;
                firstBonus = BonusTypes.Mixer;
                secondBonus = BonusTypes.LineVertical;
                break;
            default:
                price = Constants.PACKAGE_3;
                itemsCount = Constants.PACKAGE_3_SIZE;
                firstBonus = BonusTypes.Mixer;
                secondBonus = BonusTypes.LineVertical;
                break;
        }

        // LineVertical fills Plow, SingleTile fills Pitchfork and Mixer fills Tornados, the same
        // mapping that GetBonus reads.
        switch (firstBonus)
        {
            case BonusTypes.LineVertical: _userData.Plow += itemsCount; break;
            case BonusTypes.SingleTile: _userData.Pitchfork += itemsCount; break;
            case BonusTypes.Mixer: _userData.Tornados += itemsCount; break;
        }
        switch (secondBonus)
        {
            case BonusTypes.LineVertical: _userData.Plow += itemsCount; break;
            case BonusTypes.SingleTile: _userData.Pitchfork += itemsCount; break;
            case BonusTypes.Mixer: _userData.Tornados += itemsCount; break;
        }
        // The price is deducted without a balance check. Here the event fires before the save, the
        // reverse of UseBonusWithCoins.
        _userData.Coins -= price;
        BonusesForCoinsUpdateCoins(price);
        FireOnCoinsChangedEvent();

        WriteUserData();
    }

    /// <summary>
    /// Uses the same price table as BuyBonusPackage, including the Package3 fallback for unknown
    /// packages.
    /// </summary>
    public static int GetBonusPackagePrice(BonusPackageType type)
    {
        int price = 0;
        switch (type)
        {
            case BonusPackageType.Package1:
                price = Constants.PACKAGE_1;
                break;
            case BonusPackageType.Package2:
                price = Constants.PACKAGE_2;
                break;
            case BonusPackageType.Package3:
                price = Constants.PACKAGE_3;
                break;
            default:
                price = Constants.PACKAGE_3;
                break;
        }

        return price;

    }

    /// <summary>
    /// buy move
    /// </summary>
    public static void BuyMoves(int currentPrice)
    {
        // Charges a price chosen by the caller, with no balance check, then counts it toward the
        // bonuses-for-coins tally.
        _userData.Coins -= currentPrice;
        BonusesForCoinsUpdateCoins(currentPrice);

        WriteUserData();
        FireOnCoinsChangedEvent();
    }
    /// <summary>
    /// for moves buy
    /// </summary>
    public static void AddMoves(int currentPrice)
    {
        // Counts the price toward the bonuses-for-coins tally without deducting any coins, then
        // saves and notifies.
        BonusesForCoinsUpdateCoins(currentPrice);
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Restore all lives
    /// </summary>
    public static void RestoreLives()
    {
        // Refills to 5 for 300 coins. CalculateLives saves before the coins are deducted, so the
        // deduction is saved after it.
        _userData.Lives = Constants.MAX_LIVES;

        CalculateLives();

        _userData.Coins -= Constants.LIVES_PRICE;
        BonusesForCoinsUpdateCoins(Constants.LIVES_PRICE);
        WriteUserData();
        FireOnCoinsChangedEvent();
    }
    /// <summary>
    /// Restore one live
    /// </summary>
    public static void RestoreLive()
    {
        // Adds one life capped at MAX_LIVES. CalculateLives then refreshes the regeneration state
        // and does the save.
        _userData.Lives ++;
        if(_userData.Lives>Constants.MAX_LIVES)
        {
            _userData.Lives = Constants.MAX_LIVES;
        }
        CalculateLives();
    }
    /// <summary>
    /// Check, user has enough coins
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    public static bool CheckCoins(int price)
    {
        // A balance equal to the price counts as enough.
        return _userData.Coins >= price;
    }
    /// <summary>
    /// Check, user has enough bonuses
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool CheckBonus(BonusTypes type)
    {
        switch (type)
        {
            case BonusTypes.LineVertical: return _userData.Plow > 0;
            case BonusTypes.SingleTile: return _userData.Pitchfork > 0;
            case BonusTypes.Mixer: return _userData.Tornados > 0;
        }
        return false;
    }
    /// <summary>
    /// Load user data from Player prefs
    /// </summary>
    public static void LoadUserData()
    {
        // Order matters: the record must exist before bags are rebuilt. CalculateEverydayGift does
        // not save on its own, so the following CalculateCrossPromo and CalculateLives writes
        // store its changes too.
        _userData = PlayerPrefsSaver.ReadUserData();
        OpenBagsAfterLoad();

        CalculateEverydayGift();
        CalculateCrossPromo();
        CalculateLives();
        CalculateTimeOffer();

    }
    /// <summary>
    /// Open bags, afer merged with cloud
    /// </summary>
    private static void OpenBagsAfterLoad()
    {
        // Rebuilds bag flags from stored stars and only ever sets flags; unlike EndBattle, it
        // grants no coins. Example: with a STARS_PER_BAG of 10 and 25 season stars, bags 0 and 1
        // open.
        for (int t = 0; t < _userData.Seasons.Length; t++)
        {
            int totalStars = 0;
            for (int i = 0; i < _userData.Seasons[t].Levels.Length; i++)
            {
                totalStars += _userData.Seasons[t].Levels[i].Stars;
            }

            for (int i = 0; i < _userData.Seasons[t].OpenedBags.Length; i++)
            {
                int bagStars = Constants.STARS_PER_BAG * (i + 1);
                if (totalStars >= bagStars)
                {
                    _userData.Seasons[t].OpenedBags[i] = true;
                }
            }
        }
    }
    /// <summary>
    /// Merge with old data
    /// </summary>
    /// <param name="oldData"></param>
    public static void MergeWithOldData(DataMerger dataMerger, OldDataModel.RootObject oldData)
    {
        // DataMerger writes into the live _userData and Options objects. Bags are rebuilt from the
        // merged stars before both stores are saved.
        dataMerger.MergeOldDataWithUserData(oldData, _userData);
        dataMerger.MergeOldDataWithOptionsData(oldData, Options);
        OpenBagsAfterLoad();
        WriteUserData();
        SaveOptions();
    }
    /// <summary>
    /// Writes the whole record, so every caller also saves any pending in-memory changes made
    /// elsewhere.
    /// </summary>
    public static void WriteUserData()
    {
        PlayerPrefsSaver.WriteUserData(_userData);
    }
    /// <summary>
    /// Refresh level data;
    /// </summary>
    public static EndBattleResult EndBattle(LevelEndData data)
    {
        // A loss returns an empty result and leaves the record untouched.
        EndBattleResult result = new EndBattleResult();

        if (data.IsWin)
        {

            result.levelWinData = data;
            // Winning the first level also marks the normal-mode tutorial done, and that call
            // saves immediately.
            if (data.Season == 0 && data.LevelNumber == 0)
                ReportNormalModeTutorialComplete();

            // A stored score of zero means this is the first clear. The best score is only updated
            // further down, so this check must stay above that update.
            if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Score == 0)
            {
                result.IsFirstWin = true;
                // A first clear of level index 19 in any season flags a collection item.
                if (data.LevelNumber == 19) //ingame collections on
                {
                    result.ItemInCollection = true;
                }
            }

            int nextLevelNumber = data.LevelNumber + 1;
            int nextSeason = data.Season + 1;

            // IsNewLevel and IsNewSeason both test whether the following level was never scored.
            // At most one of them can be set, depending on whether this was the season's last
            // level.
            if (nextLevelNumber < _userData.Seasons[data.Season].Levels.Length)
            {
                if (_userData.Seasons[data.Season].Levels[nextLevelNumber].Score == 0)
                {
                    result.IsNewLevel = true;
                }
            }
            else
            {
                if (nextSeason < _userData.Seasons.Length && _userData.Seasons[nextSeason].Levels[0].Score == 0)
                {
                    result.IsNewSeason = true;
                }
            }

            // For the final season nextSeason is out of range, so IsNextSeasonLocked keeps its
            // default.
            if (nextSeason < (_userData.Seasons.Length))
            {
                result.IsNextSeasonLocked = !_userData.Seasons[nextSeason].IsOpened;
            }
            // Stars and score are kept as best values, so a weaker replay changes neither.
            if (data.Stars > _userData.Seasons[data.Season].Levels[data.LevelNumber].Stars)
                _userData.Seasons[data.Season].Levels[data.LevelNumber].Stars = data.Stars;

            if (data.Points > _userData.Seasons[data.Season].Levels[data.LevelNumber].Score)
                _userData.Seasons[data.Season].Levels[data.LevelNumber].Score = data.Points;

            // Bag checks come after the stars update so that this win counts. Each newly reached
            // bag opens once and pays GetBagReward; example: bag 1 pays 300 coins.
            for (int i = 0; i < _userData.Seasons[data.Season].OpenedBags.Length; i++)
            {
                if (!_userData.Seasons[data.Season].OpenedBags[i])
                {
                    int bagStars = Constants.STARS_PER_BAG * (i + 1);
                    if (GetStarsForSeason(data.Season) >= bagStars)
                    {
                        result.BagOpened[i] = true;
                        _userData.Seasons[data.Season].OpenedBags[i] = true;
                        _userData.Coins += GetBagReward(i);
                    }
                }
            }

            // A win gives back one life, capped at MAX_LIVES, and one save then covers every
            // change above.
            if (_userData.Lives < Constants.MAX_LIVES)
            {
                _userData.Lives++;
            }

            WriteUserData();
        }

        return result;
    }
    /// <summary>
    /// Recalculate lives & session timer
    /// </summary>
	public static void CalculateLives()
	{
		bool isUnlimited = false;
		// Unlimited holds the purchase stamp. Lives are unlimited while the seconds since that
		// stamp are positive and below UNLIMITED_TIME, and _unlimitedTime receives the elapsed
		// seconds.
		if (!string.IsNullOrEmpty(_userData.Unlimited))
		{
			DateTime unlimitedTime = DateTime.Parse(_userData.Unlimited);
			TimeSpan span = DateTime.Now - unlimitedTime;

			if (span.TotalSeconds > 0 && span.TotalSeconds < Constants.UNLIMITED_TIME)
			{
				isUnlimited = true;
                _unlimitedTime = (int) span.TotalSeconds;
			}
		}

		_isUnlimitedEnabled = isUnlimited;

		// During unlimited time lives are held at the maximum, and the regeneration stamp is left
		// alone.
		if (isUnlimited)
		{
			_userData.Lives = Constants.MAX_LIVES;
		}
		else
		{
			// LiveTime marks when the current refill began, and one life is due per
			// LIVE_RESTORE_TIME seconds after it. Example: with a period of 1800 and 4000 seconds
			// elapsed, newLives is 2 and LiveTime moves forward 3600 seconds, leaving a 400-second
			// remainder.
			if (_userData.Lives < Constants.MAX_LIVES)
			{
				// LiveTime must hold a parseable stamp whenever lives are below the maximum, or
				// Parse throws. StartBattle writes it when a battle starts from full lives.
				DateTime previousTime = DateTime.Parse(_userData.LiveTime);
				TimeSpan span = DateTime.Now - previousTime;
                int newLives = (int) (span.TotalSeconds / Constants.LIVE_RESTORE_TIME);

				// A stamp in the future, for example after the clock was set back, is moved back
				// to now by adding the negative span, so the span becomes about zero.
				if (span.TotalSeconds<0)
				{
                    Debug.Log(previousTime);
					previousTime += span;
					_userData.LiveTime = previousTime.ToString("yyyy.MM.dd HH:mm:ss");
					span = DateTime.Now - previousTime;
                    Debug.Log(previousTime);
				}

				// offsetLives is clamped to 0..MAX_LIVES, so the stamp moves forward by at most
				// MAX_LIVES restore periods.
				if (span.TotalSeconds > Constants.LIVE_RESTORE_TIME)
				{
					int offsetLives = newLives;

					if (offsetLives < 0)
                        offsetLives = 0;

					if (offsetLives > Constants.MAX_LIVES)
                        offsetLives = Constants.MAX_LIVES;

					DateTime currentDate = previousTime.Add(new TimeSpan(0, 0, offsetLives * Constants.LIVE_RESTORE_TIME));
                    _userData.LiveTime = currentDate.ToString("yyyy.MM.dd HH:mm:ss");

					if (newLives > 0)
					{
						int result = _userData.Lives + newLives;
						// The in-memory start count rises by the same amount and is capped the
						// same way.
						int resultFake = _fakeLives + newLives;
						if (result > Constants.MAX_LIVES)
						{
							_userData.Lives = Constants.MAX_LIVES;
						}
						else
						{
							_userData.Lives = result;
						}
                        if (resultFake > Constants.MAX_LIVES)
                        {
                            _fakeLives = Constants.MAX_LIVES;
                        }
                        else
                        {
                            _fakeLives = resultFake;
                        }
                    }
                }

				// Below the maximum, _timer becomes the elapsed seconds modulo the whole periods
				// just granted, or the full span when none were granted. At full lives it is set
				// to one whole period.
				if (_userData.Lives < Constants.MAX_LIVES)
				{
					if (newLives > 0)
					{
						_timer = (float) span.TotalSeconds % (newLives * Constants.LIVE_RESTORE_TIME);
					}
					else
					{
						_timer = (float)span.TotalSeconds;
					}
				}
				else
				{
					_timer = Constants.LIVE_RESTORE_TIME;
				}
			}
			else
			{
				_timer = Constants.LIVE_RESTORE_TIME;
			}
		}

		// This method saves in every branch. RestoreLive and the Unlimited path of AddPurchase
		// depend on it to store their changes.
		WriteUserData();

    }
    /// <summary>
    /// Calculate everyday gift dat every day
    /// </summary>
    private static void CalculateEverydayGift()
    {
        // VisitTime is measured from midnight of the visit's calendar day. Past GIFT_MIN_MINUTES
        // the gift resets. If the span is still under GIFT_MAX_MINUTES the day index advances and
        // wraps to 0 at GIFT_DAYS; otherwise the streak restarts at 0.
        if (!string.IsNullOrEmpty(_userData.VisitTime))
        {
            DateTime visitTime = DateTime.Parse(_userData.VisitTime);
            DateTime startDay = new DateTime(visitTime.Year, visitTime.Month, visitTime.Day, 0, 0, 0);
            TimeSpan span = DateTime.Now - startDay;
            if (span.TotalMinutes > Constants.GIFT_MIN_MINUTES)
            {
                // Clearing GiftToken lets GetEverydayGiftData offer the gift again, and any unused
                // gift moves are dropped.
                _userData.GiftToken = false;
                _userData.ExtraMovesGift = 0;

                if (span.TotalMinutes < Constants.GIFT_MAX_MINUTES)
                {
                    if ((_userData.DayGift + 1) < Constants.GIFT_DAYS)
                    {
                        _userData.DayGift++;
                    }
                    else
                    {
                        _userData.DayGift = 0;
                    }
                }
                else
                {
                    _userData.DayGift = 0;
                }

                // The stamp is only renewed when the gift rolls over. This method never saves, so
                // it depends on a later WriteUserData call.
                _userData.VisitTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }
        else
        {
            // On first run the visit is only recorded, and the day index keeps its stored value.
            _userData.VisitTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        }
    }
    /// <summary>
    /// Calculate cross promo
    /// </summary>
    private static void CalculateCrossPromo()
    {
        // Both cross-promo tokens reset together once CROSSPROMO_MIN_MINUTES have passed since the
        // stamp, or at once when no stamp exists. The record is saved at the end in every case.
        if (!string.IsNullOrEmpty(_userData.CrossPromoTime))
        {
            DateTime visitTime = DateTime.Parse(_userData.CrossPromoTime);
            TimeSpan span = DateTime.Now - visitTime;
            if (span.TotalMinutes >= Constants.CROSSPROMO_MIN_MINUTES)
            {
                _userData.CrossPromoToken = false;
                _userData.CrossPromoGoodiesToken = false;
                _userData.CrossPromoTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }
        else
        {
            _userData.CrossPromoToken = false;
            _userData.CrossPromoGoodiesToken = false;
            _userData.CrossPromoTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        }
        WriteUserData();
    }
    /// <summary>
    /// Refresh data after unpause
    /// </summary>
    public static void RefreshDataAfterUnpause()
    {
        // Runs the same recalculation chain as LoadUserData, without reading storage, rebuilding
        // bags or recalculating offers.
        CalculateEverydayGift();
        CalculateCrossPromo();
        CalculateLives();
    }
    /// <summary>
    /// Start to play
    /// </summary>
    public static void StartBattle()
    {
        if (GetMakeAWordUnlimStatus() &&_userData.Lives < Constants.MAX_LIVES)
        {
            _userData.Lives = Constants.MAX_LIVES;
        }

        // With no lives left, only the recalculation below runs. Otherwise the count before
        // spending is kept in _fakeLives, and a life is spent unless the unlimited status is on.
        if (_userData.Lives > 0)
        {
            _fakeLives = _userData.Lives;
			// A start from full lives begins the regeneration clock now. Below the maximum the
			// running clock is kept, so pending progress is not lost.
			if (_userData.Lives == Constants.MAX_LIVES)
			{
				_userData.LiveTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
			}

            // The try is counted for analytics before the life is taken.
            AppController.GetAnalyticsSender().IncreaseNormalModeTriesCount();
			if (!GetMakeAWordUnlimStatus())
			{
				_userData.Lives--;
			}
        }



		// Runs even when no life was spent, so the clock and _timer are refreshed and the record
		// is saved.
		CalculateLives();
    }
	/// <summary>
	/// Increase attempts for level
	/// </summary>
	public static void IncreaseAttempts()
	{
		// Uses the controller's current season and level and does not save; the count reaches
		// storage with the next WriteUserData.
		AppController controller = AppController.GetInstance();
		_userData.Seasons[controller.currentSeason].Levels[controller.currentLevel].NormalAttempts++;
	}
    /// <summary>
    /// Get session timer
    /// </summary>
    /// <returns></returns>
	public static float GetTimer()
	{
		return _timer;
	}
    /// <summary>
    /// Get time span from last time (for life timer in popupWindow)
    /// </summary>
    /// <returns></returns>
	public static float GetLiveTimeSpan()
	{
		// Seconds until lives are full: the missing lives times the restore period, minus the time
		// since LiveTime. Example: 2 missing, an 1800-second period and 500 seconds elapsed give
		// 3100. An empty LiveTime makes Parse throw.
		DateTime previousTime = DateTime.Parse(_userData.LiveTime);
		TimeSpan span = DateTime.Now - previousTime;
		float currentTime = (float) span.TotalSeconds;
        return ((Constants.MAX_LIVES - _userData.Lives) * Constants.LIVE_RESTORE_TIME) - currentTime;
	}
    /// <summary>
    /// Increase inner session timer
    /// </summary>
    public static void IncreaseTimer()
	{
		// Each call advances the life timer by one, and the unlimited counter only while unlimited
		// is active.
		_timer++;
		if (_isUnlimitedEnabled)
		{
			_unlimitedTime++;
		}
    }

    /// <summary>
    /// Call, when press coins cheat 
    /// </summary>
    public static void CoinsCheat()
    {
        // Adds coins in memory only, with no save and no OnCoinsChanged event.
        _userData.Coins += 150000;
    }
    /// <summary>
    /// Спишет бабки за 10 ходов сейчас
    /// </summary>
    public static bool TryToConsumeCoinsForTenMoves()
    {
        // Deducts only when the player can afford it, and neither saves nor fires OnCoinsChanged
        // itself.
        if (_userData.Coins >= Constants.COINS_TEN_MOVES)
        {
            _userData.Coins -= Constants.COINS_TEN_MOVES;
            BonusesForCoinsUpdateCoins(Constants.COINS_TEN_MOVES);
            return true;
        }
        return false;
    }
    //за взятку была ли попытка
    public static bool TryToConsumeBribeForExplosives()
    {
        // The price grows linearly with bribeExplosiveTimes: a count of 1 costs the base, and each
        // further count adds one iteration step, while a count of 0 gives base minus one step. The
        // price is stored in priceOfExplosivesAttempt even when the player cannot pay.
        int price = Constants.COINS_BRIBE_BOMB + (bribeExplosiveTimes - 1) * Constants.COINS_BRIBE_BOMB_ITERATION;
        priceOfExplosivesAttempt = price;
        if (_userData.Coins >= price)
        {
            _userData.Coins -= price;
            BonusesForCoinsUpdateCoins(price);
            return true;
        }

        return false;
    }
    //за взятку была попытка
    public static bool TryToConsumeBribeForSnails()
    {
        // Same pricing rule as the explosives bribe, using the snail constants and
        // bribeSnailsTimes.
        int price = Constants.COINS_BRIBE_SNAIL + (bribeSnailsTimes - 1) * Constants.COINS_BRIBE_SNAIL_ITERATION;
        priceOfSnailAttempt = price;
        if (_userData.Coins >= price)
        {
            _userData.Coins -= price;
            BonusesForCoinsUpdateCoins(price);
            return true;
        }

        return false;
    }


    /// <summary>
    /// Unlock all levels
    /// </summary>
	public static void Cheat()
	{
        // Starts from a wiped season array, then fills levels in season order, stopping after 1760
        // levels in total or when the seasons run out. Every season it touches is opened.
        ResetProgress();
		_userData.Lives = Constants.MAX_LIVES;

        int amount = 1760;
        int k = 0;

        for (int t = 0; t < _userData.Seasons.Length; t++)
        {
            for (int i = 0; i < _userData.Seasons[t].Levels.Length; i++)
            {
                _userData.Seasons[t].Levels[i].Stars = 2;
                _userData.Seasons[t].Levels[i].Score = 27700;
                k++;
                _userData.Seasons[t].IsOpened = true;
                if (k >= amount)
                    break;
            }
            if (k >= amount)
                break;
        }

        // Bags are rebuilt from the stars just written, with no coin rewards.
        for (int t = 0; t < _userData.Seasons.Length; t++)
        {
            for (int i = 0; i < _userData.Seasons[t].OpenedBags.Length; i++)
            {
                if (GetStarsForSeason(t) >= ((i + 1) * Constants.STARS_PER_BAG))
                {
                    _userData.Seasons[t].OpenedBags[i] = true;
                }
            }
        }


        WriteUserData();
    }

    /// <summary>
    /// Purchase imitation. Set purhased item to progress
    /// </summary>
    /// <param name="type"></param>
    public static void AddPurchase(PurchaseType type)
    {
        Debug.Log(type.ToString()+ " purchased");

        // Unknown types fall back to 600 coins in GetCoinsFromPurchaseType.
        int coins = GetCoinsFromPurchaseType(type);
        // Unlimited stores only a start stamp, and the coin amount is unused for it.
        // CalculateLives both applies the lives and saves.
        if (type == PurchaseType.Unlimited)
        {
            _userData.Unlimited = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            CalculateLives();
        }
        else
        {
            _userData.Coins += coins;
            WriteUserData();
            FireOnCoinsChangedEvent();
        }
    }

    /// <summary>
    /// Adds AUTH_REWARD on each call, then saves and notifies listeners.
    /// </summary>
    public static void OnSucessLoginedFirstTime()
    {
        _userData.Coins += Constants.AUTH_REWARD;
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// GiveAdReward grants by expectedVideoResult, so it must be set before the ad completes.
    /// </summary>
    public static AdRewardResults expectedVideoResult;
    public static AdRewardResults videoResult;
    /// <summary>
    /// Callback run for the Moves reward. It must be assigned before that case runs, or the
    /// invocation throws NullReferenceException.
    /// </summary>
    public static Action reward;
    public static bool movesForVideoObtained;
    public static void GiveAdReward(int adCounter)
    {
        // Grants by the expected result: coins with an analytics event, one life plus the daily
        // ad-life stamp, or the moves callback. Any other result grants nothing.
        switch (expectedVideoResult)
        {
            case AdRewardResults.Coins:
                SendAdAwardData(adCounter);
                _userData.Coins += Constants.AD_REWARD;
                WriteUserData();
                FireOnCoinsChangedEvent();
                break;
            case AdRewardResults.Lives:
                SendVideoGiftLivesData();
                // RestoreLive saves through CalculateLives, and ConsumeDailyLifeForVideoAttempt
                // also saves.
                RestoreLive();
                ConsumeDailyLifeForVideoAttempt();
                WriteUserData();
                break;
            case AdRewardResults.Moves:
                SendVideoGiftMovesData();
                reward();
                break;
        }
    }

    /// <summary>
    /// показывать ли видос за 3 мувза
    /// </summary>
    /// <returns></returns>
    public static bool CanShowVideoForMoves()
    {
        // Needs a ready ad and a network connection. Then every AD_REPLAYS_FOR_MOVES-th replay of
        // the same level qualifies, skipping a count of 1. Example: with a step of 3, replays 3, 6
        // and 9 qualify.
        if (AdHelper.IsAdReady() && Application.internetReachability != NetworkReachability.NotReachable)
        {
            return sameLevelPlayedTimes > 1 && (sameLevelPlayedTimes % Constants.AD_REPLAYS_FOR_MOVES == 0);
        }
        return false;
    }
    /// <summary>
    /// показывать ли видос за попытку
    /// </summary>
    /// <returns></returns>
    public static bool CanShowVideoForLife()
    {
        // Allows one ad life per day: the result is true once a full day has passed since
        // AdDailyLifeForVideo. A missing or unreadable stamp is replaced with one two days old, so
        // the ad is offered; that stamp is saved by a later write.
        DateTime lastTimeForAd;
        bool result = false;
        if (AdHelper.IsAdReady() && Application.internetReachability != NetworkReachability.NotReachable)
        {
            try
            {
                lastTimeForAd = DateTime.Parse(_userData.AdDailyLifeForVideo);
            }
            catch
            {
                Debug.Log("FormatException DailyLifeForVideo");
                lastTimeForAd = DateTime.Now.AddDays(-2);
                _userData.AdDailyLifeForVideo = lastTimeForAd.ToString("yyyy.MM.dd HH:mm:ss");
            }

            TimeSpan span = DateTime.Now - lastTimeForAd;
            if (span.TotalDays < 1)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        return result;
    }
    /// <summary>
    /// Consume daily life for video attempt 
    /// </summary>
    private static void ConsumeDailyLifeForVideoAttempt()
    {
        // Stamps the current time, which blocks CanShowVideoForLife for the next 24 hours.
        _userData.AdDailyLifeForVideo = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        WriteUserData();
    }

    /// <summary>
    /// Coin amounts per purchase type. Any type not listed, including Unlimited, falls back to 600.
    /// </summary>
    public static int GetCoinsFromPurchaseType(PurchaseType type)
    {
        switch (type)
        {
            // первый сет
            case PurchaseType.CoinsPackage1: return 600;
            case PurchaseType.CoinsPackage2: return 1200;
            case PurchaseType.CoinsPackage3: return 7800;
            case PurchaseType.CoinsPackage4: return 26000;

            //первый сет акции
            case PurchaseType.ActionFirst: return 2600;
            case PurchaseType.ActionSecond: return 4200;
            case PurchaseType.ActionVip: return 60000;
            case PurchaseType.Action39: return 8000;

            //второй сет
            case PurchaseType.CoinsPackage5: return 700;
            case PurchaseType.CoinsPackage6: return 3500;
            case PurchaseType.CoinsPackage7: return 10500;
            case PurchaseType.CoinsPackage8: return 25000;

            //второй сет акции
            case PurchaseType.Action3: return 700;
            case PurchaseType.Action4: return 3500;
            case PurchaseType.ActionVip2: return 25000;

            case PurchaseType.PlantTreeSale: return 6000;
            case PurchaseType.PlantTreeSaleBonus: return 7000;

            //Parents day
            case PurchaseType.ParentsDay3k: return 3500;
            case PurchaseType.ParentsDay12k: return 12000;
            default: return 600;
        }
    }

    #endregion

    #region Options
    /// <summary>
    /// Load options from PlayerPrefs
    /// </summary>
    public static void LoadOptions()
    {
        // Replaces Options with a freshly read object. This must run before MergeWithOldData or
        // SaveOptions use it.
        Options = PlayerPrefsSaver.ReadUserOptions();
    }
    /// <summary>
    /// Save options to player prefs
    /// </summary>
    public static void SaveOptions()
    {
        PlayerPrefsSaver.WriteUserOptions(Options);
    }
    #endregion

    #region Events related

    /// <summary>
    /// Fires, when coins count changes
    /// </summary>
    public static void FireOnCoinsChangedEvent()
    {
        // The null check avoids invoking an event that has no subscribers.
        if (OnCoinsChanged != null)
        {
            OnCoinsChanged();
        }
    }
    #endregion

    /// <summary>
    /// Получить следующий уровень
    /// </summary>
    public static NextLevelData GetNextLevel(int currentSeason, int currentLevel)
    {
        // Moves to the next level in the season, or else to the first level of the next season if
        // it is opened. When there is no next season, or it is locked, the current level is
        // returned with IsNextSeasonLocked set, and IsLastSeason tells the two cases apart.
        NextLevelData result = new NextLevelData();

        int nextLevelIndex = currentLevel + 1;

        if (nextLevelIndex < _userData.Seasons[currentSeason].Levels.Length)
        {
            result.NextLevel = nextLevelIndex;
            result.NextSeason = currentSeason;
        }
        else
        {
            int nextSeasonIndex = currentSeason + 1;
            result.IsLastSeason = nextSeasonIndex >= _userData.Seasons.Length;
            if (!result.IsLastSeason && _userData.Seasons[nextSeasonIndex].IsOpened)
            {
                result.NextLevel = 0;
                result.NextSeason = nextSeasonIndex;
            }
            else
            {
                result.NextLevel = currentLevel;
                result.NextSeason = currentSeason;
                result.IsNextSeasonLocked = true;
            }
        }
        return result;
    }
    /// <summary>
    /// Get bag reward
    /// </summary>
    /// <param name="bagIndex"></param>
    /// <returns></returns>
    public static int GetBagReward(int bagIndex)
    {
        // Coin reward per bag index, paid by EndBattle; any index above 3 pays nothing.
        switch (bagIndex)
        {
            case 0:
                return 150;
            case 1:
                return 300;
            case 2:
                return 600;
            case 3:
                return 1000;
            default:
                return 0;
        }
    }

    #region Activity bonus logic
    /// <summary>
    /// Get every day gift
    /// </summary>
    /// <returns></returns>
    public static int GetEverydayGiftData()
    {
        // -1 means today's gift was already taken; otherwise the current day index is returned for
        // ConsumeEveryDayGift.
        if (_userData.GiftToken)
        {
            return -1;
        }
        return _userData.DayGift; 
    }

    

    /// <summary>
    /// Get cross promo type
    /// </summary>
    /// <returns></returns>
    public static CrossPromoType GetCrossPromoData()
    {
        // Players before CROSSPROMO_MIN_LEVEL in the first season get nothing. Otherwise a random
        // 0 or 1 picks which promo is tried first, with the other as fallback, and None is
        // returned once both tokens are consumed.
        OpenedLevelData openedLevel = UserDataHolder.GetOpenedLevel();
        if (openedLevel.OpenedSeason <= 0 && openedLevel.OpenedLevel < Constants.CROSSPROMO_MIN_LEVEL)
        {
            return CrossPromoType.None;
        }

        int rand = UnityEngine.Random.Range(0, 2);
        Debug.Log("get cross promo: " + rand);
        if (rand == 0)
        {
            if (!_userData.CrossPromoToken)
            {
                return CrossPromoType.FunnyFarm;
            }
            else if (!_userData.CrossPromoGoodiesToken)
            {
                return CrossPromoType.Goodies;
            }
        }
        else
        {
            if (!_userData.CrossPromoGoodiesToken)
            {
                return CrossPromoType.Goodies;
            }
            else if (!_userData.CrossPromoToken)
            {
                return CrossPromoType.FunnyFarm;
            }
        }

        return CrossPromoType.None;
    }


    /// <summary>
    /// Get everyday gift
    /// </summary>
    /// <param name="giftDay"></param>
    public static RewardData ConsumeEveryDayGift(int giftDay)
    {
        RewardData resultRewardData = null;
        List<BonusRewardData> bonuses = null;
        // The gift is marked as taken before anything is granted, so an index outside 0..6 still
        // uses up the day and returns null.
        _userData.GiftToken = true;
        switch (giftDay)
        {
            case 0:
                _userData.Coins += Constants.DAILY_COINS_1;
                resultRewardData = new RewardData(Constants.DAILY_COINS_1);
                break;
            case 1:
                _userData.Coins += Constants.DAILY_COINS_2;
                resultRewardData = new RewardData(Constants.DAILY_COINS_2);
                break;
            case 2:
                // Day 2 stores extra moves for ConsumeEverydayGiftMoves and returns null reward
                // data.
                _userData.ExtraMovesGift = Constants.DAILY_STEPS;
                break;
            case 3:
                _userData.Coins += Constants.DAILY_COINS_3;
                resultRewardData = new RewardData(Constants.DAILY_COINS_3);
                break;
            case 4:
                _userData.Pitchfork++;
                bonuses = new List<BonusRewardData>() { new BonusRewardData(BonusTypes.SingleTile, Constants.DAILY_BONUS_SINGLE) };
                resultRewardData = new RewardData(bonuses);
                break;
            case 5:
                _userData.Coins += Constants.DAILY_COINS_4;
                resultRewardData = new RewardData(Constants.DAILY_COINS_4);
                break;
            case 6:
                _userData.Plow++;
                bonuses = new List<BonusRewardData>() { new BonusRewardData(BonusTypes.LineVertical, Constants.DAILY_BONUS_LINE) };
                resultRewardData = new RewardData(bonuses);
                break;
        }
        WriteUserData();
        FireOnCoinsChangedEvent();
        
        return resultRewardData;
    }
    /// <summary>
    /// Consume cross promo
    /// </summary>
    /// <param name="type"></param>
    public static void ConsumeCrossPromo(CrossPromoType type)
    {
        Debug.Log("Consume cross promo: " + type.ToString());
        switch (type)
        {
            // A set token hides that promo until CalculateCrossPromo resets both tokens.
            case CrossPromoType.FunnyFarm:
                _userData.CrossPromoToken = true;
                break;
            case CrossPromoType.Goodies:
                _userData.CrossPromoGoodiesToken = true;
                break;
        }

        WriteUserData();
    }
    /// <summary>
    /// Consume everyday gift moves for level
    /// </summary>
    /// <returns></returns>
    public static int ConsumeEverydayGiftMoves()
    {
        // Hands out the stored moves once and clears them; returns 0 when none are stored.
        if (_userData.ExtraMovesGift > 0)
        {
            int result = _userData.ExtraMovesGift;
            _userData.ExtraMovesGift = 0;
            WriteUserData();
            return result;
        }
        return 0;
    }


    #endregion

    /// <summary>
    /// выдать вкусности за сезон(открыть)
    /// </summary>
    public static void OpenSeason(int season)
    {
        // Season index 1 opens for free. Any other index charges SEASON_PRICE with no balance
        // check, and that spend counts toward the bonuses-for-coins tally.
        _userData.Seasons[season].IsOpened = true;
        if(season != 1)
        {
            _userData.Coins -= Constants.SEASON_PRICE;
            BonusesForCoinsUpdateCoins(Constants.SEASON_PRICE);
        }
        FireOnCoinsChangedEvent();

        WriteUserData();
    }

    /// <summary>
    /// Report purchase for actions, or purchases with actions ids;
    /// </summary>
    public static void ReportPurchaseForAction(float price, PurchaseType type)
    {
        // Once the first action has been bought, every later reported purchase restamps
        // SpecialActionTime. Before that, only ActionFirst sets the flag.
        if (_userData.FistActionPurchased)
        {
            _userData.SpecialActionTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        }
        else
        {
            switch (type)
            {
                case PurchaseType.ActionFirst:
                    _userData.FistActionPurchased = true;
                    break;
            }
        }

        // Only the second-set actions clear the offer tiers; ActionFirst, ActionSecond and
        // ActionVip do not.
        if(type == PurchaseType.Action3 || type == PurchaseType.Action4 || type == PurchaseType.ActionVip2)
        {
            ReportOfferPurchsed();
        }

        if(type == PurchaseType.PlantTreeSale || type == PurchaseType.PlantTreeSaleBonus)
        {
            UpdatePlantTreeSalePurchase();
        }

        if (type == PurchaseType.ParentsDay3k || type == PurchaseType.ParentsDay12k)
        {
            SetIsCanShowParentsDayTime(false);
        }

        // Every reported purchase adds its price. That total later picks the tier in
        // TryStartOffers and drives PlayerBoughtAnything.
        _userData.TotalPurchased += price;
        WriteUserData();
    }

    /// <summary>
    /// Executes, when user complete quest
    /// </summary>
    public static void OnQuestRewardCompleted()
    {
        // Adds QUEST_COINS on each call; listeners are notified before the save.
        _userData.Coins += Constants.QUEST_COINS;
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

    /// <summary>
    /// on Request was sended
    /// </summary>
    public static void OnRequestSended()
    {
        _userData.Coins += Constants.REQUEST_COINS;
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

    /// <summary>
    /// Public session values that this class never reads or saves.
    /// </summary>
    public static int seasonFromCollection;
    public static bool ingameReplayButtonTimes;
    public static int openedSeason;
    public static int lastOpenedSeason;
    public static int lastOpenedLevel;

    public static void RefreshUserProgress(SyncHelper helper, ServerDataModel.SocialPlayerData remoteData)
    {
        // SyncHelper changes the live record in place, and the result is saved right after.
        helper.ChangeUserProgress(_userData, remoteData);
        WriteUserData();
    }

    public static void PrepareMessage(SyncHelper sh, AuthenticationMessage message)
    {
        // Fills the outgoing message parameters from the current record; nothing is saved.
        sh.PrepareMessage(_userData, message.@params);
    }

    public static void ResetProgress()
    {
        // Replaces every season with a fresh one and leaves only season 0 opened. Coins, lives and
        // the other record fields are kept.
        _userData.Seasons = new PlayerData.Season[Constants.MAX_SEASON_COUNT];
        for (int i = 0; i < _userData.Seasons.Length; i++)
        {
            _userData.Seasons[i] = new PlayerData.Season();
            if (i == 0)
            {
                _userData.Seasons[i].IsOpened = true;
            }
        }

        WriteUserData();
    }

    /// <summary>
    /// Replay counter read by CanShowVideoForMoves; held in memory only.
    /// </summary>
    public static int sameLevelPlayedTimes;

    /// <summary>
    /// Last price computed by TryToConsumeBribeForExplosives, kept even when the player could not
    /// pay.
    /// </summary>
    public static int priceOfExplosivesAttempt;

    //взятка за взрыв
    public static int bribeExplosiveTimes;
    // взятка за чашки
    public static int bribeSnailsTimes;
    /// <summary>
    /// Last price computed by TryToConsumeBribeForSnails, kept even when the player could not pay.
    /// </summary>
    public static int priceOfSnailAttempt;

    public static void ConsumePlantTreeBonus()
    {
        // Adds 1000 coins and saves, but does not fire OnCoinsChanged.
        _userData.Coins += 1000;
        WriteUserData();
    }

    public static void UpdatePlantTreeSalePurchase()
    {
        // Stamps the purchase so that CalculatePlantTreeSale hides the sale for two days, and
        // hides its checkpoint.
        _userData.LastOfferPurchaseTimePlantTreeSale = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        _canPlantTreeSaleShowCheckpoint = false;
        IsPlantTreeSalePurchased = true;
        WriteUserData();
    }
    public static bool SaleActionCheckpoint;
    public static bool InviteWindowPopUp;
    public static bool IsPlantTreeSaleShared;
    public static bool IsPlantTreeSalePurchased;
    private static bool _canPlantTreeSaleShowCheckpoint;
    private static bool _canBonusesForCoinsShowCheckpoint;

    public static bool GetMakeAWordUnlimStatus()
    {
        return false;
    }
    /// <summary>
    /// The sale shows only when the first level is passed, at least two days have passed since the
    /// stored stamp, and the current time is inside a fixed calendar window. An unreadable stamp is
    /// replaced with one four days old, which counts as ready.
    /// </summary>
    public static bool CalculatePlantTreeSale()
    {
        bool result = true;

        if (!UserDataHolder.IsLevelPassed(0, 0))
            result = false;
       
        DateTime nowTime;
        try
        {
            nowTime = DateTime.Parse(_userData.LastOfferPurchaseTimePlantTreeSale);
        }
        catch (FormatException)
        {
            Debug.Log("FormatException");
            nowTime = DateTime.Now.AddDays(-4);
            _userData.LastOfferPurchaseTimePlantTreeSale = nowTime.ToString("yyyy.MM.dd HH:mm:ss");
        }

        TimeSpan checkTime = DateTime.Now - nowTime;
        if (checkTime.TotalDays < 2)
        {
            result = false;
        }
        else
        {
            // After the two-day wait, a purchase-and-share pair is cleared so that the next round
            // starts fresh.
            if (IsPlantTreeSalePurchased && IsPlantTreeSaleShared)
            {
                IsPlantTreeSalePurchased = false;
                IsPlantTreeSaleShared = false;
            }
        }

        // Outside the fixed calendar window the sale is off, whatever the other checks gave.
        if (DateTime.Now < new System.DateTime(2016, 3, 4) || DateTime.Now > new System.DateTime(2016, 5, 1))
            result = false;

        if(result)
        {
            // The checkpoint flag is raised only here, and only after level 6 of season 0 is
            // passed.
            if(IsLevelPassed(0, 6))
            {
                _canPlantTreeSaleShowCheckpoint = true;
            }
        }

        return result;
    }

    public static DateTime BonusesForCoinsGetDayEnd()
    {
        // Parses the next-reset stamp and throws if it was never written; CalculateBonusesForCoins
        // writes it on its first run.
        return DateTime.Parse(_userData.LastOfferPurchaseTimeBonusesForCoins);
    }

    /// <summary>
    /// Requires levels 0 and 6 of season 0 to be passed, no gift taken in the current daily window,
    /// and the current time before BonusesForCoinsEndTime. On first run the end time is set 14 days
    /// ahead and the reset stamp one day ahead.
    /// </summary>
    public static bool CalculateBonusesForCoins()
    {
        bool result = true;

        if (!UserDataHolder.IsLevelPassed(0, 0))
            result = false;
        if (!IsLevelPassed(0, 6))
            result = false;

        DateTime endTimeSales;
        try
        {
            endTimeSales = DateTime.Parse(_userData.BonusesForCoinsEndTime);
        }
        catch
        {
            Debug.Log("FormatException EndTime");
            endTimeSales = DateTime.Now.AddDays(14);
            _userData.BonusesForCoinsEndTime = endTimeSales.ToString("yyyy.MM.dd HH:mm:ss");
        }

        DateTime nextOfferTime;
        try
        {
            nextOfferTime = DateTime.Parse(_userData.LastOfferPurchaseTimeBonusesForCoins);
        }
        catch (FormatException)
        {
            Debug.Log("FormatException");
            nextOfferTime = DateTime.Now.AddDays(1);
            _userData.LastOfferPurchaseTimeBonusesForCoins = nextOfferTime.ToString("yyyy.MM.dd HH:mm:ss");
        }

        // The daily reset runs before the gift flag is read, so an expired window reopens the gift
        // in this same call.
        UpdateBonusesForCoins(nextOfferTime);

        if(_userData.BonusesForCoinsGiftWasGiven)
        {
            result = false;
        }
        else 
        {
            // While no gift has been taken, the purchased flag is cleared, so CheckActionStatus
            // can offer the action.
            if(IsBonusesForCoinsPurchased)
            {
                IsBonusesForCoinsPurchased = false;
            }
        }


        if (DateTime.Now > endTimeSales)
        {
            result = false;
        }

        if (result)
        {
            if (IsLevelPassed(0, 6))
            {
                _canBonusesForCoinsShowCheckpoint = true;
            }
        }

        return result;
    }

    public static void ResetAmountsOfCoins()
    {
        _userData.BonusesForCoinsCoinsAmount = 0;
        _userData.BonusesForCoinsPreviousCoinsAmount = 0;
    }

    static void UpdateBonusesForCoins(DateTime lastOfferTime)
    {
        // The stored stamp is the next reset time. Once it is reached, the spend tally and
        // baseline are zeroed, the gift reopens, the next reset is set one day ahead, and the
        // record is saved.
        TimeSpan timeSpan = lastOfferTime - DateTime.Now;

        if (timeSpan.TotalDays <= 0)
        {
            ResetAmountsOfCoins();
            _userData.BonusesForCoinsGiftWasGiven = false;
            lastOfferTime = DateTime.Now.AddDays(1);
            _userData.LastOfferPurchaseTimeBonusesForCoins = lastOfferTime.ToString("yyyy.MM.dd HH:mm:ss");
            WriteUserData();
        }
    }

    public static bool IsCanShowPlantTreeSaleCheckpoint()
    {
        return _canPlantTreeSaleShowCheckpoint;
    }

    public static void ResetPlantTreeTimeOffer()
    {
        // Backdating by four days lets the two-day check pass, so the sale is re-evaluated at
        // once.
        _userData.LastOfferPurchaseTimePlantTreeSale = DateTime.Now.AddDays(-4).ToString("yyyy.MM.dd HH:mm:ss");
        CalculatePlantTreeSale();
        WriteUserData();
    }

    public static bool IsCanShowBonusesForCoinsCheckpoint()
    {
        return _canBonusesForCoinsShowCheckpoint;
    }

    public static void BonusesForCoinsUpdateCoins(int value)
    {
        // Running tally of coins spent, capped at 1500. Example: 1400 plus a 300 spend stores
        // 1500.
        _userData.BonusesForCoinsCoinsAmount += value;

        if (_userData.BonusesForCoinsCoinsAmount >= 1500)
            _userData.BonusesForCoinsCoinsAmount = 1500;
    }

    public static int BonusesForCoinsPreviousCoins
    {
        get
        {
            return _userData.BonusesForCoinsPreviousCoinsAmount;
        }
        set
        {
            _userData.BonusesForCoinsPreviousCoinsAmount = value;
        }
    }

    public static int BonusesForCoinsLastGift
    {
        get
        {
            return _userData.BonusesForCoinsLastGift;
        }
        set
        {
            _userData.BonusesForCoinsLastGift = value;
        }
    }

    public static bool IsBonusesForCoinsPurchased = true;

    public static int GetBonusesForCoinsCoins()
    {
        return _userData.BonusesForCoinsCoinsAmount;
    }

    /// <summary>
    /// Consuming the gift closes it until the next daily reset, zeros the baseline and adds one
    /// item of the chosen type. A number outside 0..2 still closes the gift and returns null.
    /// </summary>
    public static RewardData BonusesForCoinsConsumeGift(int giftNumber)
    {
        _canBonusesForCoinsShowCheckpoint = false;
        IsBonusesForCoinsPurchased = true;

        _userData.BonusesForCoinsPreviousCoinsAmount = 0;
        _userData.BonusesForCoinsGiftWasGiven = true;
        RewardData resultRewardData = null;
        List<BonusRewardData> bonuses = null;
        switch (giftNumber)
        {
            case 0:
                _userData.Pitchfork++;
                bonuses = new List<BonusRewardData>() { new BonusRewardData(BonusTypes.SingleTile, 1) };
                resultRewardData = new RewardData(bonuses);
                break;
            case 1:
                _userData.Plow++;
                bonuses = new List<BonusRewardData>() { new BonusRewardData(BonusTypes.LineVertical, 1) };
                resultRewardData = new RewardData(bonuses);
                break;
            case 2:
                _userData.Tornados++;
                bonuses = new List<BonusRewardData>() { new BonusRewardData(BonusTypes.Mixer, 1) };
                resultRewardData = new RewardData(bonuses);
                break;
        }

        WriteUserData();
        FireOnCoinsChangedEvent();
        Debug.Log("result " + resultRewardData);

        return resultRewardData;
    }

    public static bool BonusesForCoinsCompareCoins()
    {
        bool result = false;
        // True when the tally has grown past the stored baseline, that is, more coins were spent
        // since it was set.
        if (GetBonusesForCoinsCoins() - BonusesForCoinsPreviousCoins > 0)
            result = true;
        return result;
    }

    /// <summary>
    /// сбрасыват цены взятки для взртва и чашек
    /// </summary>
    public static void ResetPricesOfTroubles()
    {
        // Zero counts make the bribe formulas give one step below their base price.
        bribeExplosiveTimes = 0;
        bribeSnailsTimes = 0;
    }

    /// <summary>
    /// Check availability for action
    /// </summary>
    public static bool CheckActionStatus()
    {
        // Short-circuits: CalculateBonusesForCoins, with its stamp writes and daily reset, runs
        // only when the action is not already marked purchased.
        return !IsBonusesForCoinsPurchased && CalculateBonusesForCoins();
    }


    /// <summary>
    /// Метод для iTest - сообщает о прохождении первого локального уровня
    /// </summary>
    public static bool firstLevelPassed;
    /// <summary>
    /// Метод для iTest - проверяет на первый уровень
    /// </summary>
    /// <param name="season"></param>
    /// <param name="level"></param>
    public static void CheckForFirstLevelDone(int season, int level)
    {
        // Only season 0, level 0 sets the flag, and nothing in this class clears it.
        if (season == 0 && level == 0) {
            firstLevelPassed = true;
        }
    }
    /// <summary>
    /// Метод для iTest - аудитит факт видео клика для получения монет
    /// </summary>
    /// <param name="adCounter"></param>
    private static void SendAdAwardData(int adCounter)
    {

        // Builds one analytics event for the coin ad reward, carrying AD_REWARD and the caller's
        // ad counter.
        AppController controller = AppController.GetInstance();
        AnalyticsEvent eventData = new AnalyticsEvent();
        eventData.event_id = "10.34";
        eventData.event_name = "paid ad";
        eventData.event_category = "app gift";
        eventData.event_label = "get coins";
        eventData.event_count = adCounter;
        eventData.coin_operations = Constants.AD_REWARD;
        eventData.screen = "UnityAds";

        controller.AnalyticsSender.SendEvent(eventData);

    }
    /// <summary>
    /// Метод для iTest - аудитит факт получения ходов за просмотр видюхи. Три хода
    /// </summary>
    private static void SendVideoGiftMovesData()
    {

        // Reports the moves ad reward with a value of 3.
        AppController controller = AppController.GetInstance();
        AnalyticsEvent eventData = new AnalyticsEvent();
        eventData.event_id = "3.6";
        eventData.event_name = "paid ad for moves";
        eventData.event_category = "app gift";
        eventData.event_label = "get moves";
        eventData.event_value = 3;
        eventData.screen = "UnityAds";

        controller.AnalyticsSender.SendEvent(eventData);

    }
    /// <summary>
    /// Метод для iTest - аудитит факт получения попытки за просмотр видюхи
    /// </summary>
    private static void SendVideoGiftLivesData()
    {

        // Reports the life ad reward with a value of 1.
        AppController controller = AppController.GetInstance();
        AnalyticsEvent eventData = new AnalyticsEvent();
        eventData.event_id = "5.7";
        eventData.event_name = "paid ad for attempts";
        eventData.event_category = "app gift";
        eventData.event_label = "get attempts";
        eventData.event_value = 1;
        eventData.screen = "UnityAds";

        controller.AnalyticsSender.SendEvent(eventData);

    }

    /// <summary>
    /// Если игрок ответил на окошко, просим что это сделано 
    /// </summary>
    public static void RequestBlockRateWindow()
    {
        // Counts declines of the rate window up to DENIAL_TIMES_TO_BLOCK_RATE and then holds
        // there; reaching the limit stops IsCanShowRateWindow.
        if (_userData.RateWindowBlock >= Constants.DENIAL_TIMES_TO_BLOCK_RATE)
        {
            _userData.RateWindowBlock = Constants.DENIAL_TIMES_TO_BLOCK_RATE;
        }
        else
        {
            _userData.RateWindowBlock += 1;
        }

        WriteUserData();
    }
    /// <summary>
    /// Если игрок оценил, это важно запомнить навсегда
    /// </summary>
    public static void RateWasDone()
    {
        // Jumps straight to the limit, so the rate window is not shown again.
        _userData.RateWindowBlock = Constants.DENIAL_TIMES_TO_BLOCK_RATE;
        WriteUserData();
    }
    /// <summary>
    /// Используется для подсчета числа показов и их задалбливания
    /// </summary>
    public static int gameSessionCounter;

    /// <summary>
    /// Метод для показа окна рейтинга
    /// </summary>
    /// <returns></returns>
    public static bool IsCanShowRateWindow()
    {
        // The check itself advances the counter, so it is true on every tenth call while not
        // blocked. Example: calls 10, 20 and 30 return true.
        gameSessionCounter += 1;

        if (gameSessionCounter > 9 && gameSessionCounter % 10 == 0 && _userData.RateWindowBlock < Constants.DENIAL_TIMES_TO_BLOCK_RATE)
        {
            return true;
        }
        else
        {
            return false;
        }

    }
}
