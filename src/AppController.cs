/*
 * Starts the game from one object that survives scene loads. Awake publishes the static instance,
 * loads options and progress, merges an older save on a first run, applies the language, builds
 * the services and child objects, and starts a one-second timer tick. Start then loads the menu.
 * Every scene load goes through LoadSceneAsync, which shows the loading indicator; OnSceneLoaded
 * hides it and, for the battle scene, updates the streak of plays of one level. currentSeason and
 * currentLevel are the shared level selection: LoadCurrentLevel reads that season's JSON and
 * translates the chosen level's cells and targets into a LevelFieldData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using JsonObject;
using LevelLoading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene-surviving singleton that starts the game: it loads the options and progress, applies
/// the language, creates the services on its own object, ticks the 1-second timers and loads the
/// scenes. It lives in the "preloader" scene, beside the billing bridge (ShopController, with its
/// product list), and moves on to "menu" once started.
/// </summary>
public class AppController : MonoBehaviour
{
    /// <summary>
    /// Resources path format filled with the zero-based season index, so season 2 reads
    /// "Seasons/season_2".
    /// </summary>
    private const string SEASON_PATH = "Seasons/season_{0}";
    private const string FIRST_SCENE = "menu";
    private const string BATTLE_SCENE = "game";

    /// <summary>
    /// Position plus one is the code stored in Supertiles: "horizontal" is 1 and "superlong" is 4.
    /// A null or unlisted name gets IndexOf -1, which stores 0.
    /// </summary>
    private static readonly string[] SUPERTILES = { "horizontal", "vertical", "cross", "superlong" };

    /// <summary>
    /// GetMainType indexes this table directly, so a tile name missing from it throws
    /// KeyNotFoundException while the level loads.
    /// </summary>
    private static readonly Dictionary<string, ItemType> TILES = new Dictionary<string, ItemType>
    {
        { "red", ItemType.TileRed }, { "green", ItemType.TileGreen }, { "blue", ItemType.TileBlue },
        { "yellow", ItemType.TileYellow }, { "purple", ItemType.TilePurple }, { "orange", ItemType.TileOrange },
        { "white", ItemType.TileWhite }, { "hole", ItemType.Hole }, { "bank", ItemType.BottomItem },
        { "manure", ItemType.Manure }, { "bailer", ItemType.Bailer }, { "glove", ItemType.Glove }, { "hose", ItemType.Hose }
    };

    /// <summary>
    /// Main-field types that add one to a collection task for each cell that holds them; a "bank"
    /// cell counts toward DownItem.
    /// </summary>
    private static readonly Dictionary<ItemType, TaskType> BOTTOM_TASKS = new Dictionary<ItemType, TaskType>
    {
        { ItemType.BottomItem, TaskType.DownItem }, { ItemType.Manure, TaskType.Manure }, { ItemType.Bailer, TaskType.Bailer },
        { ItemType.Glove, TaskType.Glove }, { ItemType.Hose, TaskType.Hose }
    };

    /// <summary>
    /// Set in Awake and never cleared. GetInstance returns null before that, and a second
    /// AppController would replace it.
    /// </summary>
    private static AppController _instance;

    public WindowsController WindowsController { get; private set; }
    public PaymentController PaymentController { get; private set; }
    public SocialWorker SocialWorker { get; private set; }
    public AnalyticsSender AnalyticsSender { get; private set; }
    public AvatarLoader AvatarLoader { get; private set; }
    public OfferWallLoader OfferWallLoader { get; private set; }
    public GameObject LoadingIndicator { get; private set; }

    /// <summary>
    /// Zero-based selection read by LoadCurrentLevel, GetCurrentLevelEnumeration and
    /// CountSameLevelPlays. Callers set it before StartBattle.
    /// </summary>
    public int currentSeason;
    public int currentLevel;

    public event Action OnApplicationUnpause;

    private AudioSource _music;
    /// <summary>
    /// -1 matches no real level, so the first battle always starts the streak at 1.
    /// </summary>
    private int _lastBattleSeason = -1;
    private int _lastBattleLevel = -1;

    public static AppController GetInstance()
    {
        return _instance;
    }

    public static AnalyticsSender GetAnalyticsSender()
    {
        // Dereferences _instance, so this throws NullReferenceException if called before Awake.
        return _instance.AnalyticsSender;
    }

    public static void SendEmail(string to, string subject, string body)
    {
        // Subject and body are percent-escaped so spaces and ampersands stay inside their query
        // values. The recipient is inserted as given.
        Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", to, Uri.EscapeDataString(subject), Uri.EscapeDataString(body)));
    }

    private void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);

        // The old save is merged once: on the first run, before any progress of this version is saved.
        bool firstRun = !PlayerPrefsSaver.IsHaveUserData();
        UserDataHolder.LoadOptions();
        UserDataHolder.LoadUserData();
        ViralController.Init();
        if (firstRun)
        {
            // Runs after both holders have loaded, so the merge combines the old save with the
            // data already in memory.
            MergeOldData();
        }
        // Comes after the merge, so the language used is whatever Options holds once the merge is
        // done.
        LangManager.ChangeLanguage(UserDataHolder.Options.Language);

        // Must come before ReportMusicSettingsChanges, which uses the _music created here. It must
        // also precede any scene load, because OnSceneLoaded uses LoadingIndicator and
        // WindowsController.
        CreateServices();
        ReportMusicSettingsChanges();
        SceneManager.sceneLoaded += OnSceneLoaded;
        // Invoked by method name: the first tick comes one second after Awake and then one every
        // second. Renaming IncreaseTimers silently stops the ticks.
        InvokeRepeating("IncreaseTimers", 1f, 1f);
    }

    private void Start()
    {
        // Start runs after every Awake in the preloader scene, so the services exist before the
        // menu loads.
        LoadSceneAsync(FIRST_SCENE);
    }

    private void CreateServices()
    {
        // The children sit under this object, so DontDestroyOnLoad carries them across scene
        // changes too.
        LoadingIndicator = CreateChild("LoadingIndicator");
        LoadingIndicator.SetActive(false);
        _music = CreateChild("Music").AddComponent<AudioSource>();

        // The analytics sender is set up in the scene, with its store tokens, app ids and version.
        AnalyticsSender = GetComponent<AnalyticsSender>();
        // Assigned before Init is called on the sender.
        AnalyticsSender.IdBridge = gameObject.AddComponent<DeviceIdBridge>();
        AnalyticsSender.Init();

        WindowsController = gameObject.AddComponent<WindowsController>();
        WindowsController.Shadow = CreateChild("Shadow");
        WindowsController.Shadow.SetActive(false);
        // Windows and the loading indicator share this transform as the parent for loading
        // visuals.
        WindowsController.LoadingParent = LoadingIndicator.transform;

        PaymentController = gameObject.AddComponent<PaymentController>();
        SocialWorker = gameObject.AddComponent<SocialWorker>();
        AvatarLoader = gameObject.AddComponent<AvatarLoader>();
        OfferWallLoader = gameObject.AddComponent<OfferWallLoader>();
        OfferWallLoader.Init();
        gameObject.AddComponent<BackgroundHelper>();
        gameObject.AddComponent<NotificationSender>();
        CreateChild("CrossPromoLoader").AddComponent<CrossPromo>();
    }

    private GameObject CreateChild(string name)
    {
        // Parenting to this transform keeps the new object alive across scene loads along with the
        // app object.
        GameObject child = new GameObject(name);
        child.transform.parent = transform;
        return child;
    }

    private void MergeOldData()
    {
        string path = OldDataPath.GetAuthDataPath();
        // A null or empty path means no older save exists, and nothing is merged.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        // The file holds Base64 text of UTF-8 JSON. RootObject reads a missing part as empty.
        string content = Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(path)));
        OldDataModel.RootObject oldData = new OldDataModel.RootObject();
        oldData.ReadFromJson(new JSON(content));
        // One merger is passed to both merges in turn.
        DataMerger merger = new DataMerger();
        UserDataHolder.MergeWithOldData(merger, oldData);
        ViralController.MergeWithOldData(merger, oldData);
    }

    private void IncreaseTimers()
    {
        UserDataHolder.IncreaseTimers();
    }

    private void OnApplicationPause(bool paused)
    {
        // Unity passes true when the app pauses and false when it resumes. Only a resume refreshes
        // the time-based data, and listeners are told only after both holders have refreshed.
        if (!paused)
        {
            UserDataHolder.RefreshDataAfterUnpause();
            ViralController.RefreshDataAfterUnpause();
            if (OnApplicationUnpause != null)
            {
                OnApplicationUnpause();
            }
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Hides the indicator that LoadSceneAsync showed for this load.
        LoadingIndicator.SetActive(false);
        WindowsController.OnSceneChanged();
        // Only battle loads count. Returning to the menu between plays of the same level does not
        // reset the streak.
        if (scene.name == BATTLE_SCENE)
        {
            CountSameLevelPlays();
        }
    }

    /// <summary>
    /// UserDataHolder.sameLevelPlayedTimes (read by the video-for-moves offer) counts the plays of
    /// the same level in a row, replays from the loss window included.
    /// </summary>
    private void CountSameLevelPlays()
    {
        // Example: play season 0 level 3 and the streak is 1. Replay it after a loss and it is 2;
        // go to the menu and start it again and it is 3. Starting level 4 resets the streak to 1
        // and remembers level 4.
        if (currentSeason == _lastBattleSeason && currentLevel == _lastBattleLevel)
        {
            UserDataHolder.sameLevelPlayedTimes++;
        }
        else
        {
            UserDataHolder.sameLevelPlayedTimes = 1;
            _lastBattleSeason = currentSeason;
            _lastBattleLevel = currentLevel;
        }
    }

    public void LoadSceneAsync(string sceneName)
    {
        LoadingIndicator.SetActive(true);
        // The load is not awaited; its end arrives through OnSceneLoaded.
        SceneManager.LoadSceneAsync(sceneName);
    }

    public void StartBattle()
    {
        // The battle is recorded and the ad session reported before the scene load begins.
        UserDataHolder.StartBattle();
        AdHelper.ReportSessionStarted();
        LoadSceneAsync(BATTLE_SCENE);
    }

    public int GetCurrentLevelEnumeration()
    {
        // Zero-based running index across seasons: season 1, level 4 gives MAX_LEVEL_IN_SEASON +
        // 4. It stays unique only while currentLevel is below MAX_LEVEL_IN_SEASON.
        return currentSeason * Constants.MAX_LEVEL_IN_SEASON + currentLevel;
    }

    public int GetCurrentReadableLevelNumber()
    {
        return GetCurrentLevelEnumeration() + 1;
    }

    public string GetItemStorageName(int season)
    {
        // The name is one-based while the season is zero-based: season 0 gives "storage_item_1".
        return string.Format("storage_item_{0}", season + 1);
    }

    public void ReportMusicSettingsChanges()
    {
        // Enables or disables the music AudioSource component. The method is public so callers can
        // re-apply the setting after changing Options.Music.
        _music.enabled = UserDataHolder.Options.Music;
    }

    public LevelFieldData LoadCurrentLevel()
    {
        // The whole season file is read and deserialized on every call, and currentLevel then
        // indexes its levels. IncludeFields makes System.Text.Json fill public fields, which it
        // skips by default.
        TextAsset asset = Resources.Load(string.Format(SEASON_PATH, currentSeason)) as TextAsset;
        Season season = JsonSerializer.Deserialize<Season>(asset.text, new JsonSerializerOptions { IncludeFields = true });
        return ToFieldData(season.levels[currentLevel]);
    }

    /// <summary>
    /// items are rows from the top, each a list of cells from the left; a null cell, or one past
    /// the lists, is a hole. A cell's tile is a colour, "hole" or a bottom item ("bank", "manure",
    /// "bailer", "glove", "hose"); without one it is a random colour. A nest, tile breaker, spider,
    /// mole, cannon, rock or cabbage takes the cell in place of the tile.
    /// </summary>
    private static LevelFieldData ToFieldData(SeasonLevel level)
    {
        LevelFieldData data = new LevelFieldData();
        data.Columns = level.cols;
        data.Rows = level.rows;
        Factor f = level.factor;
        data.Chances = new float[] { f.red, f.green, f.blue, f.yellow, f.purple, f.orange, f.white };
        TaskData task = data.Task;
        // i is the column and j the row: items[j][i] is row j, cell i, stored at [i, j]. The loops
        // cover the full FIELD_SIZE square whatever cols and rows say.
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                // A row index past items, or a cell index past its row, reads as null, which
                // becomes a hole.
                LevelItem item = j < level.items.Length && i < level.items[j].Length ? level.items[j][i] : null;
                data.MainField[i, j] = GetMainType(item);
                // A null cell gets only its Hole main type; every other layer keeps its default.
                if (item == null)
                {
                    continue;
                }
                data.Package[i, j] = item.worm;
                data.Star[i, j] = item.star;
                data.Echinus[i, j] = item.bomb;
                data.UpperLock[i, j] = item.@lock;
                data.Conch[i, j] = item.crate;
                data.Oil[i, j] = item.sand;
                data.Cocoon[i, j] = item.cocoon;
                data.Net[i, j] = item.net;
                data.Root[i, j] = item.root;
                data.Snail[i, j] = item.snail;
                data.Cannon[i, j] = item.cannon;
                data.Locust[i, j] = item.locust;
                data.Cabbage[i, j] = item.cabbage;
                data.CabbageButterfly[i, j] = item.cabbageButterfly;
                // Uses the SUPERTILES code, so a cell without a supertile stores 0.
                data.Supertiles[i, j] = Array.IndexOf(SUPERTILES, item.supertile) + 1;
                // A snail lair takes precedence over a stone: a cell with both gets the lair and
                // counts no BackItem task.
                if (item.snailLair != null)
                {
                    data.BackField[i, j] = ItemType.SnailLair;
                    data.SnailLair[i, j] = item.snailLair;
                }
                else if (item.stone > 0)
                {
                    // Stone 1 gives BackItem and any larger value gives BackItem2. Both add one
                    // BackItem task.
                    data.BackField[i, j] = item.stone == 1 ? ItemType.BackItem : ItemType.BackItem2;
                    CountTask(task, TaskType.BackItem);
                }
                if (item.worm > 0)
                {
                    // Worm 1 counts UpperItem and worm 2 or more counts UpperItem2, one per cell.
                    CountTask(task, item.worm == 1 ? TaskType.UpperItem : TaskType.UpperItem2);
                }
                TaskType bottomTask;
                // Uses the resolved main type, so a bottom-item tile hidden by a higher-priority
                // object does not count. For example, "manure" with nest 1 becomes Nest and adds
                // no Manure task.
                if (BOTTOM_TASKS.TryGetValue(data.MainField[i, j], out bottomTask))
                {
                    CountTask(task, bottomTask);
                }
            }
        }

        // These target types never match the types CountTask adds, so AddTask's Add does not
        // collide with the counts above.
        LevelTargetItem t = level.target_items;
        AddTask(task, TaskType.anyColor, t.allcolor);
        AddTask(task, TaskType.TileRed, t.red);
        AddTask(task, TaskType.TileGreen, t.green);
        AddTask(task, TaskType.TileBlue, t.blue);
        AddTask(task, TaskType.TileYellow, t.yellow);
        AddTask(task, TaskType.TilePurple, t.purple);
        AddTask(task, TaskType.TileOrange, t.orange);
        AddTask(task, TaskType.TileWhite, t.white);
        AddTask(task, TaskType.Mole, t.mole);
        AddTask(task, TaskType.Root, t.root);
        AddTask(task, TaskType.CabbageButterfly, t.cabbageButterfly);
        AddTask(task, TaskType.SnailAll, t.snailAll);
        AddTask(task, TaskType.SnailRed, t.snailRed);
        AddTask(task, TaskType.SnailGreen, t.snailGreen);
        AddTask(task, TaskType.SnailBlue, t.snailBlue);
        AddTask(task, TaskType.SnailYellow, t.snailYellow);
        AddTask(task, TaskType.SnailPurple, t.snailPurple);
        AddTask(task, TaskType.SnailOrange, t.snailOrange);
        AddTask(task, TaskType.SnailWhite, t.snailWhite);

        // Move limit, star thresholds and snail cap are copied unchanged into the task terms.
        task.Terms.Moves = level.moves;
        task.Terms.Bronze = level.bronze;
        task.Terms.Silver = level.silver;
        task.Terms.Gold = level.gold;
        task.Terms.MaxSnails = level.maxSnails;
        return data;
    }

    private static ItemType GetMainType(LevelItem item)
    {
        // The first matching check wins. For example, a cell with nest 1 and mole true becomes
        // Nest.
        if (item == null) return ItemType.Hole;
        if (item.nest > 0) return ItemType.Nest;
        if (item.destroyer) return ItemType.TileBreaker;
        if (item.spider > 0) return ItemType.Spider;
        if (item.mole) return ItemType.Mole;
        if (item.cannon > 0) return ItemType.Cannon;
        // FieldGenerator builds a rock for a WormFly cell.
        if (item.rock) return ItemType.WormFly;
        if (item.cabbage > 0) return ItemType.Cabbage;
        // Only a cell with no higher-priority object reaches its tile. A null tile gives
        // RandomTile.
        return item.tile == null ? ItemType.RandomTile : TILES[item.tile];
    }

    private static void CountTask(TaskData task, TaskType type)
    {
        int count;
        // TryGetValue leaves count at 0 when the type is absent, so the first call stores 1.
        task.Tasks.TryGetValue(type, out count);
        task.Tasks[type] = count + 1;
    }

    private static void AddTask(TaskData task, TaskType type, int count)
    {
        // A zero or negative target is left out. Add throws ArgumentException if the type is
        // already present.
        if (count > 0)
        {
            task.Tasks.Add(type, count);
        }
    }
}
