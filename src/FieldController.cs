/*
 * Runs one match-three level on two grids of items: a main field of playable items and a back
 * field of lower layers, both indexed [column, row], with row 0 at the top and items falling
 * toward larger row numbers. A player swap, a tornado, dolphin or hoop, or a shuffle hands combos
 * to TilesDestroyer, and every settle goes through OnCombosDestroyed, MoveBottom and
 * OnItemsGenerated, repeating until no combo is left. After a player swap that made a combo,
 * OnStepFinished then runs the creature stages (explosives, snails, lairs, locusts, nests,
 * butterflies, tile breakers, spiders, cannons, spread and moles) one per settle, keyed by the
 * shared movement reason. The per-turn flags, the hint list and the swap pair are shared by all
 * these paths, so the order of callbacks decides what each stage sees.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene component that owns both grids and the turn state. Start builds the field; input arrives
/// through OnItemSelect, OnSelectableItemMouseEnter and OnCellClick, and bonus tools call the
/// public Use/Prepare/Report methods.
/// </summary>
public class FieldController : MonoBehaviour
{
    #region Const
    /// <summary>
    /// Seconds that Update counts up after StartHint before the hint items start their jump
    /// animation.
    /// </summary>
    const float HINT_TIME = 5.0f;
    #endregion

    #region Fields

    /// <summary>
    /// First item the player picked. While it is non-null, the next select or a mouse-enter on
    /// another item tries a swap and then clears it.
    /// </summary>
    SelectableItem _selectedItem;
    /// <summary>
    /// Item found by OnCellClick in selection mode. PrepareSelectionMode clears it, so a click that
    /// matches no item passes null to the callback.
    /// </summary>
    BaseItem _selectedBaseItem;
    /// <summary>
    /// Playable layer, [column, row]. Cells go null after destruction and stay null only until
    /// MoveBottom refills them.
    /// </summary>
    BaseItem[,] _mainField;
    /// <summary>
    /// Lower layer under each cell. It is shared with TilesDestroyer and is checked for SnailLair
    /// to keep moles, breakers and spawns off lairs.
    /// </summary>
    BaseItem[,] _backField;
    /// <summary>
    /// The last pair passed to Swap. OnSwapEnded reads the pair to choose a special effect, and
    /// AddToHolder prefers these items as combo centers.
    /// </summary>
    public SelectableItem _firstSwapItem;    
    public SelectableItem _secondSwapItem;
    /// <summary>
    /// Item pool. Refills take items from it, and released tiles go back into it.
    /// </summary>
    public TilePoolController PoolController; 
    public TaskController TaskController;
    public FieldGenerator FieldGenerator;
    public FieldParticlesController ParticlesController;
    TilesDestroyer _tilesDestroyer;
    public Transform FieldParent;
    /// <summary>
    /// Items for the jump hint. CheckMatching and CheckSuperLong replace this list on every call,
    /// so after CheckPossibleMoves returns true it holds the pair from the check that succeeded.
    /// </summary>
    List<BaseItem> _hintingItems;
    /// <summary>
    /// True after StartHint until StopHint; Update only counts time while it is set.
    /// </summary>
    bool _isHintStarted;
    /// <summary>
    /// Set once the jump animation has started, so Update does not restart it every frame.
    /// </summary>
    bool _isHintShowed;
    float _hintTimer;
    int _spreadStepsCounter;
    /// <summary>
    /// Set through SpreadDamaged and cleared when a player swap starts a step. While it is true,
    /// CreateSpread does not grow the spread that turn.
    /// </summary>
    bool _isSpreadDamagedInThisTurn;
    /// <summary>
    /// Set through NetDamaged and cleared when a player swap starts a step. While it is true,
    /// SpiderLogic skips weaving for the turn.
    /// </summary>
    bool _isNetDamagedInThisTurn;
    /// <summary>
    /// Set by OnSwapEnded when a swap made a combo. The first OnStepFinished branch consumes it and
    /// moves it into _isWasStepByPlayer.
    /// </summary>
    bool _isStepByPlayer;
    /// <summary>
    /// Gates the second creature stage (spiders, cannons, spread, moles). That stage clears it, so
    /// the stage runs at most once per player turn.
    /// </summary>
    bool _isWasStepByPlayer;
    /// <summary>
    /// Set by the win event. From then on, OnItemsGenerated fires every remaining special tile
    /// instead of finishing the turn.
    /// </summary>
    bool _isWinMode;
    public tk2dCamera FieldCamera;
    public tk2dSprite[] BackgroundSprite;
    #endregion

    ItemsMoveController _itemsMoveController;
    /// <summary>
    /// While true, clicks and item selects feed _selectionModeCallback instead of swapping.
    /// </summary>
    bool _isSelectionMode;
    /// <summary>
    /// Receives the picked item, or null when selection is cancelled through EndSelectionMode.
    /// </summary>
    System.Action<BaseItem> _selectionModeCallback;
    /// <summary>
    /// Number of moles on the field at load; it sets the capacity of _molesPool.
    /// </summary>
    int _maxMoleOnField;
    /// <summary>
    /// True from MoleLogic until DestroyMole sees no used moles. It locks input meanwhile.
    /// </summary>
    bool _isMoleAnimated;
    bool _isBonusUsedThisTurn;
    /// <summary>
    /// Reset at the start of each player step that made a combo and at turn close. While either
    /// bonus flag is set, the closing stage skips RefreshMoles.
    /// </summary>
    bool _isDolphinUsedThisTurn;
    /// <summary>
    /// Number of worm flies in flight. CannonLogic resets it, counts it up per launch, and polls
    /// each frame until it is back to zero; input stays locked while it is positive.
    /// </summary>
    public int WormsCounter;
    public Tornado Tornado;
    /// <summary>
    /// Locks input from UseTornado until the tornado's completion callback has run OnFieldMixed.
    /// </summary>
    bool _isTornadoUsing;

    public FieldTutorialsContoller TutorialsContoller;

    public AudioSource MainAudioSource;
    public SoundData[] Sounds;

    /// <summary>
    /// True while the explosion effect plays; it locks input until OnEhinusEffectFinished clears
    /// it.
    /// </summary>
    bool _echinusEffect;
    
    /// <summary>
    /// The stage sets reasonOfFieldMovement; OnItemsGenerated copies it into
    /// resultReasonOfFieldMovement, which OnStepFinished reads.
    /// </summary>
    ReasonsOfAMess reasonOfFieldMovement = ReasonsOfAMess.None;
    /// <summary>
    /// OnStepFinished sets this back to None as a stage starts, so one settle cannot trigger the
    /// same stage twice.
    /// </summary>
    ReasonsOfAMess resultReasonOfFieldMovement = ReasonsOfAMess.None;
    /// <summary>
    /// Live locusts. They stand on top of tiles and are not stored in either grid; the tile under a
    /// locust carries the locust state.
    /// </summary>
    List<Locust> _locusts;
    /// <summary>
    /// One TileBreaker per Breaked cell found at load; TileBreakerLogic makes each one jump every
    /// turn.
    /// </summary>
    List<TileBreaker> _destroyers;
    /// <summary>
    /// Moles that are reused across turns. IsUsed marks the moles currently placed on the field.
    /// </summary>
    List<Mole> _molesPool;
    /// <summary>
    /// Inactive worm flies, one more than the cannon count at load. CannonLogic takes them by
    /// index.
    /// </summary>
    List<WormFly> _wormsFlyPool;
    /// <summary>
    /// Level layout from the generator. The init methods read its Locust, Cabbage and
    /// CabbageButterfly grids after the field is built.
    /// </summary>
    LevelFieldData data;
    List<CabbageButterfly> _cabbageButterflies;
    List<Cabbage> _cabbages;
    /// <summary>
    /// Set when any cabbage in the level data has an order number above one.
    /// </summary>
    bool definedRouteCabbageButterflies = false;
    /// <summary>
    /// Butterflies counted at load. When it reaches zero, CheckCabbageState makes every cabbage
    /// destroy itself.
    /// </summary>
    public int cabbageButterfliesCount = 0;
    /// <summary>
    /// Counts up once for each butterfly that CabbageButterflyLogic sends to a new cabbage.
    /// </summary>
    public int cabbageButterfliesToCocoonSpawn = 0;
    public bool LocustBlockadeByCabbageButterfly = false;
    /// <summary>
    /// When set, CheckDolphinMessCabbages runs the delayed cabbage destruction once and clears the
    /// flag.
    /// </summary>
    public bool delayCabbageDestructionByPlough = false;
    /// <summary>
    /// Cell targeted by the last hoop, recorded by PrepareHoop.
    /// </summary>
    public ItemCoords wasTargetOfHoop;
    /// <summary>
    /// Cell targeted by the last dolphin, recorded by UseDolphin.
    /// </summary>
    public ItemCoords wasTargerOfDolphin;
    public bool tryBribeExplosion;
    public bool bribeExplosionTimeout;
    int _season;
    /// <summary>
    /// Maps each destination cell to the item that ends there, built by SnailMove and turned into
    /// moves by MoveSnails. SnailLogic replaces it every turn.
    /// </summary>
    Dictionary<ItemCoords, SelectableItem> _snailsRoute;
    /// <summary>
    /// SnailLairLogic sets this back to zero.
    /// </summary>
    public int TilesDestroyedInTurn;
    /// <summary>
    /// Snails on the field: counted at load and raised by each spawn. It is passed to each lair's
    /// UpdateSnailSpawn.
    /// </summary>
    public int SnailsOnField;
    /// <summary>
    /// Set when the player refuses the snail bribe. SnailLogic then waits every frame until it is
    /// cleared, and OnDisable clears it.
    /// </summary>
    bool blockGameTillLoose = false;
    /// <summary>
    /// True from the first creature stage of a player turn until the closing stage ends the turn.
    /// OnItemsGenerated uses it to pass stage reasons on unchanged.
    /// </summary>
    bool moveStarted = false;

    /// <summary>
    /// Read by OnStepFinished: when a hoop was used this turn, moles are not refreshed.
    /// </summary>
    public bool GetHoopUsage()
    {
        return _isBonusUsedThisTurn;
    }

    public bool GetDolphinUsage()
    {
        return _isDolphinUsedThisTurn;
    }

    /// <summary>
    /// True while any move, destroy animation, win or loss state, explosion, mole animation, worm
    /// flight or tornado is active. Update also checks it before showing a hint.
    /// </summary>
    public bool GetInputLockedState()
    {
        return _itemsMoveController.GetMoveState() || _tilesDestroyer.IsAnimated() ||
            TaskController.GetIsWinState() || TaskController.GetIsLooseState() || _echinusEffect || _isMoleAnimated
            || WormsCounter > 0 || _isTornadoUsing;
    }

    public bool GetSelectionModeState()
    {
        return _isSelectionMode;
    }

    /// <summary>
    /// Shows the parents-day popup only if the first level is passed and the show flag is still
    /// allowed. From a checkpoint, a further level must also be passed; otherwise the day-show
    /// counter must still be zero.
    /// </summary>
    void TryShowParentsDayWindow(bool fromCheckpoint)
    {
        bool show = UserDataHolder.IsLevelPassed(0, 0);
        if (fromCheckpoint)
        {
            show &= UserDataHolder.IsLevelPassed(0,6);
        }
        else
        {
            show &= UserDataHolder.getDayShowsParentsWindow() == 0;
        }

        // Once the stored timer reaches the limit, the flag is turned off in user data, so this
        // check and every later call return early.
        if (UserDataHolder.GetParentsDayTime() >= Constants.MAX_PARENTS_DAY_TIMER)
        {
            UserDataHolder.SetIsCanShowParentsDayTime(false);
        }
        show &= UserDataHolder.GetIsCanShowParentsDayTime();
        if (!show)
        {
            return;
        }

        // The counter is raised before the window opens, so the non-checkpoint path shows the
        // window only while the counter was zero.
        UserDataHolder.AddDayShowsParentsWindow();
        var popup = AppController.GetInstance().WindowsController.ShowWindow(WindowType.ParentsDay) as ActionParentsDayWindow;
        popup.Init(fromCheckpoint, null);
        // Moves the popup under the GUI camera object found by name. LINQ First throws if no
        // GameObject has that name.
        popup.transform.parent = FindObjectsOfType<GameObject>().First(obj => obj.name == "tk2dCameraGUI").transform;
        popup.transform.localPosition = new Vector3(0, 0, 30);
    }

    /// <summary>
    /// Builds the level in a fixed order. GenerateField must run before TilesDestroyer is given the
    /// grids, and before every GetTileCount and Init call that scans _mainField. The mole and worm
    /// pools are sized from those scans.
    /// </summary>
    void Start()
    {
        _season = AppController.GetInstance().currentSeason;
        int level = AppController.GetInstance().currentLevel;
        // Loads the background before the field; the sprites update when the background helper
        // calls back.
        LoadBackground();
        Resources.UnloadUnusedAssets();

        SoundManager.Init(MainAudioSource);

        foreach (var sound in Sounds)
        {
            SoundManager.LoadSound(sound);
        }

        _itemsMoveController = new ItemsMoveController();
        // Pre-creates pool items so that refills draw from it.
        PoolController.Prepare(128);
        data = GenerateField();
        _tilesDestroyer = new TilesDestroyer(this, _mainField, _backField);
 
        _hintingItems = new List<BaseItem>();
        // CorrectCamera returns 1.0, so both the tutorials and the task controller receive a
        // factor of 1.
        float diff = CorrectCamera();

        TutorialsContoller.Init(diff, _season, level);


        TaskController.Init(data.Task, diff);

        // The short delay lets the field objects finish setup before the first hint-or-shuffle
        // check runs.
        StartCoroutine(HintOrMixWithDelay(0.1f));

        SoundManager.PlaySound(SoundType.LevelStart);
        SendStartLevelAnalytics(data);
        UserDataHolder.IncreaseAttempts();
        AppController.GetAnalyticsSender().IncreaseGamesCount();
        _isWasStepByPlayer = false;

        // Mole and cannon counts come from the freshly generated grid, so a level with no cannons
        // still gets one worm fly through the pool's inclusive loop.
        _maxMoleOnField = GetTileCount(ItemType.Mole);
        _molesPool = new List<Mole>(_maxMoleOnField);
        _wormsFlyPool = new List<WormFly>(GetTileCount(ItemType.Cannon));

        _cabbageButterflies = new List<CabbageButterfly>();
        cabbageButterfliesCount = 0;
        _cabbages = new List<Cabbage>();

        // InitMoles fills _molesPool, which must already exist. InitLocusts and
        // InitCabbageButterflies read data, so GenerateField must have returned first.
        InitMoles();
        InitLocusts();
        InitDestroyers();
        InitWormsFlyPool();
        InitCabbageButterflies();

        SnailsOnField = CountSnails();

        Debug.Log(UserDataHolder.GetLevelAttempt(_season, level));
        // When the stored attempt count for this level is odd, the popup is tried in checkpoint
        // mode.
        if (UserDataHolder.GetLevelAttempt(_season, level) % 2 == 1)
        {
            TryShowParentsDayWindow(true);
        }
    }

    private void LoadBackground() {
        // A remote source shows the dummy at once; otherwise the result arrives through
        // OnBackgroundLoaded.
        var isLocalBundle = (BackgroundHelper.GetInstance().GetBackgroundSource(_season) != BackgroundLoadSource.AssetBundleRemote);
        // A remote source only shows the dummy here; the downloaded background arrives later
        // through OnBackgroundLoaded.
        if (!isLocalBundle)
        {
            ApplyBackground(BackgroundHelper.GetInstance().GetDummyBackground());
        }
        else
        {
            // In this branch isLocalBundle is always true, and the loaded collection comes back
            // through OnBackgroundLoaded.
            StartCoroutine(BackgroundHelper.GetInstance().LoadBackground(_season, isLocalBundle));
        }
    }

    //subscribed by subscribtion in OnEnable
    private void OnBackgroundDummyDisplay(tk2dSpriteCollectionData data, int season)
    {
        // The helper is a shared singleton, so events meant for another season are ignored.
        if (_season != season) return;
        ApplyBackground(data);
    }

    //subscribed by subscribtion in OnEnable
    private void OnBackgroundLoaded(tk2dSpriteCollectionData data, int season, BackgroundLoadSource source, bool fromStart)
    {
        // Same season filter as the dummy handler: a late load for another season does nothing.
        if (_season != season)
        {
            return;
        }
        ApplyBackground(data);
    }

    /// <summary>
    /// Hides the loading indicator even when data is null. With data, sets sprite id 0 of the
    /// collection on every background sprite.
    /// </summary>
    private void ApplyBackground(tk2dSpriteCollectionData data)
    {
        AppController.GetInstance().LoadingIndicator.SetActive(false);

        if (data != null)
        {
            foreach (tk2dSprite sprite in BackgroundSprite)
            {
                sprite.SetSprite(data, 0);
            }
        }
    }

    /// <summary>
    /// Waits one frame, then moves to the next level and reloads the current scene. When the next
    /// level index would reach MAX_LEVEL_IN_SEASON, it goes to level 0 of the next season instead.
    /// </summary>
    IEnumerator WaitAndLoadNext()
    {
        var controller = AppController.GetInstance();

        Debug.Log(string.Format("season: {0}, level: {1}", controller.currentSeason, controller.currentLevel)); 

        yield return null;

        if (controller.currentLevel + 1 >= Constants.MAX_LEVEL_IN_SEASON)
        {
            controller.currentSeason++;
            controller.currentLevel = 0;
        }
        else
        {
            controller.currentLevel++;
        }

        Application.LoadLevel(Application.loadedLevel);
    }
    
    /// <summary>
    /// Sends one start event. A first play is labelled new game; a replay gets a label from the
    /// replay reason, the attempt number plus one, and whether the level was already passed.
    /// </summary>
    void SendStartLevelAnalytics(LevelFieldData data)
    {
        var appController = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.screen = "level";
        if (UserDataHolder.IsLevelPlayedBefore(appController.currentSeason, appController.currentLevel) == false)
        {
            analyticsEvent.event_name = "new game";
            analyticsEvent.event_category = "start game";
            analyticsEvent.event_count = 1;
            analyticsEvent.event_id = "2.4";
            analyticsEvent.value5 = appController.currentSeason + 1;
        }
        else
        {
            //0..1 => episode 1..2
            analyticsEvent.value5 = appController.currentSeason + 1;
            analyticsEvent.event_name = "replay game";
            analyticsEvent.event_category = "start game";
            analyticsEvent.event_id = "2.5";
            switch (appController.AnalyticsSender.FReplayReason)
            {
                case FieldReplayReason.FromMap:
                    analyticsEvent.event_label = "replay from map";
                    break;
                case FieldReplayReason.MovesEnd:
                    // For MovesEnd, the replay flag in user data decides between the exit label
                    // and the lose label.
                    if (UserDataHolder.statisticsPlayerReplay)
                    {
                        analyticsEvent.event_label = "replay after level exit";
                    }
                    else
                    {
                        analyticsEvent.event_label = "replay after lose game";
                    }
                    break;
                case FieldReplayReason.TimeEnd:
                    analyticsEvent.event_label = "replay after lose game";
                    break;
            }
            // A stored attempt count of 3 is sent as 4.
            analyticsEvent.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel) + 1;
            analyticsEvent.value2 = UserDataHolder.IsLevelPassed(appController.currentSeason, appController.currentLevel) ? 1 : 0;
        }

        // Move limit of the level's task.
        analyticsEvent.value4 = data.Task.Terms.Moves;
        // Packs three task counts into one number: items plus 10000 × cocoons plus 1000000 ×
        // snails. For example, 30 items, 2 cocoons and 1 snail give 30 + 20000 + 1000000 =
        // 1020030.
        int term = TaskController.GetTermTaskNumber(InfoType.Item);
        term += 10000 * TaskController.GetTermTaskNumber(InfoType.Cocoon);
        term += 1000000 * TaskController.GetTermTaskNumber(InfoType.Snail);
        
        analyticsEvent.value6 = term;
        appController.AnalyticsSender.SendEvent(analyticsEvent);
    }

    /// <summary>
    /// Returns a constant scale factor of 1.0, which Start passes on as diff.
    /// </summary>
    float CorrectCamera()
    {
        return 1.0f;
    }    

    /// <summary>
    /// Subscribes to the win, cell-click and background events; OnDisable removes the same four
    /// handlers.
    /// </summary>
    void OnEnable()
    {
        TaskController.OnLevelWin += OnWinLevel;
        CellsListner.OnCellClick += OnCellClick;

        BackgroundHelper.GetInstance().OnBackgroundLoaded += OnBackgroundLoaded;
        BackgroundHelper.GetInstance().OnBackgroundDummyDisplay += OnBackgroundDummyDisplay;
        
    }

    /// <summary>
    /// Only in selection mode. Finds the item whose world position equals the click position
    /// exactly, checking the main grid first and then the back grid, so a back-field match replaces
    /// a main-field match at the same spot.
    /// </summary>
    void OnCellClick(Vector3 pos)
    {
        if (_isSelectionMode)
        {
            BaseItem item;
            for (int i = 0, iMax = _mainField.GetLength(0); i < iMax; i++)
            {
                for (int j = 0, jMax = _mainField.GetLength(1); j < jMax; j++)
                {
                    item = _mainField[i, j];
                    if (item.transform.position == pos) {
                        _selectedBaseItem = item;
                    }
                }
            }
            BaseItem itemBack;
            for (int i = 0, iMax = _backField.GetLength(0); i < iMax; i++)
            {
                for (int j = 0, jMax = _backField.GetLength(1); j < jMax; j++)
                {
                    itemBack = _backField[i, j];
                    if (itemBack.transform.position == pos)
                    {
                        _selectedBaseItem = itemBack;
                    }
                }
            }
            // The callback gets the found item, then EndSelectionMode turns the mode off and calls
            // the callback again with null.
            _selectionModeCallback(_selectedBaseItem);
            EndSelectionMode();  
        }
        
    }

    /// <summary>
    /// Unsubscribes, releases a snail-loss wait by clearing blockGameTillLoose, and clears loaded
    /// sounds.
    /// </summary>
    void OnDisable()
    {
        TaskController.OnLevelWin -= OnWinLevel;
        CellsListner.OnCellClick -= OnCellClick;

        blockGameTillLoose = false;
        SoundManager.Clear();

        BackgroundHelper.GetInstance().OnBackgroundLoaded -= OnBackgroundLoaded;
        BackgroundHelper.GetInstance().OnBackgroundDummyDisplay -= OnBackgroundDummyDisplay;
    }
    
    void OnWinLevel()
    {
        _isWinMode = true;
    }
    
    /// <summary>
    /// In selection mode, a cabbage goes to the callback and the mode closes without the null call;
    /// any other type cancels through EndSelectionMode. Returns false in every case.
    /// </summary>
    public bool OnAnotherItemSelect(BaseItem item)
    {
        if (_isSelectionMode)
        {
            if (item.Type == ItemType.Cabbage)
            {
                _selectionModeCallback(item);
                _isSelectionMode = false;
            }
            else
            {

                EndSelectionMode();
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Delays the first hint-or-shuffle check after load.
    /// </summary>
    IEnumerator HintOrMixWithDelay(float time)
    {
        yield return new WaitForSeconds(time);
        HintOrMix();
    }

    /// <summary>
    /// Runs after a shuffle or a tornado. Combos are destroyed and then settle. A board with no
    /// combos and no possible move is shuffled again, with this same method as the callback, until
    /// a move exists. Otherwise the board goes straight to the settle path.
    /// </summary>
    void OnFieldMixed()
    {        
        ComboInfoContainer container = CalculateField();
        if (container.IsHasCombos())
        {
            AddBottomItems(container);
            DestroyCombos(container, OnCombosDestroyed);
        }
        else
        {
            if (CheckPossibleMoves() == false)
            {
                MixField(OnFieldMixed);
            }
            else
            {
                OnCombosDestroyed();
            }
        }
    }

    /// <summary>
    /// Shuffles the movable plain tiles: tile-type items and super long tiles that CheckCanMove
    /// allows and that are not snails. Locked items, non-tiles and snails keep their cells. The set
    /// of occupied cells stays the same; only which candidate sits where changes.
    /// </summary>
    void MixField(System.Action onFieldMixed)
    {
        _itemsMoveController.Prepare();
        List<MovingItem> itemList = new List<MovingItem>();
        List<ItemCoords> itemCoordsList = new List<ItemCoords>();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (CheckCanMove(i, j) && (IsTile(_mainField[i, j].Type) || _mainField[i, j].Type == ItemType.SuperLongTile) && IsTileSnail(i, j) == false)
                { 
                    itemList.Add(_mainField[i, j] as MovingItem);
                    itemCoordsList.Add(_mainField[i, j].Coords);
                }
            }
        }

        // Swap shuffle of the target coordinates. Both lists have the same length, so index stays
        // in range.
        for (int i = 0; i < itemCoordsList.Count; i++)
        {
            int index = UnityEngine.Random.Range(0, itemList.Count);
            ItemCoords tempCoords = itemCoordsList[i];
            itemCoordsList[i] = itemCoordsList[index];
            itemCoordsList[index] = tempCoords;
        }

        // Each step swaps itemList[i] with whatever now occupies its shuffled target, in both the
        // grid and the Coords, so they agree after every step. For example, with A at (0,0), B at
        // (1,0) and targets [(1,0),(0,0)], step 0 swaps A and B. At step 1, B already sits at
        // (0,0) and swaps with itself.
        for (int i = 0; i < itemList.Count; i++)
        {
            _itemsMoveController.AddItemToMove(new MoveInfo(itemList[i], itemCoordsList[i]));
            ItemCoords temp = itemList[i].Coords;
            BaseItem tempItem = _mainField[temp.I, temp.J];
            _mainField[temp.I, temp.J].Coords = _mainField[itemCoordsList[i].I, itemCoordsList[i].J].Coords;
            _mainField[itemCoordsList[i].I, itemCoordsList[i].J].Coords = temp;
            _mainField[temp.I, temp.J] = _mainField[itemCoordsList[i].I, itemCoordsList[i].J];
            _mainField[itemCoordsList[i].I, itemCoordsList[i].J] = tempItem;
        }

        // The callback runs once every queued move has finished.
        _itemsMoveController.StartMove(onFieldMixed);
    }

    /// <summary>
    /// Input stays locked from here until the tornado's activation callback has run the caller's
    /// callback and OnFieldMixed. The Huricane reason lets OnItemsGenerated finish the settle as a
    /// standalone movement. The mix only tells the tornado it has finished; the combo check waits
    /// for the tornado.
    /// </summary>
    public void UseTornado(System.Action callback)
    {
        _isTornadoUsing = true;
        StopHint();
        SoundManager.PlaySound(SoundType.Tornado);
        reasonOfFieldMovement = ReasonsOfAMess.Huricane;
        Tornado.Activate(() =>
        {
            callback();
            OnFieldMixed();
            _isTornadoUsing = false;
        });
        MixField(() =>
        {
            Tornado.ReportFieldMixed();
        });
    }

    /// <summary>
    /// Runs the same combo-or-shuffle check as the end of a shuffle.
    /// </summary>
    void OnTornadoUseEnds()
    {
        OnFieldMixed();
    }

    /// <summary>
    /// Starts a pick for a bonus. The next eligible select or cell click goes to callback instead
    /// of the swap logic.
    /// </summary>
    public void PrepareSelectionMode(System.Action<BaseItem> callback)
    {
        if (_selectedBaseItem != null)
        {
            _selectedBaseItem = null;
        }
        _isSelectionMode = true;
        _selectionModeCallback = callback;
    }

    /// <summary>
    /// Clears the mode and signals a cancel by calling the callback with null.
    /// </summary>
    public void EndSelectionMode()
    {
        _isSelectionMode = false;
        if(_selectionModeCallback != null)
        {
            _selectionModeCallback(null);
        }
    }

    /// <summary>
    /// First step of the dolphin sequence. It collects the vertical run at coords, prepares a
    /// destroy sequence that reports to the dolphin, and returns the list for the dolphin to travel
    /// through. ReportDolphinCollides then damages items one by one, and ReportDolphinFinished
    /// settles the board.
    /// </summary>
    public List<BaseItem> UseDolphin(ItemCoords coords, Dolphin dolphin)
    {
        StopHint();
        _isDolphinUsedThisTurn = true;
        wasTargerOfDolphin = coords;
        List<BaseItem> itemsToDestroy = new List<BaseItem>();
        _tilesDestroyer.GetVerticalAndRun(coords, itemsToDestroy, false);
        _tilesDestroyer.PrepareDestroySequence(itemsToDestroy, dolphin.OnTilesDestroyed);
        return itemsToDestroy;
    }

    public void ReportDolphinCollides(BaseItem item)
    {
        _tilesDestroyer.DamageItemInSequence(item);
    }

    /// <summary>
    /// Runs any pending delayed cabbage destruction first. The Plough reason makes the following
    /// settle finish the turn as a standalone movement. The refill starts before EndDamageSequence
    /// is called.
    /// </summary>
    public void ReportDolphinFinished()
    {
        CheckDolphinMessCabbages();
        reasonOfFieldMovement = ReasonsOfAMess.Plough;
        OnCombosDestroyed();
        _tilesDestroyer.EndDamageSequence();
    }

    /// <summary>
    /// First step of the hoop sequence (PrepareHoop, UseHoop, EndHoop). Destroys the target; a
    /// super long target that can damage the back field also takes every tile of one random color.
    /// </summary>
    public void PrepareHoop(BaseItem item, Hoop hoop)
    {
        wasTargetOfHoop = item.Coords;
        _isBonusUsedThisTurn = true;
        StopHint();
        List<BaseItem> itemsToDestroy = new List<BaseItem>();
        itemsToDestroy.Add(item);
        if (item.Type == ItemType.SuperLongTile && (item as Tile).IsCanDamageBackField())
        {
            GetRandomColorItems(itemsToDestroy);
        } 
        _tilesDestroyer.PrepareDestroySequence(itemsToDestroy, hoop.OnTileDestroyed);
    }

    /// <summary>
    /// Plays the destroy sequence that PrepareHoop queued.
    /// </summary>
    public void UseHoop(BaseItem item)
    {
        _tilesDestroyer.DestroySequence();
    }

    /// <summary>
    /// The Hoop reason makes the following settle go to the closing stage of OnStepFinished rather
    /// than the creature stages.
    /// </summary>
    public void EndHoop()
    {
        reasonOfFieldMovement = ReasonsOfAMess.Hoop;
        OnCombosDestroyed();
        _tilesDestroyer.EndDamageSequence();
    }

    /// <summary>
    /// Counts idle time after StartHint. After HINT_TIME it starts the jump on the hint items once.
    /// If input is locked at that moment, it tries again each frame without resetting the timer.
    /// </summary>
    void Update()
    {
        if (_isHintStarted && _isHintShowed == false)
        {
            if (_hintTimer < HINT_TIME)
            {
                _hintTimer += Time.deltaTime;
            }
            else {
                if (GetInputLockedState() == false)
                {
                    SoundManager.PlaySound(SoundType.MouseOver);
                    for (int i = 0; i < _hintingItems.Count; i++)
                    {
                        (_hintingItems[i] as SelectableItem).StartJumpAnim();
                    }
                    _isHintShowed = true;
                }                
            }
        }
    }

    /// <summary>
    /// Replaces the hint with the SelectableItems at the given cells, skipping null cells and other
    /// item types, and starts their jump at once. It does not touch the timer flags.
    /// </summary>
    public void ForceHintItems(List<ItemCoords> coordList)
    {
        foreach (BaseItem i in _hintingItems)
        {
            (i as SelectableItem).StopJumpAnim();
        }
        _hintingItems.Clear();
        foreach (ItemCoords c in coordList)
        {
            if (_mainField[c.I, c.J] != null)
            {
                SelectableItem s = _mainField[c.I, c.J] as SelectableItem;                
                if (s != null)
                {
                    _hintingItems.Add(s);
                }
            }
        }
        foreach (BaseItem i in _hintingItems)
        {
            (i as SelectableItem).StartJumpAnim();
        }
    }

    /// <summary>
    /// Allocates both grids and lets FieldGenerator fill them; the returned level data drives the
    /// rest of Start.
    /// </summary>
    LevelFieldData GenerateField()
    {
        _mainField = new BaseItem[Constants.FIELD_SIZE,Constants.FIELD_SIZE];
        _backField = new BaseItem[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
        return FieldGenerator.GenerateField(_mainField, _backField);
    }

    /// <summary>
    /// Returns true only when the item becomes the first pick of a swap.
    /// </summary>
    public bool OnItemSelect(SelectableItem item)
    {
        if (_isSelectionMode)
        {
            // Selection mode accepts tiles, super long tiles, moles, cannons, super long tiles on
            // a locust or cocoon, and items that TilesDestroyer reports as held by net, root,
            // upper lock, spread or upper block.
            if (IsTile(item.Type) || item.Type == ItemType.SuperLongTile || item.Type == ItemType.Mole || item.Type == ItemType.Cannon || _tilesDestroyer.IsBottomOnNet(item) ||
                _tilesDestroyer.IsBottomOnRoot(item) || IsSuperLongOnLocust(item) || IsSuperLongOnCocoon(item) || _tilesDestroyer.IsBottomUpperLocked(item) || _tilesDestroyer.IsBottomOnSpread(item) || _tilesDestroyer.IsBottomInUpperBlock(item))
            {
                // A tile or bottom item whose root is fully damaged is refused, and selection mode
                // stays on.
                if (IsTile(item.Type) && (item as Tile).IsRootFullDamaged())
                {
                    return false;
                }
                if (IsBottomItem(item.Type) && (item as BottomItem).IsRootFullDamaged())
                {
                    return false;
                }
                // Ends the mode without the extra null callback that EndSelectionMode would send.
                _selectionModeCallback(item);
                _isSelectionMode = false;
            }
            else
            {
                EndSelectionMode();
            }
            return false;
        }
        if (_selectedItem == null)
        {
            _selectedItem = item;
            SoundManager.PlaySound(SoundType.Click);
            return true;
        }
        else
        {
            // The second pick always clears the selection, even when the two items are not
            // neighbours and Swap does nothing.
            Swap(_selectedItem, item, OnSwapEnded);
            _selectedItem = null;
            return false;
        }            
    }

    /// <summary>
    /// Dragging from the picked item onto a different one tries the swap without a second click.
    /// </summary>
    public void OnSelectableItemMouseEnter(SelectableItem item)
    {
        if (_selectedItem != item && _selectedItem != null)
        {
            Swap(_selectedItem, item, OnSwapEnded);
            _selectedItem = null;
        }   
    }

    /// <summary>
    /// Swaps only orthogonal neighbours, for example (2,3)-(2,4) or (2,3)-(3,3) but not
    /// (2,3)-(3,4). For any other pair nothing moves, OnSwapFinished is never called, and only
    /// item1's selection indicator is switched off.
    /// </summary>
    void Swap(SelectableItem item1, SelectableItem item2, System.Action OnSwapFinished)
    {
        bool canSwap = false;

        if (item1.Coords.I == item2.Coords.I)
        {
            if (Mathf.Abs(item1.Coords.J - item2.Coords.J) == 1)
            {
                canSwap = true;
            }
        }
        else
        {
            if (item1.Coords.J == item2.Coords.J)
            {
                if (Mathf.Abs(item1.Coords.I - item2.Coords.I) == 1)
                {
                    canSwap = true;
                }
            }
        }
        if (canSwap)
        {
            SoundManager.PlaySound(SoundType.Swap);
            StopHint();
            _itemsMoveController.Prepare();
            // Each move is queued with the other item's coordinates as read before they are
            // exchanged below.
            _itemsMoveController.AddItemToMove(new MoveInfo(item1, item2.Coords));
            _itemsMoveController.AddItemToMove(new MoveInfo(item2, item1.Coords));
            _firstSwapItem = item1;
            _secondSwapItem = item2;
            BaseItem temp = item1;
            // The grid cells are exchanged using the old Coords, before the Coords themselves
            // change.
            _mainField[item1.Coords.I, item1.Coords.J] = _mainField[item2.Coords.I, item2.Coords.J];
            _mainField[item2.Coords.I, item2.Coords.J] = temp;
            // A fresh ItemCoords keeps item1's old position, because item1.Coords is overwritten
            // on the next line.
            ItemCoords c = new ItemCoords(item1.Coords.I, item1.Coords.J);
            item1.Coords = item2.Coords;
            item2.Coords = c;
            _itemsMoveController.StartMove(OnSwapFinished);
        }
        item1.EnableSelectionIndicator(false);
    }

    /// <summary>
    /// Chooses the combo for the swapped pair. Two super long tiles hit every tile. A super long
    /// tile paired with a non-bottom item hits the partner's color. Two long or cross tiles form a
    /// Double. Anything else is a normal field scan. With no combo the pair is swapped back;
    /// otherwise the per-turn flags are reset and the player step begins.
    /// </summary>
    void OnSwapEnded()
    {
        TutorialsContoller.ReportSwapEnded();
        ComboInfoContainer container = new ComboInfoContainer();
        bool firstSwapIsSuperLong = false;
        bool secondSwapIsSuperLong = false;
        bool firstSwapIsLongHorizontal = false;
        bool secondSwapIsLongHorizontal = false;
        bool firstSwapIsLongVertical = false;
        bool secondSwapIsLongVertical = false;
        bool firstSwapIsCross = false;
        bool secondSwapIsCross = false;

        Tile firstTile = _firstSwapItem as Tile;
        Tile secondTile = _secondSwapItem as Tile;
        if (firstTile != null)
        {
            firstSwapIsSuperLong = IsSuperLong(firstTile);
            firstSwapIsLongHorizontal = IsLongHorizontal(firstTile);
            firstSwapIsLongVertical = IsLongVertical(firstTile);
            firstSwapIsCross = IsCross(firstTile);
        }
        if (secondTile != null)
        {
            secondSwapIsSuperLong = IsSuperLong(secondTile);
            secondSwapIsLongHorizontal = IsLongHorizontal(secondTile);
            secondSwapIsLongVertical = IsLongVertical(secondTile);
            secondSwapIsCross = IsCross(secondTile);
        }

        if (firstSwapIsSuperLong && secondSwapIsSuperLong)
        {
            // Two colors are drawn for the double-super-long case; the returned container holds
            // every tile and super long tile on the board.
            ItemType firstColor = GetAvaliableRandomItem(ItemType.Hole);
            ItemType secondColor = GetAvaliableRandomItem(firstColor);
            container = GetAllDamagableItems(_firstSwapItem, _secondSwapItem, firstColor, secondColor);
        }
        else if (firstSwapIsSuperLong)
        {
            // A super long tile swapped with a bottom item leaves the container empty, so the swap
            // is reverted.
            if ((_secondSwapItem is BottomItem) == false)
            {
                container = GetSameColorsItems(_secondSwapItem, _firstSwapItem);                
            }
        }
        else if (secondSwapIsSuperLong)
        {
            if ((_firstSwapItem is BottomItem) == false)
            {
                container = GetSameColorsItems(_firstSwapItem, _secondSwapItem);                
            }
        }
        else
        {
            if ((firstSwapIsLongHorizontal || firstSwapIsLongVertical) &&
                (secondSwapIsLongHorizontal || secondSwapIsLongVertical))
            {
                container = GetDouble(firstTile, secondTile);
            }
            else if (firstSwapIsCross && secondSwapIsCross)
            {
                container = GetDouble(firstTile, secondTile);
            }
            else if (firstSwapIsCross && secondSwapIsLongHorizontal)
            {
                container = GetDouble(firstTile, secondTile);
            }
            else if (firstSwapIsCross && secondSwapIsLongVertical)
            {
                container = GetDouble(firstTile, secondTile);
            }
            else if (secondSwapIsCross && firstSwapIsLongHorizontal)
            {
                container = GetDouble(firstTile, secondTile);
            }
            else if (secondSwapIsCross && firstSwapIsLongVertical)
            {
                container = GetDouble(firstTile, secondTile);
            }
            else
            {
                container = CalculateField();
            }
        }

        if (container.IsHasCombos())
        {
            AddBottomItems(container);
            _isSpreadDamagedInThisTurn = false;
            _isNetDamagedInThisTurn = false;
            // Marks the turn as the player's, so OnItemsGenerated later opens the creature phase
            // through OnStepFinished.
            _isStepByPlayer = true;
            _isBonusUsedThisTurn = false;
            _isDolphinUsedThisTurn = false;
            TaskController.ReportStepStarted();
            DestroyCombos(container, OnCombosDestroyed);
        }
        else
        {
            // The swap back calls OnReswapEnded, which only restarts the hint timer.
            Swap(_firstSwapItem, _secondSwapItem, OnReswapEnded);
        }
    }

    /// <summary>
    /// Puts the pair into one Double entry with the first tile as center; TilesDestroyer decides
    /// the combined effect.
    /// </summary>
    ComboInfoContainer GetDouble(Tile firstTile, Tile secondTile)
    {
        ComboInfoContainer container = new ComboInfoContainer();
        CombinationInfo dItem = new CombinationInfo();
        dItem.Items.Add(secondTile);
        dItem.Center = firstTile;
        container.Double.Add(dItem);
        return container;
    }

    void OnReswapEnded()
    {  
        StartHint();
    }

    /// <summary>
    /// Plays the drop sound if bottom items are collected. If regular combos exist, it plays the
    /// butterfly sound for same-color hits and the combo sound for anything else. Then it starts
    /// the destroy animation, which calls onCombosDestroyed.
    /// </summary>
    void DestroyCombos(ComboInfoContainer comboItems, System.Action onCombosDestroyed)
    {
        if (comboItems.GetBottomItemsCount() > 0)
        {
            SoundManager.PlaySound(SoundType.Drop);
        }
        if (comboItems.NoBottomLength() > 0)
        {
            if (comboItems.SameColor.Count > 0)
            {
                SoundManager.PlaySound(SoundType.Buttterfly);
            }
            else
            {
                SoundManager.PlayComboSound();
            }
        }

        _tilesDestroyer.StartDestroyAnimation(comboItems, onCombosDestroyed);
    }

    /// <summary>
    /// Every settle passes through here: gravity and refill first, then OnItemsGenerated checks the
    /// result.
    /// </summary>
    void OnCombosDestroyed()
    {
        MoveBottom(OnItemsGenerated);
    }
    
    /// <summary>
    /// Applies gravity and then refills every empty cell.
    /// </summary>
    void MoveBottom(System.Action itemsMoved)
    {
        _itemsMoveController.Prepare();
        // Rows are processed from row index 7 upward, so lower items settle first and the items
        // above see the cells those items left.
        for (int j = 7; j >= 0; j--)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_mainField[i, j] != null && CheckCanMove(i, j))
                {
                    int tempJ = j;                    
                    // Takes the largest empty row at or below j. For example, with rows 5, 6 and 7
                    // empty, an item at row 4 lands at row 7.
                    for (int k = j; k < Constants.FIELD_SIZE; k++)
                    {
                        if (_mainField[i, k] == null)
                        {
                            tempJ = k;
                        }
                    }
                    if (tempJ != j)
                    {
                        ItemCoords newCoords = new ItemCoords(i, tempJ);
                        _itemsMoveController.AddItemToMove(new MoveInfo(_mainField[i, j] as MovingItem, newCoords));
                        _mainField[i, j].Coords = new ItemCoords(i, tempJ);
                        _mainField[i, tempJ] = _mainField[i, j];
                        _mainField[i, j] = null;
                    }
                }
            }
        }
        // jMaxOnField holds the lowest empty row per column, and generationMap marks every empty
        // cell, including empty cells under items that cannot move.
        int[] jMaxOnField = new int[Constants.FIELD_SIZE];
        bool[,] generationMap = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
        for (int i = 0; i < Constants.FIELD_SIZE; i++) {
            for (int j=0;j<Constants.FIELD_SIZE;j++) {
                if (_mainField[i, j] == null)
                {
                    jMaxOnField[i] = j;
                    generationMap[i, j] = true;
                }
            }
        }
        for (int i = 0;i<Constants.FIELD_SIZE;i++) {
            for (int j=0;j<Constants.FIELD_SIZE;j++) {
                if (generationMap[i, j]) {
                    BaseItem item = PoolController.GetFreeItem();
                    ItemCoords c = new ItemCoords(i, j);
                    Vector3 pos = item.GetLocalPosition(c);
                    // New items start above their cells by (jMax + 1 − j) cells. If a column's
                    // rows 0 to 2 are empty, rows 0, 1 and 2 start 3, 2 and 1 cells up, so the
                    // stack enters in order.
                    Vector3 shift = new Vector3(pos.x, (jMaxOnField[i] + 1 -j) * Constants.CELL_SIZE, 0);
                    
                    item.InitAtPosition(c, shift, FieldParent, FieldGenerator.GetRandomizedItem(), this);
                    _mainField[i, j] = item;
                    _itemsMoveController.AddItemToMove(new MoveInfo(item as MovingItem, c));
                }
            }
        }
        _itemsMoveController.StartMove(itemsMoved);
    }

    /// <summary>
    /// Settle loop. Any new combos are destroyed, which leads back here through OnCombosDestroyed.
    /// When none remain, the reason decides what comes next. Bottom items with a clear path below
    /// are added to the container before the check.
    /// </summary>
    void OnItemsGenerated()
    {
        ComboInfoContainer container = CalculateField();
        AddBottomItems(container);
        if (container.IsHasCombos())
        {
            DestroyCombos(container, OnCombosDestroyed);
        }
        else
        {
            // During the creature phase, the stage's reason passes through unchanged to pick the
            // next stage.
            if (moveStarted)
            {
                resultReasonOfFieldMovement = reasonOfFieldMovement;
                StartCoroutine(OnStepFinished());
            }
            else
            {
                if (_isWinMode == false)
                {
                    // Outside the creature phase, only the bonus, tornado and shuffle reasons
                    // survive. Any other reason becomes None, so after a player swap
                    // OnStepFinished opens the creature phase.
                    resultReasonOfFieldMovement = ReasonsOfAMess.None;
                    if (reasonOfFieldMovement == ReasonsOfAMess.Huricane ||
                        reasonOfFieldMovement == ReasonsOfAMess.Hoop || reasonOfFieldMovement == ReasonsOfAMess.Plough
                        || reasonOfFieldMovement == ReasonsOfAMess.MixField)
                    {
                        resultReasonOfFieldMovement = reasonOfFieldMovement;
                    }
                    StartCoroutine(OnStepFinished());
                }
                else
                {

                    // In win mode, every remaining special tile is fired each settle until none is
                    // left; only then does the turn finish.
                    container = GetSuperItems();
                    if (container.IsHasCombos())
                    {
                        DestroyCombos(container, OnCombosDestroyed);
                    }
                    else
                    {
                        if (moveStarted)
                        {
                            resultReasonOfFieldMovement = reasonOfFieldMovement;
                            StartCoroutine(OnStepFinished());
                        }
                        else
                        {
                            resultReasonOfFieldMovement = ReasonsOfAMess.None;
                            StartCoroutine(OnStepFinished());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drives the creature phase of a turn. Each stage sets reasonOfFieldMovement and ends by
    /// letting the board settle. OnItemsGenerated then copies that reason into
    /// resultReasonOfFieldMovement and starts this coroutine again, and exactly one branch below
    /// runs per call. The order is: explosives and the snail threat, then SnailsDestruction leads to snail
    /// moves, SnailsMove to lairs, SnailsLair to locusts, Locust to nests, LocustNest to
    /// butterflies, CabbageButterfly to tile breakers, and TileBreakerFinished to spiders, cannons,
    /// spread and moles. The closing branch comes last. Every stage branch ends in yield break, so
    /// reordering these checks reorders the turn.
    /// </summary>
    IEnumerator OnStepFinished()
    {
        // Runs once per player turn, right after the swap's cascade settles. It ticks explosives
        // and then checks the snail threat. SnailLogic ends in DestroySnailsOnTop, whose
        // SnailsDestruction reason drives the next call.
        if (_isStepByPlayer && !moveStarted && resultReasonOfFieldMovement == ReasonsOfAMess.None)
        {
            _isWasStepByPlayer = true;
            _isStepByPlayer = false;
            moveStarted = true;
            yield return StartCoroutine(InformExplosive());
            yield return StartCoroutine(SnailLogic());
            yield break;
        }
        // Each check waits a frame first, so a stage's callbacks can run before the next reason is
        // read.
        yield return new WaitForEndOfFrame();
        if (moveStarted && resultReasonOfFieldMovement == ReasonsOfAMess.SnailsDestruction)
        {
            resultReasonOfFieldMovement = ReasonsOfAMess.None;
            yield return StartCoroutine(MoveSnails());
            yield break;
        }
        yield return new WaitForEndOfFrame();

        if (moveStarted && resultReasonOfFieldMovement == ReasonsOfAMess.SnailsMove)
        {
            resultReasonOfFieldMovement = ReasonsOfAMess.None;
            yield return StartCoroutine(SnailLairLogic());
            yield break;
        }
        yield return new WaitForEndOfFrame();
        if (moveStarted && resultReasonOfFieldMovement == ReasonsOfAMess.SnailsLair)
        {
            resultReasonOfFieldMovement = ReasonsOfAMess.None;
            yield return StartCoroutine(LocustLogic());
            yield break;
        }
        yield return new WaitForEndOfFrame();
        if (moveStarted && resultReasonOfFieldMovement == ReasonsOfAMess.Locust)
        {
            resultReasonOfFieldMovement = ReasonsOfAMess.None;
            yield return StartCoroutine(NestLogic());
            yield break;
        }
        yield return new WaitForEndOfFrame();
        if (moveStarted && resultReasonOfFieldMovement == ReasonsOfAMess.LocustNest)
        {
            resultReasonOfFieldMovement = ReasonsOfAMess.None;
            yield return StartCoroutine(CabbageButterflyLogic());
            yield break;
        }
        yield return new WaitForEndOfFrame();
        if (moveStarted && resultReasonOfFieldMovement == ReasonsOfAMess.CabbageButterfly)
        {
            resultReasonOfFieldMovement = ReasonsOfAMess.None;
            yield return StartCoroutine(TileBreakerLogic());
            yield break;
        }
        yield return new WaitForEndOfFrame();
        // The second stage needs a player turn with moves at or above zero. SecondStageMecs is set
        // first, so that if no mole is animating, execution falls straight into the closing branch
        // below.
        if (_isWasStepByPlayer && TaskController.GetCurrentMoves() >= 0 && resultReasonOfFieldMovement == ReasonsOfAMess.TileBreakerFinished)
        {
            resultReasonOfFieldMovement = ReasonsOfAMess.SecondStageMecs;
            _isWasStepByPlayer = false;
            yield return StartCoroutine(SpiderLogic());
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(CannonLogic());
            yield return new WaitForEndOfFrame();
            CreateSpread();
            yield return new WaitForEndOfFrame();
            // While moles animate, the coroutine stops here. The last DestroyMole settles again
            // with SecondStageMecs, which reaches the closing branch.
            if (MoleLogic())
            {
                yield break;
            }
            
        }

        yield return new WaitForEndOfFrame();
        // Closing stage: reached after a bonus, tornado, shuffle or second stage, or in win mode.
        if (resultReasonOfFieldMovement == ReasonsOfAMess.Huricane || resultReasonOfFieldMovement == ReasonsOfAMess.Hoop 
            || resultReasonOfFieldMovement == ReasonsOfAMess.Plough
            || resultReasonOfFieldMovement == ReasonsOfAMess.SecondStageMecs||
            resultReasonOfFieldMovement == ReasonsOfAMess.MixField || _isWinMode)
        {
            // Moles return only on turns without a hoop or dolphin.
            if (GetHoopUsage() == false && GetDolphinUsage() == false)
            {
                yield return StartCoroutine(RefreshMoles());
            }
            yield return new WaitForEndOfFrame();
            reasonOfFieldMovement = ReasonsOfAMess.None;
            resultReasonOfFieldMovement = ReasonsOfAMess.None;

            if (!TutorialsContoller.GetTutorialState())
            {
                TutorialsContoller.ReportStepFinished();
            }
            // If a shuffle starts, the turn stays open. moveStarted remains true, and the
            // shuffle's settle returns here with the MixField reason before the turn is reported
            // finished.
            if (HintOrMix() == false)
            {
                TaskController.ReportStepFinished();
                moveStarted = false;
                _isWasStepByPlayer = false;
                _isBonusUsedThisTurn = false;
                _isDolphinUsedThisTurn = false;
            }
        }
    }

    /// <summary>
    /// Does something only while TutorialsContoller.GetTutorialState() returns true. With a
    /// possible move it restarts the hint timer; without one it shuffles and returns true.
    /// Otherwise it returns false.
    /// </summary>
    bool HintOrMix()
    {
        if (TutorialsContoller.GetTutorialState())
        {
            if (CheckPossibleMoves())
            {
                StartHint();
                return false;
            }
            else
            {
                reasonOfFieldMovement = ReasonsOfAMess.MixField;
                MixField(OnFieldMixed);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Finds straight runs of three or more comboable tiles of one type. Each cell starts a run to
    /// increasing i and one to increasing j. A new run keeps only the members not already in a run
    /// of the same direction.
    /// </summary>
    ComboInfoContainer CalculateField()
    {
        List<List<BaseItem>> combosH = new List<List<BaseItem>>();
        List<List<BaseItem>> combosV = new List<List<BaseItem>>();
        for (int j = 0; j < Constants.FIELD_SIZE; j++)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                List<BaseItem> checkedItems = new List<BaseItem>();
                if (_mainField[i, j] != null && CheckCanMakeCombo(i, j))
                {
                    List<BaseItem> tempCombo = new List<BaseItem>();
                    List<BaseItem> tempCombo2 = new List<BaseItem>();
                    for (int h = i; h < Constants.FIELD_SIZE; h++)
                    {
                        // The run grows while cells keep the starting cell's type and stops at the
                        // first break.
                        if (_mainField[h, j] != null && CheckCanMakeCombo(h, j) && _mainField[i, j].Type == _mainField[h, j].Type)
                        {
                            if (tempCombo.Contains(_mainField[h, j]) == false)
                            {
                                tempCombo.Add(_mainField[h, j]);
                            }                            
                        }
                        else
                        {
                            break;
                        }
                    }
                    // For a row of four at i = 0..3, the start at i = 0 records all four. The
                    // start at i = 1 finds three members that are already recorded, so nothing new
                    // is added.
                    if (tempCombo.Count >= 3)
                    {
                        foreach (BaseItem item in tempCombo)
                        {
                            bool canAdd = true;
                            foreach (List<BaseItem> checkCombo in combosH)
                            {
                                if (checkCombo.Contains(item))
                                {
                                    canAdd = false; 
                                    break;
                                }
                            }
                            if (canAdd)
                            {
                                checkedItems.Add(item);
                            }
                        }
                    }
                    if (checkedItems.Count > 0)
                    {
                        combosH.Add(checkedItems);
                    }
                    // The same list variable is reused for the vertical pass, so it is replaced
                    // with an empty one first.
                    checkedItems = new List<BaseItem>();
                    for (int h = j; h < Constants.FIELD_SIZE; h++)
                    {
                        if (_mainField[i, h] != null && CheckCanMakeCombo(i, h) && _mainField[i, j].Type == _mainField[i, h].Type)
                        {
                            if (tempCombo2.Contains(_mainField[i, h]) == false)
                            {
                                tempCombo2.Add(_mainField[i, h]);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (tempCombo2.Count >= 3)
                    {
                        foreach (BaseItem item in tempCombo2)
                        {
                            bool canAdd = true;
                            foreach (List<BaseItem> checkCombo in combosV)
                            {
                                if (checkCombo.Contains(item))
                                {
                                    canAdd = false;
                                    break;
                                }
                            }
                            if (canAdd)
                            {
                                checkedItems.Add(item);
                            }
                        }
                    }
                    if (checkedItems.Count > 0)
                    {
                        combosV.Add(checkedItems);
                    }
                }
            }
        }
        return CalculateFigureType(combosH, combosV);
    }

    /// <summary>
    /// Merges runs that cross into single combos and sorts the rest by length. A horizontal run
    /// joins the first vertical run that shares an item. That shared item becomes the center, and
    /// every horizontal run touching the vertical one is marked used, so it is not processed again.
    /// </summary>
    ComboInfoContainer CalculateFigureType(List<List<BaseItem>> combosH, List<List<BaseItem>> combosV)
    {
        List<List<BaseItem>> usedV = new List<List<BaseItem>>();
        List<List<BaseItem>> usedH = new List<List<BaseItem>>();
        ComboInfoContainer container = new ComboInfoContainer();
        foreach (List<BaseItem> lH in combosH)
        {
            if (!usedH.Contains(lH))
            {
                bool isCrossCombo = false;
                BaseItem center = null;
                foreach (BaseItem itemH in lH)
                {
                    foreach (List<BaseItem> lV in combosV)
                    {
                        if (lV.Contains(itemH))
                        {
                            foreach (BaseItem itemV in lV)
                            {
                                foreach (List<BaseItem> lH2 in combosH)
                                {
                                    if (lH2.Contains(itemV))
                                    {
                                        if (!usedH.Contains(lH2))
                                        {
                                            usedH.Add(lH2);

                                        }
                                    }
                                }
                            }
                            isCrossCombo = true;
                            center = itemH;
                            if (!usedV.Contains(lV))
                            {
                                usedV.Add(lV);
                            }
                            // Only the first vertical run containing a given horizontal item is
                            // taken.
                            break;
                        }
                    }
                }
                // Vertical runs absorbed into a cross are removed, so the final vertical loop does
                // not count them again.
                foreach (List<BaseItem> used in usedV)
                {
                    if (combosV.Contains(used))
                    {
                        combosV.Remove(used);
                    }
                }
                if (isCrossCombo)
                {
                    CombinationInfo connectedList = new CombinationInfo();
                    connectedList.Center = center;
                    foreach (BaseItem i in lH)
                    {
                        if (i != center)
                        {
                            if (!connectedList.Items.Contains(i))
                            {
                                connectedList.Items.Add(i);
                            }
                        }
                    }

                    foreach (List<BaseItem> list in usedV)
                    {
                        foreach (BaseItem i in list)
                        {
                            if (i != center)
                            {
                                if (!connectedList.Items.Contains(i))
                                {
                                    connectedList.Items.Add(i);
                                }
                            }
                        }
                    }
                    // Six or more items besides the center make a super long tile, otherwise a
                    // cross. A 3-by-3 L or T has four other items and becomes a cross. A row of
                    // five crossed by a run of three has six others and becomes super long.
                    if (connectedList.Items.Count >= 6)
                    {
                        List<BaseItem> superLongItems = new List<BaseItem>(connectedList.Items);
                        if (!superLongItems.Contains(center))
                        {
                            superLongItems.Add(center);
                        }
                        Debug.Log(superLongItems.Count);
                        AddToHolder(superLongItems, container, FigureType.SuperLong);
                    }
                    else
                    {
                        container.Crosses.Add(connectedList);
                    }                            
                }
                else
                {
                    // A lone run of three is simple, four is long horizontal, and five or more is
                    // super long.
                    if (lH.Count < 4)
                    {
                        AddToHolder(lH, container, FigureType.Simple);
                    }
                    else if (lH.Count < 5)
                    {
                        AddToHolder(lH, container, FigureType.LongHorizontal);
                    }
                    else
                    {
                        AddToHolder(lH, container, FigureType.SuperLong);
                    }
                }
            }
        }

        // Leftover vertical runs use the same thresholds: three simple, four long vertical, five
        // or more super long.
        foreach (List<BaseItem> lV in combosV)
        {
            if (lV.Count < 4)
            {
                AddToHolder(lV, container, FigureType.Simple);
            }
            else if (lV.Count < 5)
            {
                AddToHolder(lV, container, FigureType.LongVertical);
            }
            else
            {
                AddToHolder(lV, container, FigureType.SuperLong);
            }
        }

        return container;
    }

    /// <summary>
    /// Picks the combo center: the first swapped item if it is in the list, else the second, else
    /// the middle item (index 2 of 5). A special tile as center is replaced by the first simple
    /// tile in the list.
    /// </summary>
    void AddToHolder(List<BaseItem> list, ComboInfoContainer container, FigureType type)
    {
        BaseItem combCenterItem = null;
        CombinationInfo newInfo = new CombinationInfo();
        foreach (BaseItem item in list)
        {
            if (item == _firstSwapItem)
            {
                combCenterItem = item;
                break;
            }
        }
        if (combCenterItem == null)
        {
            foreach (BaseItem item in list)
            {
                if (item == _secondSwapItem)
                {
                    combCenterItem = item;
                    break;
                }
            }
        }
        if (combCenterItem == null)
        {
            combCenterItem = list[list.Count / 2];
        }

        if (combCenterItem is Tile)
        {
            Tile combTile = combCenterItem as Tile;
            if (combTile.GetSuperType() != FigureType.Simple)
            {
                foreach (BaseItem item in list)
                {
                    // Items here passed CheckCanMakeCombo, which accepts only Tiles, so the cast
                    // holds.
                    if ((item as Tile).GetSuperType() == FigureType.Simple)
                    {
                        combCenterItem = item;
                        break;
                    }
                }
            }            
        }

        newInfo.Center = combCenterItem;
        foreach (BaseItem i in list)
        {
            if (i != combCenterItem)
            {
                newInfo.Items.Add(i);
            }
        }

        // If even the final center is special, the whole combo is filed as Simple whatever the
        // figure type.
        bool isSimple = false;
        if (combCenterItem is Tile && (combCenterItem as Tile).GetSuperType() != FigureType.Simple)
        {
            isSimple = true;
        }
        
        if (!isSimple)
        {
            switch (type)
            {
                case FigureType.Simple: container.Simple.Add(newInfo); break;
                case FigureType.Cross: container.Crosses.Add(newInfo); break;
                case FigureType.LongHorizontal: container.LongHorizontal.Add(newInfo); break;
                case FigureType.LongVertical: container.LongVertical.Add(newInfo); break;
                case FigureType.SuperLong: container.SuperLong.Add(newInfo); break;
            }
        }
        else
        {
            container.Simple.Add(newInfo);
        }

        
    }

    /// <summary>
    /// Same-color effect of a super long swap: the partner plus every comboable tile on the board
    /// of the partner's type.
    /// </summary>
    ComboInfoContainer GetSameColorsItems(BaseItem item, BaseItem superItem)
    {
        ComboInfoContainer container = new ComboInfoContainer();
        CombinationInfo newInfo = new CombinationInfo();
        newInfo.Center = superItem;
        newInfo.Items.Add(item);
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] != item && _mainField[i, j] != superItem && CheckCanMakeCombo(i, j))
                {
                    if (_mainField[i, j].Type == item.Type)
                    {
                        newInfo.Items.Add(_mainField[i, j]);
                    }
                }
            }
        }
        container.SameColor.Add(newInfo);
        return container;
    }

    /// <summary>
    /// Win-mode version: takes every comboable tile of one randomly drawn type.
    /// </summary>
    CombinationInfo GetSameColorsItemsRandom(BaseItem superItem)
    {
        CombinationInfo newInfo = new CombinationInfo();
        newInfo.Center = superItem;
        ItemType type = GetAvaliableRandomItem(ItemType.Hole);
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (CheckCanMakeCombo(i, j) && _mainField[i, j].Type == type)
                {
                    newInfo.Items.Add(_mainField[i, j]);
                }
            }
        }
        return newInfo;
    }

    /// <summary>
    /// Appends every tile-type cell of one random type, without the combo-lock check, and returns
    /// how many it added.
    /// </summary>
    public int GetRandomColorItems(List<BaseItem> listToAdd)
    {
        int counter = 0;
        ItemType type = GetAvaliableRandomItem(ItemType.Hole);
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (IsTile(_mainField[i, j].Type) && _mainField[i, j].Type == type)
                {
                    listToAdd.Add(_mainField[i, j]);
                    counter ++;
                }
            }
        }
        return counter;
    }

    /// <summary>
    /// Draws an integer from 1 up to one less than the color count and casts it to ItemType, so
    /// only the list's count is used, not its entries. If the draw equals prevType, it moves up by
    /// one, or down at the top. For example, with six colors and prevType 5, a draw of 5 becomes 4.
    /// </summary>
    ItemType GetAvaliableRandomItem(ItemType prevType = 0)
    {
        List<ItemType> avaliable = FieldGenerator.GetAvailableTileColors();
        int result = UnityEngine.Random.Range(1, avaliable.Count);
        if (prevType == 0)
        {
            return (ItemType)result;
        } 
        if ((int)prevType == result)
        {
            if (result < avaliable.Count - 1)
            {
                result++;
            }
            else if (result > 0)
            {
                result--;
            }
            return (ItemType)result;
        }
        return (ItemType)result;
    }

    /// <summary>
    /// Collects every tile and super long tile except the swapped pair. The first item is the
    /// center and the second item is listed first.
    /// </summary>
    ComboInfoContainer GetAllDamagableItems(BaseItem firstItem, BaseItem secondItem, ItemType firstType, ItemType secondType)
    {
        ComboInfoContainer container = new ComboInfoContainer();
        CombinationInfo newInfo = new CombinationInfo();
        newInfo.Center = firstItem;
        newInfo.Items.Add(secondItem);
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] != null)
                {
                    if (IsTile(_mainField[i, j].Type) || _mainField[i, j].Type == ItemType.SuperLongTile)
                    {
                        if (_mainField[i, j] != firstItem && _mainField[i, j] != secondItem)
                        {
                            newInfo.Items.Add(_mainField[i, j]);
                        }
                    }
                }
            }
        }
        container.SameColor.Add(newInfo);
        return container;
    }

    /// <summary>
    /// Win-mode trigger list. Each super long tile gets a random-color hit in SameColor. Each long
    /// or cross tile gets a center-only Simple entry, which the destroyer fires as that tile's own
    /// effect.
    /// </summary>
    ComboInfoContainer GetSuperItems()
    {
        ComboInfoContainer container = new ComboInfoContainer();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] != null)
                {
                    if (_mainField[i, j].Type == ItemType.SuperLongTile)
                    {
                        container.SameColor.Add(GetSameColorsItemsRandom(_mainField[i, j]));
                    }
                    if (IsTile(_mainField[i, j].Type))
                    {
                        Tile tempTile = _mainField[i, j] as Tile;
                        if (tempTile != null)
                        {
                            CombinationInfo newInfo = null;
                            if (IsLongHorizontal(tempTile))
                            {
                                newInfo = new CombinationInfo();
                                newInfo.Center = _mainField[i, j];
                            }
                            else if (IsLongVertical(tempTile))
                            {
                                newInfo = new CombinationInfo();
                                newInfo.Center = _mainField[i, j];
                            }
                            else if (IsCross(tempTile))
                            {
                                newInfo = new CombinationInfo();
                                newInfo.Center = _mainField[i, j];
                            }
                            if (newInfo != null)
                            {
                                container.Simple.Add(newInfo);
                            }
                        }
                       
                    }
                }
            }
        }
        return container;
    }

    /// <summary>
    /// Relies on enum order: only types strictly between NoneItem and BottomItem count as tiles, so
    /// reordering ItemType changes this test.
    /// </summary>
    public bool IsTile(ItemType type)
    {
        if (type > ItemType.NoneItem && type < ItemType.BottomItem)
        {
            return true;
        }
        return false;
    }

    public bool IsSuperLongOnLocust(SelectableItem item)
    {
        if (item.Type == ItemType.SuperLongTile)
        {
            Tile tile = item as Tile;
            if (tile != null && tile.IsOnLocust())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsSuperLongOnCocoon(SelectableItem item)
    {
        if (item.Type == ItemType.SuperLongTile)
        {
            Tile tile = item as Tile;
            if (tile != null && tile.IsOnCocoon())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Bottom items are the generic BottomItem and the listed collectable kinds; they are collected
    /// when they reach the bottom.
    /// </summary>
    public bool IsBottomItem(ItemType type)
    {
        return type == ItemType.BottomItem || type == ItemType.Bottle || type == ItemType.Wheel || 
            type == ItemType.Manure || type == ItemType.Bailer || type == ItemType.Glove || type == ItemType.Hose || type == ItemType.Anchor;
    }

    bool IsSuperLong(Tile item)
    {
        if (item.GetSuperType() == FigureType.SuperLong)
        {
            return true;
        }
        return false;
    }

    bool IsLongHorizontal(Tile item)
    {
        if (item.GetSuperType() == FigureType.LongHorizontal)
        {
            return true;
        }
        return false;
    }

    public bool IsLongVertical(Tile item)
    {
        if (item.GetSuperType() == FigureType.LongVertical)
        {
            return true;
        }
        return false;
    }

    public bool IsCross(Tile item)
    {
        if (item.GetSuperType() == FigureType.Cross)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Collects bottom items with nothing in the rows below them that is a tile, the plain
    /// BottomItem type, a worm fly, a cabbage or a cannon. For example, a bottle with only empty
    /// cells under it is collected. Other item types below it, including other collectable kinds,
    /// do not block.
    /// </summary>
    void AddBottomItems(ComboInfoContainer containerToAdd)
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (IsBottomItem(_mainField[i, j].Type))
                {
                    bool hasBlockade = false;
                    for (int k = j + 1; k < Constants.FIELD_SIZE; k ++)
                    {
                        if (_mainField[i, k] != null && (IsTile(_mainField[i, k].Type) || _mainField[i, k].Type == ItemType.BottomItem || _mainField[i, k].Type == ItemType.WormFly || _mainField[i, k].Type == ItemType.Cabbage || _mainField[i, k].Type == ItemType.Cannon))
                        {
                            hasBlockade = true;
                            break;
                        }
                    }
                    if (!hasBlockade)
                    {
                        containerToAdd.BottomItems.Add(_mainField[i, j]);
                    }                    
                }
            }
        }
    }

    /// <summary>
    /// Returns true at the first possible move found. Each cell tests every neighbour in both line
    /// orientations, then the special-tile pair swaps. The literal 7 and 0 bounds gate the
    /// neighbour lookups. The order matters: every check overwrites _hintingItems, so the check
    /// that succeeds leaves its pair there.
    /// </summary>
    bool CheckPossibleMoves()
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (i < 7 && CheckMatching(i, j, _mainField[i + 1, j] as SelectableItem, i + 1, j))                
                    return true;                
                if (i > 0 && CheckMatching(i, j, _mainField[i - 1, j] as SelectableItem, i - 1, j))                
                    return true;                
                if (j < 7 && CheckMatching(i, j, _mainField[i, j + 1] as SelectableItem, i, j + 1, true))                
                    return true;                
                if (j > 0 && CheckMatching(i, j, _mainField[i, j - 1] as SelectableItem, i, j - 1, true))                
                    return true;                
                if (i < 7 && CheckMatching(i, j, _mainField[i + 1, j] as SelectableItem, i + 1, j, true))                
                    return true;                
                if (i > 0 && CheckMatching(i, j, _mainField[i - 1, j] as SelectableItem, i - 1, j, true))                
                    return true;                
                if (j < 7 && CheckMatching(i, j, _mainField[i, j + 1] as SelectableItem, i, j + 1))                
                    return true;                
                if (j > 0 && CheckMatching(i, j, _mainField[i, j - 1] as SelectableItem, i, j - 1))                
                    return true;
                if (CheckSuperLong(i, j, i, j + 1))                
                    return true;
                if (CheckSuperLong(i, j, i + 1 , j))                
                    return true;
                if (CheckSuperLong(i, j, i, j - 1))
                    return true;
                if (CheckSuperLong(i, j, i - 1, j))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A super long tile can move onto any movable tile-type neighbour. A long or cross tile needs
    /// a long or cross neighbour. A neighbour out of range returns false after the hint list is
    /// cleared.
    /// </summary>
    public bool CheckSuperLong(int i, int j, int sI, int sJ)
    {
        _hintingItems = new List<BaseItem>();
        if (sI < 0 || sJ < 0 || sI > 7 || sJ > 7 || !(_mainField[i, j] is Tile))
        {
            return false;
        }            
        Tile itemOne = _mainField[i, j] as Tile;
        switch (itemOne.GetSuperType())
        {
            case FigureType.SuperLong:
                {
                    if (CheckCanMove(sI, sJ) && IsTile(_mainField[sI, sJ].Type) && CheckCanMove(i, j))
                    {
                        _hintingItems.Add(itemOne);
                        _hintingItems.Add(_mainField[sI, sJ]);
                        return true;
                    }
                    break;
                }
            case FigureType.LongHorizontal:
            case FigureType.LongVertical:
            case FigureType.Cross:
                {
                    if (CheckCanMove(sI, sJ) && CheckCanMove(i, j) && _mainField[sI, sJ] is Tile)
                    {
                        Tile itemTwo = _mainField[sI, sJ] as Tile;
                        if (itemTwo.GetSuperType() == FigureType.Cross || itemTwo.GetSuperType() == FigureType.LongVertical || itemTwo.GetSuperType() == FigureType.LongHorizontal)
                        {
                            _hintingItems.Add(itemOne);
                            _hintingItems.Add(itemTwo);
                            return true;
                        }
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Tests whether moving item from (sI,sJ) into (i,j) would put it beside two matching tiles in
    /// one line. When vertical is false it scans (i, j−2..j+2); otherwise it scans (i−2..i+2, j).
    /// Both cells must allow moves. Null counts as movable, so the null test below is still needed.
    /// </summary>
    bool CheckMatching(int i, int j, SelectableItem item, int sI, int sJ, bool vertical = false)
    {
        _hintingItems = new List<BaseItem>();
        BaseItem cellItem = _mainField[i, j];
        if (!CheckCanMove(i, j))
        {
            return false;
        }
        if (!CheckCanMove(sI, sJ))
        {
            return false;
        }
        if (item == null || cellItem == null)
        {
            return false;
        }
        
        List<SelectableItem> similarItems = new List<SelectableItem>();
        if (!vertical)
        {
            // Needs two consecutive hits, treating j−1 and j+1 as neighbours because the centre is
            // skipped. Patterns XX_, X_X and _XX succeed. An empty cell, a non-tile, a mismatch or
            // the moved item itself resets the count. Cells off the board are passed over without
            // a reset.
            for (int c = -2; ((c <= 2) && (similarItems.Count < 2)); c++)
            {
                if (c == 0)
                {
                    continue;
                }
                if (j + c < 0 || j + c > 7)
                {
                    
                }
                else
                {
                    if (_mainField[i, j + c] == null)
                    {
                        similarItems = new List<SelectableItem>();
                    }
                    else
                    {
                        if (j + c >= 0 && j + c < Constants.FIELD_SIZE)
                        {
                            if (IsTile(_mainField[i, j + c].Type) == false)
                            {
                                similarItems = new List<SelectableItem>();
                                continue;
                            }
                            if (_mainField[i, j + c].Type == item.Type && _mainField[i, j + c] != item && CheckCanMakeCombo(i, j + c))
                            {
                                similarItems.Add(_mainField[i, j + c] as SelectableItem);
                            }
                            else
                            {
                                similarItems = new List<SelectableItem>();
                            }
                        }
                    }
                    
                }
            }
        }
        else
        {
            for (int c = -2; ((c <= 2) && (similarItems.Count < 2)); c++)
            {
                if (c == 0)
                {
                    continue;
                }
                if (i + c < 0 || i + c > 7)
                {
                    
                }
                else
                {
                    if (_mainField[i + c, j] == null)
                    {
                        similarItems = new List<SelectableItem>();
                    }
                    else
                    {
                        if (i + c >= 0 && i + c < Constants.FIELD_SIZE)
                        {
                            if (IsTile(_mainField[i + c, j].Type) == false)
                            {
                                similarItems = new List<SelectableItem>();
                                continue;
                            }
                            if (_mainField[i + c, j].Type == item.Type && _mainField[i + c, j] != item && CheckCanMakeCombo(i + c, j))
                            {
                                similarItems.Add(_mainField[i + c, j] as SelectableItem);
                            }
                            else
                            {
                                similarItems = new List<SelectableItem>();
                            }
                        }
                    }
                    
                }
            }
        }
        
        // On success, the hint pair is the moving item and the item in the target cell.
        if (similarItems.Count == 2)
        {
            _hintingItems.Add(item);
            if (_mainField[i, j] is SelectableItem)
            {
                _hintingItems.Add(_mainField[i, j] as SelectableItem);
            }
            return true;
        }
        return false;
    }

    bool IsTileSnail(int i, int j)
    {
        if (_mainField[i, j] is Tile)
        {
            Tile tile = _mainField[i, j] as Tile;
            if (tile != null && tile.isTileSnail())
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Null cells count as movable. A tile moves unless it is locked, blocked, on spread, locust,
    /// net, root or cocoon. Moles and cannons never move. Bottom items move unless they are held.
    /// Other MovingItems move, and anything else stays fixed.
    /// </summary>
    bool CheckCanMove(int i, int j)
    {
        if (_mainField[i, j] == null)
        {
            return true;
        }
        if (_mainField[i, j] is Tile)
        {
            Tile tile = _mainField[i, j] as Tile;
            return !(tile.IsUpperLocked() || tile.IsInUpperBlock() || tile.IsOnSpread() || tile.IsOnLocust() || tile.IsOnNet() || tile.IsOnRoot() || tile.IsOnCocoon());
        }
        if (_mainField[i, j] is MovingItem)
        {
            if (_mainField[i, j] is Mole)
            {
                return false;
            }
            if (_mainField[i, j] is Cannon)
            {
                return false;
            }
            if (_mainField[i, j] is BottomItem && ((_mainField[i, j] as BottomItem).IsOnNet() || (_mainField[i, j] as BottomItem).IsOnRoot() ||
                (_mainField[i, j] as BottomItem).IsUpperLocked() || (_mainField[i, j] as BottomItem).IsOnSpread() || (_mainField[i, j] as BottomItem).IsInUpperBlock()))
            {
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only tile-type Tiles that are not in an upper block, on spread, on root or on cocoon can
    /// combo. Netted, locust-covered and upper-locked tiles can still combo even though
    /// CheckCanMove keeps them in place.
    /// </summary>
    bool CheckCanMakeCombo(int i, int j)
    {
        if (IsTile(_mainField[i,j].Type))
        {
            if (_mainField[i, j] is Tile)
            {
                Tile tile = _mainField[i, j] as Tile;
                return !(tile.IsInUpperBlock() || tile.IsOnSpread() || tile.IsOnRoot() || tile.IsOnCocoon());
            }            
        }
        return false;
    }
    
    /// <summary>
    /// Stops the jump on the current hint items and disarms the timer.
    /// </summary>
    void StopHint()
    {
        foreach (BaseItem item in _hintingItems)
        {
            (item as SelectableItem).StopJumpAnim();
        }
        _isHintStarted = false;
        _isHintShowed = false;
    }

    /// <summary>
    /// Arms the hint timer from zero; Update shows the hint after HINT_TIME seconds.
    /// </summary>
    void StartHint()
    {
        _isHintStarted = true;
        _hintTimer = 0;
        _isHintShowed = false; 
    }    
    
    /// <summary>
    /// Grows spread by one cell per turn. Candidates are the clear neighbours of every spread tile
    /// or bottom item. A neighbour of two spread cells is listed twice, which doubles its chance.
    /// Nothing grows if spread was damaged this turn.
    /// </summary>
    void CreateSpread()
    {
        List<SelectableItem> canBeDamaged = new List<SelectableItem>();
        
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField != null)
                {
                    if (_mainField[i, j] is Tile)
                    {
                        Tile tile = _mainField[i, j] as Tile;
                        if (tile.IsOnSpread())
                        {
                            GetNearTileClear(tile.Coords, canBeDamaged);
                        }
                    }
                    else if(_mainField[i, j] is BottomItem)
                    {
                        BottomItem item = _mainField[i, j] as BottomItem;
                        if (item.IsOnSpread())
                        {
                            GetNearTileClear(item.Coords, canBeDamaged);
                        }
                    }
                }

            }
        }
        if (canBeDamaged.Count > 0)
        {
            int rndIndex = UnityEngine.Random.Range(0, canBeDamaged.Count);
            if (!_isSpreadDamagedInThisTurn)
            {
                SoundManager.PlaySound(SoundType.Sand);
                canBeDamaged[rndIndex].SetSpreadState(true);
            }
        }
    }

    /// <summary>
    /// Counts down every explosive tile. explodeCoords keeps the last explosive tile in scan order,
    /// with (3,3) as the start value. On an explosion the bribe window opens and is polled each
    /// frame; an accepted bribe adds time to all explosives instead. The effect is not waited on:
    /// input stays locked through _echinusEffect while SnailLogic runs next.
    /// </summary>
    private IEnumerator InformExplosive()
    {
        bool isEchinusExplodes = false;
        ItemCoords explodeCoords = new ItemCoords(3, 3);

        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField != null && _mainField[i, j] is Tile)
                {
                    Tile tile = _mainField[i, j] as Tile;
                    if (tile.IsExplosive())
                    {
                        isEchinusExplodes |= tile.DecreaseExplosive();
                        explodeCoords = tile.Coords;
                    }
                }
            }
        }
        if (isEchinusExplodes)
        {
            TaskController.bribeResult = false;
            TaskController.openedBribeWindow = true;
            TaskController.ShowBribeExplosionWindow();

            do
            {
                yield return new WaitForEndOfFrame();
            } while (TaskController.openedBribeWindow);

            if (TaskController.bribeResult)
            {
                AddTimeToExplosions();              
                isEchinusExplodes = false;
            }
        }

        if (isEchinusExplodes)
        {
            _echinusEffect = true;
            SoundManager.PlaySound(SoundType.ExplosionBomb);
            ParticlesController.ShowEchinusEffect(explodeCoords, OnEhinusEffectFinished);
        }
        yield return null;
    }


    /// <summary>
    /// Both active and delayed explosives receive extra time.
    /// </summary>
    public void AddTimeToExplosions()
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField != null && _mainField[i, j] is Tile)
                {
                    Tile tile = _mainField[i, j] as Tile;
                    if (tile.IsExplosive() || tile.IsDelayedExplosive)
                    {
                        tile.IncreaseExplosive();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlocks input and reports the explosion to the task controller.
    /// </summary>
    void OnEhinusEffectFinished()
    {
        _echinusEffect = false;
        TaskController.ReportTileExplosion();
    }

    /// <summary>
    /// Moves each locust once to a random legal cell. A tile that blocks a locust keeps it in
    /// place. A nest under a locust skips its next turn. Candidate cells come from the locust's own
    /// move offsets, kept inside the board and filtered by CanStepOn.
    /// </summary>
    IEnumerator LocustLogic()
    {
        _itemsMoveController.Prepare();
        foreach (Locust locust in _locusts)
        {
            if (_mainField[locust.Coords.I, locust.Coords.J] is Tile && Locust.IsBlockedBy(_mainField[locust.Coords.I, locust.Coords.J] as Tile)) {
                continue;
            }

            if (_mainField[locust.Coords.I, locust.Coords.J] is Nest) {
                (_mainField[locust.Coords.I, locust.Coords.J] as Nest).SkipNextTurn();
            }
            List<ItemCoords> deltaCoords = locust.GetAllPossibleMoves();
            List<ItemCoords> possibleMoves = new List<ItemCoords>(); 
            foreach (ItemCoords delta in deltaCoords)
            {
                ItemCoords resultCoords = new ItemCoords(locust.Coords.I + delta.I, locust.Coords.J + delta.J);
                if (resultCoords.I >= 0 && resultCoords.I < Constants.FIELD_SIZE && resultCoords.J >= 0 && resultCoords.J < Constants.FIELD_SIZE)
                {
                    if (locust.CanStepOn(_mainField[resultCoords.I, resultCoords.J]))
                    {
                        possibleMoves.Add(resultCoords);
                    }
                }
            }
            if (possibleMoves.Count > 0)
            { 
                // The locust state moves from the old tile to the new one before the jump is
                // queued.
                if (_mainField[locust.Coords.I, locust.Coords.J] is Tile)
                {
                    (_mainField[locust.Coords.I, locust.Coords.J] as Tile).SetLocustState(false);
                }
                MoveInfo moveInfo = new MoveInfo(locust, possibleMoves[UnityEngine.Random.Range(0, possibleMoves.Count)]);
                (_mainField[moveInfo.Position.I, moveInfo.Position.J] as Tile).SetLocustState(true);
                locust.Coords = moveInfo.Position;
                locust.AnimateJump();
                _itemsMoveController.AddItemToMove(moveInfo);
            }
        }
        
        // The Locust reason leads OnStepFinished to NestLogic once the jumps finish and the board
        // settles.
        reasonOfFieldMovement = ReasonsOfAMess.Locust;
        _itemsMoveController.StartMove(OnCombosDestroyed);
        yield return null;
    }

    /// <summary>
    /// Returns the last locust at those coordinates, or null.
    /// </summary>
    public Locust GetLocust(ItemCoords coords)
    {
        Locust locust = null;
        foreach (Locust other in _locusts)
        {
            if (other.Coords.I == coords.I && other.Coords.J == coords.J)
            {
                locust = other;
                
            }
        }
        return locust;
    }
    
    /// <summary>
    /// Adds at most one locust per cell. It is drawn at z −1, in front of the tile, which is marked
    /// as carrying a locust.
    /// </summary>
    public void AddLocust(ItemCoords coords, int level = 1)
    {
        if (GetLocust(coords) == null)
        {
            BaseItem locustItem = FieldGenerator.GenerateLocust();
            (locustItem as Locust).LocustLevel = level;
            locustItem.InitAtPosition(coords, new Vector3(locustItem.GetLocalPosition(coords).x, locustItem.GetLocalPosition(coords).y, -1), FieldParent, ItemType.Locust, this);
            _locusts.Add(locustItem as Locust);
            if (_mainField[coords.I, coords.J] is Tile)
            {
                (_mainField[coords.I, coords.J] as Tile).SetLocustState(true);
            }
        }
    }

    /// <summary>
    /// Clears the locust state on the tile under the locust, then removes and destroys it.
    /// </summary>
    public void DestroyLocust(Locust locust)
    {
        (_mainField[locust.Coords.I, locust.Coords.J] as Tile).SetLocustState(false);
        _locusts.Remove(locust);
        Destroy(locust.gameObject);
    }

    /// <summary>
    /// Each positive value in the level's locust grid places a locust with that value as its level.
    /// </summary>
    void InitLocusts()
    {
        _locusts = new List<Locust>();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (data.Locust[i, j] > 0)
                {
                    AddLocust(new ItemCoords(i, j), data.Locust[i, j]);
                }
            }

        }
    }

    /// <summary>
    /// A nest takes a step only when at least one orthogonal neighbour is a Tile without a cocoon.
    /// The LocustNest reason leads to the butterfly stage.
    /// </summary>
    IEnumerator NestLogic()
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Nest && CheckFreeOfCocoonSurround(_mainField[i, j].Coords))
                {
                    (_mainField[i, j] as Nest).NestStep();
                }
            }
        }
        reasonOfFieldMovement = ReasonsOfAMess.LocustNest;
        OnCombosDestroyed();
        yield return null;
    }

    /// <summary>
    /// Each breaker jumps to a different random cell that TileBreaker.CanJump accepts and that has
    /// no snail lair. Breakers left over when candidates run out stay where they are. With no
    /// breakers, the tile-breaker reason is set at once and the board settles.
    /// </summary>
    IEnumerator TileBreakerLogic()
    {
        if (_destroyers.Count > 0)
        {
            List<BaseItem> availableTiles = new List<BaseItem>();
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                for (int j = 0; j < Constants.FIELD_SIZE; j++)
                {
                    if (TileBreaker.CanJump(_mainField[i, j]) && _backField[i, j] is SnailLair == false)
                    {
                        availableTiles.Add(_mainField[i, j]);
                    }
                }
            }
            _itemsMoveController.Prepare();
            foreach (TileBreaker breaker in _destroyers)
            {
                if (availableTiles.Count > 0)
                {
                    BaseItem rndTile = availableTiles[UnityEngine.Random.Range(0, availableTiles.Count)];
                    availableTiles.Remove(rndTile);
                    MoveInfo moveInfo = new MoveInfo(breaker, rndTile.Coords);
                    breaker.Coords = moveInfo.Position;
                    _itemsMoveController.AddItemToMove(moveInfo);
                }
            }
            _itemsMoveController.StartMove(OnTileBreakerMoveFinished);
        }
        else
        {
            reasonOfFieldMovement = ReasonsOfAMess.TileBreakerFinished;
            OnCombosDestroyed();
        }
        yield return null;
    }

    /// <summary>
    /// After the jumps, every Breaked cell advances one step; the TileBreakerFinished reason then
    /// opens the second stage.
    /// </summary>
    public void OnTileBreakerMoveFinished()
    {
        UpdateBreakedStep();
        reasonOfFieldMovement = ReasonsOfAMess.TileBreakerFinished;
        OnCombosDestroyed();
    }

    /// <summary>
    /// Replaces a Tile with a new Breaked item at z −1 and returns the tile to the pool. Any other
    /// item is left as it is.
    /// </summary>
    public void ChangeTileToBreaked(ItemCoords coords)
    {
        BaseItem item = _mainField[coords.I, coords.J];
        if (item is Tile)
        {
            PoolController.ReleaseItem(item as MovingItem);
            _mainField[coords.I, coords.J] = null;
            BaseItem newBreaked = FieldGenerator.GenerateBreaked();
            newBreaked.InitAtPosition(coords, new Vector3(item.GetLocalPosition(coords).x, item.GetLocalPosition(coords).y, -1), FieldParent, ItemType.Breaked, this);
            
            _mainField[coords.I, coords.J] = newBreaked;
        }
    }

    public void UpdateBreakedStep()
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if ((_mainField[i, j]) is Breaked)
                {
                    (_mainField[i, j] as Breaked).BreakedStep();
                }
            }

        }
    }

    /// <summary>
    /// The cell is left null, so the next MoveBottom refills it.
    /// </summary>
    public void DestroyBreaked(ItemCoords c)
    {
        Destroy(_mainField[c.I, c.J].gameObject);
        _mainField[c.I, c.J] = null;
    }

    /// <summary>
    /// Creates one breaker for each Breaked cell present at load.
    /// </summary>
    void InitDestroyers()
    {
        _destroyers = new List<TileBreaker>();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Breaked)
                {
                    AddTileBreaker(new ItemCoords(i,j));
                }
            }

        }
    }
    
    /// <summary>
    /// Breakers are drawn at z −2, in front of locusts and tiles.
    /// </summary>
    void AddTileBreaker(ItemCoords coords)
    {
        BaseItem destroyerItem = FieldGenerator.GenerateTileBreaker();
        destroyerItem.InitAtPosition(coords,
            new Vector3(destroyerItem.GetLocalPosition(coords).x, destroyerItem.GetLocalPosition(coords).y, -2),
            FieldParent, ItemType.TileBreaker, this);
        _destroyers.Add(destroyerItem as TileBreaker);
    }

    /// <summary>
    /// Skipped for the whole turn if net was damaged. Otherwise each spider spreads net to one
    /// random catchable tile, found by walking from its four neighbours through connected netted
    /// tiles without cocoons.
    /// </summary>
    IEnumerator SpiderLogic()
    {
        if (_isNetDamagedInThisTurn == true)
        {
            yield break;
        }
        yield return new WaitForSeconds(0.1f);
        List<Spider> spiders = new List<Spider>();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Spider)
                {
                    spiders.Add(_mainField[i, j] as Spider);
                }
            }
        }
        foreach (Spider spider in spiders)
        {
            List<Tile> walkedNet = new List<Tile>();
            List<Tile> candidates = new List<Tile>();
            NetCandidatesAdd(new ItemCoords(spider.Coords.I, spider.Coords.J - 1), candidates, walkedNet);
            NetCandidatesAdd(new ItemCoords(spider.Coords.I + 1, spider.Coords.J), candidates, walkedNet);
            NetCandidatesAdd(new ItemCoords(spider.Coords.I, spider.Coords.J + 1), candidates, walkedNet);
            NetCandidatesAdd(new ItemCoords(spider.Coords.I - 1, spider.Coords.J), candidates, walkedNet);
            if (candidates.Count > 0)
            {
                candidates[UnityEngine.Random.Range(0, candidates.Count)].SetNetState(true, true);
                spider.PlayWeaverAnim();
            }
        }
    }

    /// <summary>
    /// Recursive flood fill. WalkedNets stops cells from being revisited. Any visited cell that
    /// Net.CanCatch accepts becomes a candidate, including plain tiles at the edge of the net
    /// region.
    /// </summary>
    void NetCandidatesAdd(ItemCoords coords, List<Tile> candidatesToAdd, List<Tile> WalkedNets)
    {
        if (coords.I < 0 || coords.I >= Constants.FIELD_SIZE || coords.J < 0 || coords.J >= Constants.FIELD_SIZE)
        {
            return;
        }
        if (_mainField[coords.I, coords.J] == null)
        {
            return;
        }
        if (!(_mainField[coords.I, coords.J] is Tile))
        {
            return;
        }
        if (!(_mainField[coords.I, coords.J] as Tile).IsOnCocoon() && (_mainField[coords.I, coords.J] as Tile).IsOnNet() && !WalkedNets.Contains(_mainField[coords.I, coords.J] as Tile))
        {
            WalkedNets.Add(_mainField[coords.I, coords.J] as Tile);
            NetCandidatesAdd(new ItemCoords(coords.I, coords.J - 1), candidatesToAdd, WalkedNets);
            NetCandidatesAdd(new ItemCoords(coords.I + 1, coords.J), candidatesToAdd, WalkedNets);
            NetCandidatesAdd(new ItemCoords(coords.I, coords.J + 1), candidatesToAdd, WalkedNets);
            NetCandidatesAdd(new ItemCoords(coords.I - 1, coords.J), candidatesToAdd, WalkedNets);
        }
        if (Net.CanCatch(_mainField[coords.I, coords.J]))
        {
            if (candidatesToAdd.Contains(_mainField[coords.I, coords.J] as Tile) == false)
            {
                candidatesToAdd.Add(_mainField[coords.I, coords.J] as Tile);
            }
        }
    }
    
    /// <summary>
    /// Scans lairs in row-major order. When a lair's UpdateSnailSpawn allows a spawn, the snail
    /// appears on its tile if that tile is free. Otherwise it appears on the first free lair in
    /// scan order. If none is free, SpawnSnailAtAnotherLair returns the home tile and nothing
    /// spawns.
    /// </summary>
    IEnumerator SnailLairLogic() {

        for (int j = 0; j < Constants.FIELD_SIZE; j++)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_backField[i, j] is SnailLair && _mainField[i, j] is Tile)
                {
                    Tile temp = _mainField[i, j] as Tile;
                    if ((_backField[i, j] as SnailLair).UpdateSnailSpawn(SnailsOnField))
                    {
                        if (CheckSnailLairReadyToSpawn(temp))
                        {
                            SpawnSnailAtLair(temp, i, j);
                            (_backField[i, j] as SnailLair).SnailWasSpawned();
                            (_backField[i, j] as SnailLair).AnimateLair();
                        }
                        else
                        {
                            // The returned item is compared by coordinates, because the home tile
                            // is returned when no other lair is ready.
                            BaseItem another = SpawnSnailAtAnotherLair(_mainField[i, j]);
                            if (another.Coords.I != _mainField[i,j].Coords.I || another.Coords.J != _mainField[i, j].Coords.J)
                            {
                                Tile anotherLair = another as Tile;
                                SpawnSnailAtLair(anotherLair, i, j);
                                (_backField[i, j] as SnailLair).SnailWasSpawned();
                                (_backField[another.Coords.I, another.Coords.J] as SnailLair).AnimateLair();
                            }
                        }
                    }
                }
            }
        }
        // The destroyed-tile count restarts here. The SnailsLair reason leads to the locust stage.
        TilesDestroyedInTurn = 0;
        reasonOfFieldMovement = ReasonsOfAMess.SnailsLair;
        OnCombosDestroyed();
        yield return null;
    }

    /// <summary>
    /// Returns the first tile over a ready lair, or homeTile when there is none.
    /// </summary>
    BaseItem SpawnSnailAtAnotherLair(BaseItem homeTile) {
        for (int j = 0; j < Constants.FIELD_SIZE; j++)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_backField[i, j] is SnailLair && _mainField[i, j] is Tile)
                {
                    Tile temp = _mainField[i, j] as Tile;
                    if (CheckSnailLairReadyToSpawn(temp))
                    {
                        return _mainField[i, j];
                    }
                }
            }
        }
        return homeTile;
    }

    /// <summary>
    /// Turns a tile into a snail. It raises SnailsOnField, reports the tile as damaged, clears any
    /// explosive, and takes the color from the lair at (i, j). That is the home lair, even when
    /// temp stands on another lair. The super type is reset to simple.
    /// </summary>
    void SpawnSnailAtLair(Tile temp, int i, int j) {
        SnailsOnField++;
        TaskController.ReportTileDamaged(temp, false);
        if (temp.IsExplosive()) {
            temp.ClearExplosive();
        }
        temp.Type = (_backField[i, j] as SnailLair).ChooseSnailColor();
        temp.ChangeSuperType(FigureType.Simple);
        temp.SetSnailState(true);
    }

    /// <summary>
    /// A lair tile can take a snail only if it is not already a snail and carries no lock, cover,
    /// worm or red bug.
    /// </summary>
    bool CheckSnailLairReadyToSpawn(Tile temp) {
        return !temp.isTileSnail() && !temp.IsInUpperBlock() && !temp.IsOnCocoon() && !temp.IsUpperLocked() && !temp.IsOnRoot()
                                    && !temp.IsOnNet() && !temp.IsOnLocust() && !temp.IsOnSpread() && !temp.isWithWorm() && !temp.IsWithRedBug();
    }

    public int CountSnails()
    {
        int snails = 0;
        for (int j = 0; j < Constants.FIELD_SIZE; j++)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_mainField[i, j] is Tile && (_mainField[i, j] as Tile).isTileSnail())
                {
                    snails++;
                }
            }
        }
        return snails;
    }

    /// <summary>
    /// Flags every free snail that can reach the top. If any can, the bribe window opens. A refusal
    /// reports a loss and then waits until blockGameTillLoose is cleared. Afterwards the flagged
    /// snails are destroyed.
    /// </summary>
    IEnumerator SnailLogic()
    {
        _snailsRoute = new Dictionary<ItemCoords, SelectableItem>();
        bool bribeIsRequired = false;
        for (int j = 0; j < Constants.FIELD_SIZE; j++)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_mainField[i, j] is Tile)
                {
                    Tile temp = _mainField[i, j] as Tile;
                    if (_mainField[i, j] != null && temp.isTileSnail() && !temp.IsInUpperBlock() && !temp.IsOnCocoon() && !temp.IsUpperLocked() && !temp.IsOnRoot() && !temp.IsOnNet() && !temp.IsOnLocust() && !temp.IsOnSpread())
                    {                       
                        // Once a bribe is needed, the remaining snails are still checked, so that
                        // each one's snailWantsToEatMoves flag is set.
                        if (bribeIsRequired) { 
                            CheckSnailAtTop(i, j);
                        }
                        else {
                            bribeIsRequired = CheckSnailAtTop(i, j);
                        }
                   }
                }
            }
        }

        if (bribeIsRequired)
        {
            TaskController.bribeResult = false;
            TaskController.openedBribeWindow = true;
            TaskController.ShowBribeSnailsWindow();

            do
            {
                yield return new WaitForEndOfFrame();
            } while (TaskController.openedBribeWindow);

            if (!TaskController.bribeResult)
            {
                TaskController.LooseBySnail();
                blockGameTillLoose = true;
                do
                {
                    yield return new WaitForEndOfFrame();
                } while (blockGameTillLoose);
            }
        }

        DestroySnailsOnTop();
        yield return null;
    }

    /// <summary>
    /// Destroys free snails flagged to eat moves that are on row 0 or have a clear column above.
    /// The SnailsDestruction reason leads to MoveSnails after the settle.
    /// </summary>
    public void DestroySnailsOnTop()
    {
        List<BaseItem> itemsForDestroyer = new List<BaseItem>();
        for (int j = 0; j < Constants.FIELD_SIZE; j++)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_mainField[i, j] is Tile)
                {
                    Tile temp = _mainField[i, j] as Tile;
                    if (_mainField[i, j] != null && temp.isTileSnail() && !temp.IsInUpperBlock() && !temp.IsOnCocoon() && !temp.IsUpperLocked() && !temp.IsOnRoot() && !temp.IsOnNet() && !temp.IsOnLocust() && !temp.IsOnSpread())
                    {
                        if (j == 0 && temp.snailWantsToEatMoves)
                        {
                            itemsForDestroyer.Add(_mainField[i, j]);
                        }
                        else
                        {
                            bool hasWay = true;
                            for (int checkJ = j - 1; checkJ >= 0; checkJ--)
                            {
                                if (NoWayForSnail(_mainField[i, checkJ]))
                                {
                                    hasWay = false;
                                }
                            }
                            if (hasWay && temp.snailWantsToEatMoves)
                            {
                                itemsForDestroyer.Add(_mainField[i, j]);
                            }
                        }
                    }
                }
            }
        }

        reasonOfFieldMovement = ReasonsOfAMess.SnailsDestruction;
        if (itemsForDestroyer.Count > 0)
        {
            _tilesDestroyer.PrepareDestroySequence(itemsForDestroyer, OnCombosDestroyed);
            _tilesDestroyer.DestroySequence();
            _tilesDestroyer.EndDamageSequence();
        }
        else
        {
            OnCombosDestroyed();
        }    
    }

    /// <summary>
    /// Works row by row from the top: each free snail swaps upward with its target. Every swap is
    /// recorded in _snailsRoute, and one move per recorded cell is queued afterwards. The
    /// SnailsMove reason leads to the lair stage.
    /// </summary>
    IEnumerator MoveSnails()
    {
        _itemsMoveController.Prepare();

        for (int j = 0; j < Constants.FIELD_SIZE; j++)
        {
            List<SelectableItem> startPositions = new List<SelectableItem>();
            List<SelectableItem> finishPositions = new List<SelectableItem>();
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_mainField[i, j] is Tile) {
                    Tile temp = _mainField[i, j] as Tile;
                    if (_mainField[i, j] != null && temp.isTileSnail() && !temp.IsInUpperBlock() && !temp.IsOnCocoon() && !temp.IsUpperLocked() && !temp.IsOnRoot() && !temp.IsOnNet() && !temp.IsOnLocust() && !temp.IsOnSpread())
                    {
                        SelectableItem target = GetSnailTarget(i, j);
                        // A target in the same row means the snail found nothing to swap with and
                        // stays put.
                        if (j != target.Coords.J)
                        {
                            startPositions.Add(_mainField[i, j] as SelectableItem);
                            finishPositions.Add(target);
                        }
                    }
                }
            }
            if (startPositions.Count != 0)
            {
                SnailMove(startPositions, finishPositions);
            }
        }

        foreach (var item in _snailsRoute)
        {
            _itemsMoveController.AddItemToMove(new MoveInfo(item.Value, item.Key));
            StartCoroutine((item.Value as Tile).SnailMoveAnimation());
        }

        reasonOfFieldMovement = ReasonsOfAMess.SnailsMove;
        _itemsMoveController.StartMove(OnCombosDestroyed);
        yield return null;
    }

    /// <summary>
    /// Clears the flag, then sets it for a snail on row 0. Below row 0 the flag is set when
    /// NoWayForSnail is false for every cell above. Any Tile counts as blocking there, so those
    /// cells must be empty or of a type not in that list.
    /// </summary>
    bool CheckSnailAtTop(int column, int row)
    {
        bool result = false;
        (_mainField[column, row] as Tile).snailWantsToEatMoves = false;
        if (row == 0)
        {
            (_mainField[column, row] as Tile).snailWantsToEatMoves = true;
            result = true;
        }
        else
        {
            bool hasWay = true;
            for (int _row = row - 1; _row >= 0; _row--)
            {
                if (NoWayForSnail(_mainField[column, _row]))
                {
                    hasWay = false;
                }
            }
            if (hasWay)
            {
                (_mainField[column, row] as Tile).snailWantsToEatMoves = true;
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// True for tiles, cannons, rocks, cabbages, nests, breakers, Breaked items, spiders and moles;
    /// covered tiles are included.
    /// </summary>
    bool NoWayForSnail(BaseItem tile)
    {
        bool staticTile = tile is Tile || tile is Cannon || tile is Rock || tile is Cabbage || tile is Nest || tile is TileBreaker || tile is Breaked || tile is Spider || tile is Mole;
        bool unstableTile = false;
        if (tile is Tile)
        {
            Tile itile = (Tile)tile;
            unstableTile = itile.IsInUpperBlock() || itile.IsOnCocoon() || itile.IsUpperLocked() || itile.IsOnRoot() || itile.IsOnNet() || itile.IsOnLocust() || itile.IsOnSpread();
        }
        return staticTile || unstableTile;
    }

    /// <summary>
    /// Walks upward and skips covered tiles. A snail above marks this snail delayed, and the walk
    /// continues. The first free non-snail tile is the target. For example, a snail at row 4 with
    /// row 3 netted and row 2 plain gets row 2. With no target it returns itself. Non-tile cells
    /// are passed over.
    /// </summary>
    SelectableItem GetSnailTarget(int column, int row)
    {
        for (int _row = row - 1; _row >= 0; _row--)
        {
            if (_mainField[column, _row] is Tile)
            {
                if ((_mainField[column, _row] as Tile).IsInUpperBlock() || (_mainField[column, _row] as Tile).IsOnCocoon() || (_mainField[column, _row] as Tile).IsUpperLocked() || (_mainField[column, _row] as Tile).IsOnRoot() || (_mainField[column, _row] as Tile).IsOnNet() || (_mainField[column, _row] as Tile).IsOnLocust() || (_mainField[column, _row] as Tile).IsOnSpread())
                {
                    continue;
                }
                if ((_mainField[column, _row] as Tile).isTileSnail())
                {
                    ((Tile)_mainField[column, row]).snailDelayed = true;
                }
                else
                {
                    ((Tile)_mainField[column, row]).snailDelayed = false;
                    return _mainField[column, _row] as SelectableItem;
                }
            }

        }
        return _mainField[column, row] as SelectableItem;
    }

    /// <summary>
    /// Exchanges grid cells and Coords pair by pair and records both destinations. The keys are
    /// cells, so a later swap that touches the same cell replaces the earlier entry.
    /// </summary>
    void SnailMove(List<SelectableItem> items1, List<SelectableItem> items2)
    {
        SoundManager.PlaySound(SoundType.Swap);
        for (int i = items1.Count, j = 0; j < i; j++)
        {
            if (_snailsRoute.ContainsKey(items2[j].Coords))
            {
                _snailsRoute[items2[j].Coords] = items1[j];
            }
            else
            {
                _snailsRoute.Add(items2[j].Coords, items1[j]);
            }

            if (_snailsRoute.ContainsKey(items1[j].Coords))
            {
                _snailsRoute[items1[j].Coords] = items2[j];
            }
            else
            {
                _snailsRoute.Add(items1[j].Coords, items2[j]);
            }
            BaseItem temp = items1[j];
            _mainField[items1[j].Coords.I, items1[j].Coords.J] = _mainField[items2[j].Coords.I, items2[j].Coords.J];
            _mainField[items2[j].Coords.I, items2[j].Coords.J] = temp;
            ItemCoords c = new ItemCoords(items1[j].Coords.I, items1[j].Coords.J);
            items1[j].Coords = items2[j].Coords;
            items2[j].Coords = c;
        }
    }

    /// <summary>
    /// Starts the exit animation of every placed mole and locks input. It returns true when any
    /// mole was placed, so OnStepFinished stops and DestroyMole resumes.
    /// </summary>
    bool MoleLogic()
    {
        bool result = false;
        foreach (Mole mole in _molesPool)
        {
            if (mole.IsUsed)
            {
                _isMoleAnimated = true;
                result = true;
                mole.StartDestroyAnim();
            }
        }
        return result;
    }

    /// <summary>
    /// Moles already placed by the generator join the pool marked as used.
    /// </summary>
    void InitMoles()
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Mole)
                {
                    _molesPool.Add(_mainField[i, j] as Mole);
                    (_mainField[i, j] as Mole).SetUsed(true);
                }
            }
        }
        _isMoleAnimated = false;
    }

    /// <summary>
    /// Frees the mole's cell. When callbacks are on and no used mole remains, input unlocks and the
    /// board settles with the SecondStageMecs reason, which leads to the closing stage.
    /// </summary>
    public void DestroyMole(ItemCoords c, bool isCallCallback = true)
    {
        if (_mainField[c.I, c.J] is Mole)
        {
            (_mainField[c.I, c.J] as Mole).SetUsed(false);
            _mainField[c.I, c.J] = null;
        }
        if (isCallCallback)
        {
            int usedMoles = 0;
            foreach (Mole mole in _molesPool)
            {
                if (mole.IsUsed)
                {
                    usedMoles++;
                }
            }
            if (usedMoles == 0)
            {
                _isMoleAnimated = false;
                reasonOfFieldMovement = ReasonsOfAMess.SecondStageMecs;
                OnCombosDestroyed();
            }
        }
    }

    /// <summary>
    /// While the task still counts moles, every unplaced mole replaces a random tile that
    /// Mole.CanDestroy accepts and that has no lair. The replaced tile goes back to the pool.
    /// </summary>
    IEnumerator RefreshMoles()
    {
        List<BaseItem> availableTiles = new List<BaseItem>();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (Mole.CanDestroy(_mainField[i, j]) && _backField[i, j] is SnailLair == false)
                {
                    availableTiles.Add(_mainField[i, j]);
                }
            }
        }
        int taskMoles = TaskController.GetTaskCount(TaskType.Mole);
        if (taskMoles != 0)
        {
            foreach (Mole mole in _molesPool)
            {
                if (mole.IsUsed == false)
                {
                    BaseItem rndTile = availableTiles[UnityEngine.Random.Range(0, availableTiles.Count)];
                    availableTiles.Remove(rndTile);
                    _mainField[rndTile.Coords.I, rndTile.Coords.J] = mole;
                    mole.Init(rndTile.Coords, FieldParent, ItemType.Mole, this);
                    mole.InitMole();
                    PoolController.ReleaseItem(rndTile as MovingItem);
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Roots cover 2×2 cells. Type 1 is the anchor at the smaller indices; type 2 is offset in I,
    /// type 3 in J and type 4 in both. For example, damage at (4,5) with type 4 resolves to anchor
    /// (3,4) with cells (3,4), (4,4), (3,5) and (4,5). When all four are fully damaged, the root is
    /// reported once and cleared.
    /// </summary>
    public void OnRootDamaged(ItemCoords c)
    {
        SelectableItem item = _mainField[c.I, c.J] as SelectableItem;
        if (item.GetRootType() != 1)
        {
            if (item.GetRootType() == 2)
            {
                item = _mainField[c.I - 1, c.J] as SelectableItem;
            }
            if (item.GetRootType() == 3)
            {
                item = _mainField[c.I, c.J - 1] as SelectableItem;
            }
            if (item.GetRootType() == 4)
            {
                item = _mainField[c.I - 1, c.J - 1] as SelectableItem;
            }
        }
        SelectableItem item2 = _mainField[item.Coords.I + 1, item.Coords.J] as SelectableItem;
        SelectableItem item3 = _mainField[item.Coords.I, item.Coords.J + 1] as SelectableItem;
        SelectableItem item4 = _mainField[item.Coords.I + 1, item.Coords.J + 1] as SelectableItem;
        if (item.IsRootFullDamaged() && item2.IsRootFullDamaged() && item3.IsRootFullDamaged() && item4.IsRootFullDamaged())
        {
            TaskController.ReportRootDestroyed(item2);
            item.SetRootType(0);
            item2.SetRootType(0);
            item3.SetRootType(0);
            item4.SetRootType(0);
        }
    }

    /// <summary>
    /// Each cannon fires one worm fly at a different random simple or simple-explosive tile without
    /// a red bug or snail, until targets run out. The coroutine waits until every fly has landed,
    /// then recounts the worm task.
    /// </summary>
    IEnumerator CannonLogic()
    {
        List<BaseItem> availableTiles = new List<BaseItem>();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Tile && ((_mainField[i, j] as Tile).IsSimpleTile() || (_mainField[i, j] as Tile).IsSimpleExplosive()))
                {
                    if (!(_mainField[i, j] as Tile).IsWithRedBug() && !(_mainField[i, j] as Tile).isTileSnail())
                    {
                        availableTiles.Add(_mainField[i, j]);
                    }
                }
            }
        }
        List<Cannon> cannons = new List<Cannon>();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Cannon)
                {
                    cannons.Add(_mainField[i, j] as Cannon);
                }
            }
        }
        WormsCounter = 0;
        foreach (Cannon cannon in cannons)
        {
            if (availableTiles.Count > 0)
            {
                // Pool entries are taken by index, and WormsCounter doubles as the next free slot.
                WormFly wfly = _wormsFlyPool[WormsCounter];
                Vector3 pos = cannon.GetLocalPosition(cannon.Coords);
                wfly.InitAtPosition(cannon.Coords, new Vector3(pos.x, pos.y, -1), FieldParent, ItemType.WormFly, this);                
                wfly.SetTarget(availableTiles[UnityEngine.Random.Range(0, availableTiles.Count)] as Tile);
                availableTiles.Remove(wfly.target);
                ParticlesController.EmmitBubbles(cannon.Coords, Color.white);
                WormsCounter++;
            }
        }
        while (WormsCounter > 0)
        {
            yield return null;
        }
        RecalcWormsTask();
    }

    /// <summary>
    /// Sets the upper-item task to the number of tiles whose upper layer level is 1.
    /// </summary>
    void RecalcWormsTask()
    {
        int result = 0;
        for (int i = 0; i < Constants.FIELD_SIZE; i ++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Tile && (_mainField[i, j] as Tile).GetUpperLayerLevel() == 1)
                {
                    result++;
                }
            }
        }
        TaskController.SetTaskCount(TaskType.UpperItem, result);
    }

    public void IncreaseWormsTask()
    {
        TaskController.SetTaskCount(TaskType.UpperItem, TaskController.GetTaskCount(TaskType.UpperItem) + 1);       
    }

    /// <summary>
    /// The inclusive loop creates one more fly than the cannon count. All flies start inactive.
    /// </summary>
    void InitWormsFlyPool()
    {
        for (int i = 0; i <= GetTileCount(ItemType.Cannon); i++)
        {
            WormFly item = FieldGenerator.GenerateWormFly();
            _wormsFlyPool.Add(item);
            item.gameObject.SetActive(false);
        }
    }

    public void DestroyCannon(BaseItem item)
    {
        Destroy(item.gameObject);
    }

    /// <summary>
    /// Keeps the near cross cells that can combo, are simple, and are free of upper lock, locust,
    /// net and cocoon. CheckCanMakeCombo only accepts Tiles, so tempTile is non-null whenever the
    /// later checks run.
    /// </summary>
    void GetNearTileClear(ItemCoords center, List<SelectableItem> listToAdd)
    {
        List<SelectableItem> nearTiles = new List<SelectableItem>();
        _tilesDestroyer.GetLittleCrossTile(center, nearTiles);
        foreach (SelectableItem item in nearTiles)
        {
            bool isSuperTile = false;
            bool isLocked = false;
            Tile tempTile = item as Tile;
            if (tempTile != null)
            {
                if (tempTile.GetSuperType() != FigureType.Simple)
                {
                    isSuperTile = true;
                }
                if (tempTile.IsUpperLocked())
                {
                    isLocked = true;
                }
            }
            if (CheckCanMakeCombo(item.Coords.I, item.Coords.J) && isSuperTile == false && isLocked == false
                && !tempTile.IsOnLocust() && !tempTile.IsOnNet() && !tempTile.IsOnCocoon())
            {
                listToAdd.Add(item);
            }
        }
    }

    /// <summary>
    /// Counts the main-grid cells holding the given type; null cells are skipped.
    /// </summary>
    int GetTileCount(ItemType itype)
    {
        int result = 0;
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j= 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i,j] != null && _mainField[i,j].Type == itype)
                {
                    result ++;
                }
            }
        }
        return result;
    }
    
    public void SpreadDamaged()
    {
        _isSpreadDamagedInThisTurn = true;
    }

    public void NetDamaged()
    {
        _isNetDamagedInThisTurn = true;
    }

    public int[] GetTilesToSidesWithRocks(ItemCoords c)
    {
        int[] sides = new int[4] { -1, -1, -1, -1 };
                                        
        for (int k = c.I; k < Constants.FIELD_SIZE; k++)
        {
            if (_mainField[k, c.J] != null && _mainField[k, c.J].Type == ItemType.WormFly)
            {
                break;
            }
            sides[0]++;
        }
        for (int k = c.J; k < Constants.FIELD_SIZE; k++)
        {
            if (_mainField[c.I, k] != null && _mainField[c.I, k].Type == ItemType.WormFly)
            {
                break;
            }
            sides[1]++;
        }
        for (int k = c.I; k >= 0; k--)
        {
            if (_mainField[k, c.J] != null && _mainField[k, c.J].Type == ItemType.WormFly)
            {
                break;
            }
            sides[2]++;
        }
        for (int k = c.J; k >= 0; k-- )
        {
            if (_mainField[c.I, k] != null && _mainField[c.I, k].Type == ItemType.WormFly)
            {
                break;
            }
            sides[3]++;
        }
        return sides;
    }

    /// <summary>
    /// A cabbage value above one sets that cabbage's route order to value − 1. A positive butterfly
    /// value places a butterfly of that level.
    /// </summary>
    void InitCabbageButterflies()
    {
        _cabbageButterflies = new List<CabbageButterfly>();
        definedRouteCabbageButterflies = false;
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (data.Cabbage[i,j] > 1)
                {
                    definedRouteCabbageButterflies = true;
                    SetCabbageOrder(new ItemCoords(i, j), data.Cabbage[i, j]);
                }
                if (data.CabbageButterfly[i, j] > 0)
                {
                    AddCabbageButterfly(new ItemCoords(i, j), data.CabbageButterfly[i, j]);
                }
            }

        }
        cabbageButterfliesCount = _cabbageButterflies.Count;
    }

    /// <summary>
    /// Adds at most one butterfly per cell at z −1 and attaches it to the cabbage below, if there
    /// is one.
    /// </summary>
    void AddCabbageButterfly(ItemCoords coords, int level = 1)
    {
        if (GetCabbageButterfly(coords) == null)
        {
            CabbageButterfly cabbageButterfly = FieldGenerator.GenerateCabbageButterfly();
            cabbageButterfly.InitAtPosition(coords, new Vector3(cabbageButterfly.GetLocalPosition(coords).x, cabbageButterfly.GetLocalPosition(coords).y, -1), FieldParent, ItemType.CabbageButterfly, this);
            _cabbageButterflies.Add(cabbageButterfly);
            if (_mainField[coords.I, coords.J] is Cabbage)
            {
                (_mainField[coords.I, coords.J] as Cabbage).SetButterfly(cabbageButterfly);
                (_mainField[coords.I, coords.J] as Cabbage).GetButterfly().SetButterflyLevel(level);
            }
        }
    }

    /// <summary>
    /// Returns the last butterfly at those coordinates, or null.
    /// </summary>
    CabbageButterfly GetCabbageButterfly(ItemCoords coords)
    {
        CabbageButterfly cabbageButterfly = null;
        foreach (CabbageButterfly cBttrfly in _cabbageButterflies)
        {
            if (cBttrfly.Coords.I == coords.I && cBttrfly.Coords.J == coords.J)
            {
                cabbageButterfly = cBttrfly;

            }
        }
        return cabbageButterfly;
    }

    /// <summary>
    /// Sets the order and raises the static maximum shared by all cabbages; this method never
    /// lowers it.
    /// </summary>
    void SetCabbageOrder(ItemCoords coords, int level = 1)
    {
        if (_mainField[coords.I, coords.J] is Cabbage)
        {
            (_mainField[coords.I, coords.J] as Cabbage).SetOrder(level - 1);
            if (Cabbage.maxOrderNumber <= level - 1)
            {
                Cabbage.maxOrderNumber = level - 1;
            }
        }
    }

    /// <summary>
    /// Every damaged cabbage that holds a butterfly sends it to its next waypoint cabbage, or to a
    /// random free cabbage if that target is already taken in this plan. Hit status is reset on
    /// every damaged cabbage. Butterflies are attached to their new cabbages only after all are
    /// planned, so the free checks see the old state.
    /// </summary>
    IEnumerator CabbageButterflyLogic()
    {
        _itemsMoveController.Prepare();

        Dictionary<ItemCoords, CabbageButterfly> CabbageButterflyFlightPlan = new Dictionary<ItemCoords, CabbageButterfly>();

        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Cabbage && (_mainField[i, j] as Cabbage).WasDamaged())
                {
                    if ((_mainField[i, j] as Cabbage).ContainsButterfly())
                    {
                        bool solutionFind = false;

                        ItemCoords target = FindMoveForCabbageButterfly(CabbageButterflyFlightPlan, (_mainField[i, j] as Cabbage).GetOrderNumber());

                        while (!solutionFind)
                        {
                            if (CabbageButterflyFlightPlan.ContainsKey(target))
                            {
                                target = FindRandomMoveForCabbageButterfly(CabbageButterflyFlightPlan, (_mainField[i, j] as Cabbage).GetOrderNumber());
                            }
                            else
                            {
                                solutionFind = true;
                            }

                        }

                        (_mainField[i, j] as Cabbage).GetButterfly().needToMove = true;
                        cabbageButterfliesToCocoonSpawn++;
                        CabbageButterfly butterfly = (_mainField[i, j] as Cabbage).GetButterfly();
                        CabbageButterflyFlightPlan.Add(target, butterfly);
                        MoveInfo mInfo = new MoveInfo(butterfly, target);
                        (_mainField[i, j] as Cabbage).TakeOFFButterfly();
                        _itemsMoveController.AddItemToMove(mInfo);
                    }
                    (_mainField[i, j] as Cabbage).ResetHitStatus();
                }
            }
        }

        foreach (var item in CabbageButterflyFlightPlan)
        {
            (_mainField[item.Key.I, item.Key.J] as Cabbage).SetButterfly(item.Value);
        }

        reasonOfFieldMovement = ReasonsOfAMess.CabbageButterfly;
        _itemsMoveController.StartMove(OnCombosDestroyed);
        yield return null;
    }

    /// <summary>
    /// Picks any cabbage currently without a butterfly.
    /// </summary>
    ItemCoords FindRandomMoveForCabbageButterfly(Dictionary<ItemCoords, CabbageButterfly> flightEchelons, int currentWaypoint)
    {
        List<ItemCoords> freeCabbageCoords = new List<ItemCoords>();
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Cabbage && !(_mainField[i, j] as Cabbage).ContainsButterfly())
                {
                    freeCabbageCoords.Add(new ItemCoords(i, j));
                }
            }
        }
        return freeCabbageCoords[UnityEngine.Random.Range(0, freeCabbageCoords.Count)];
    }

    /// <summary>
    /// The next waypoint is current + 1, wrapping to 1 after the maximum; with a maximum of 3,
    /// order 3 goes to 1 and order 1 goes to 2. Up to 50 passes look for a free cabbage with that
    /// order, and an occupied one moves the waypoint on. If none is found, a random free cabbage
    /// not already in the plan is drawn.
    /// </summary>
    ItemCoords FindMoveForCabbageButterfly(Dictionary<ItemCoords, CabbageButterfly> flightEchelons, int currentWaypoint)
    {        
        ItemCoords result = new ItemCoords(-1, -1);
        
        if (Cabbage.maxOrderNumber <= currentWaypoint)
        {
            currentWaypoint = 1;
        }
        else
        {
            currentWaypoint++;
        }

        for (int i = 50; i > 0; i--)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                for (int k = 0; k < Constants.FIELD_SIZE; k++)
                {
                    if (_mainField[j, k] is Cabbage && (_mainField[j, k] as Cabbage).GetOrderNumber() == currentWaypoint)
                    {
                        if ((_mainField[j, k] as Cabbage).ContainsButterfly())
                        {
                            if (Cabbage.maxOrderNumber <= currentWaypoint)
                            {
                                currentWaypoint = 1;
                                
                            }
                            else
                            {
                                currentWaypoint++;
                            }
                            
                        }
                        else
                        {
                            return new ItemCoords(j, k);
                        }
                    }
                }
            }
        }
        if (result.I == -1 && result.J == -1)
        {
            List<ItemCoords> freeCabbageCoords = new List<ItemCoords>();
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                for (int j = 0; j < Constants.FIELD_SIZE; j++)
                {
                    if (_mainField[i, j] is Cabbage && !(_mainField[i, j] as Cabbage).ContainsButterfly())
                    {
                        freeCabbageCoords.Add(new ItemCoords(i, j));
                    }
                }
            }
            do
            {
                result = freeCabbageCoords[UnityEngine.Random.Range(0, freeCabbageCoords.Count)];
            } while (flightEchelons.ContainsKey(result));
        }
        return result;
    }

    /// <summary>
    /// Makes every cabbage destroy itself through the tile destroyer.
    /// </summary>
    void DestroyCabbages()
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if ( _mainField[i, j] is Cabbage)
                {
                    (_mainField[i, j] as Cabbage).Selfdestroy(_tilesDestroyer);
                }
            }
        }
    }

    /// <summary>
    /// Same scan as DestroyCabbages, but each cabbage uses its delayed destruction.
    /// </summary>
    void DelayedDestroyCabbages()
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (_mainField[i, j] is Cabbage)
                {
                    (_mainField[i, j] as Cabbage).DelayedSelfdestroy(_tilesDestroyer);
                }
            }
        }
    }

    public void DestroyCabbageGO(BaseItem item)
    {
        Destroy(item.gameObject);
    }

    /// <summary>
    /// Tries to put cocoons on all eight neighbours that fall inside the board.
    /// </summary>
    public void SpawnCocoons(ItemCoords place)
    {
        if (place.I + 1 < Constants.FIELD_SIZE)
        {
            SetCocoon(_mainField[place.I + 1, place.J]);
        }
        if (place.I + 1 < Constants.FIELD_SIZE && (place.J - 1) < Constants.FIELD_SIZE && (place.J - 1) >= 0)
        {
            SetCocoon(_mainField[place.I + 1, place.J - 1]);
        }
        if (place.I + 1 < Constants.FIELD_SIZE && (place.J + 1) < Constants.FIELD_SIZE)
        {
            SetCocoon(_mainField[place.I + 1, place.J + 1]);
        }

        if (place.I - 1 < Constants.FIELD_SIZE && (place.I - 1) >= 0)
        {
            SetCocoon(_mainField[place.I - 1, place.J]);
        }
        if (place.I - 1 < Constants.FIELD_SIZE && (place.J - 1) < Constants.FIELD_SIZE && (place.I - 1) >= 0 && (place.J - 1) >= 0)
        {
            SetCocoon(_mainField[place.I - 1, place.J - 1]);
        }
        if (place.I - 1 < Constants.FIELD_SIZE && (place.J + 1) < Constants.FIELD_SIZE && (place.I - 1) >= 0)
        {
            SetCocoon(_mainField[place.I - 1, place.J + 1]);
        }

        if (place.J + 1 < Constants.FIELD_SIZE)
        {
            SetCocoon(_mainField[place.I, place.J + 1]);
        }
        if ((place.J - 1) < Constants.FIELD_SIZE && (place.J - 1) >= 0)
        {
            SetCocoon(_mainField[place.I, place.J - 1]);
        }
    }

    /// <summary>
    /// Only Tiles that are not already cocooned, in an upper block, on root or on spread receive a
    /// cocoon.
    /// </summary>
    void SetCocoon(BaseItem place)
    {
        if (place is Tile && !(place as Tile).IsOnCocoon() && !(place as Tile).IsInUpperBlock() && !(place as Tile).IsOnRoot() && !(place as Tile).IsOnSpread())
        {
            (place as Tile).SetCocoonState(true);
        }
    }

    /// <summary>
    /// True when any orthogonal neighbour is a Tile without a cocoon. Non-tile neighbours and the
    /// board edge do not count.
    /// </summary>
    bool CheckFreeOfCocoonSurround(ItemCoords place)
    {
        if (place.I + 1 < Constants.FIELD_SIZE)
        {
            if (CheckFreeOfCocoon(_mainField[place.I + 1, place.J]))
            {
                return true;
            }
        }
        if (place.I - 1 < Constants.FIELD_SIZE && (place.I - 1) >= 0)
        {
            if (CheckFreeOfCocoon(_mainField[place.I - 1, place.J]))
            {
                return true;
            }
        }
        if (place.J + 1 < Constants.FIELD_SIZE)
        {
            if (CheckFreeOfCocoon(_mainField[place.I, place.J + 1]))
            {
                return true;
            }
        }
        if ((place.J - 1) < Constants.FIELD_SIZE && (place.J - 1) >= 0)
        {
            if (CheckFreeOfCocoon(_mainField[place.I, place.J - 1]))
            {
                return true;
            }
        } 
        return false;
    }

    bool CheckFreeOfCocoon(BaseItem place)
    {
        if (place is Tile && !(place as Tile).IsOnCocoon())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// When no butterflies are left, every cabbage destroys itself.
    /// </summary>
    public void CheckCabbageState()
    {
        if (cabbageButterfliesCount == 0)
        {
            DestroyCabbages();
        }
    }

    /// <summary>
    /// Runs the destruction deferred during a dolphin pass once, clearing the flag first.
    /// </summary>
    public void CheckDolphinMessCabbages()
    {
        if (delayCabbageDestructionByPlough)
        {
            delayCabbageDestructionByPlough = false;
            DelayedDestroyCabbages();
        }
    }
}
