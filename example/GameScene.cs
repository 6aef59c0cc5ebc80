using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    // The level: the field (FieldController with its generator and tile pool) first, so that it starts before the GUI.
    static void Game()
    {
        FieldController field = Root("Field").AddComponent<FieldController>();
        Transform gui = Child(Root<tk2dCamera>("tk2dCameraGUI"), "GUI").transform;
        TaskController task = gui.gameObject.AddComponent<TaskController>();
        TaskPanelController panel = gui.gameObject.AddComponent<TaskPanelController>();
        FieldGUIController fieldGui = gui.gameObject.AddComponent<FieldGUIController>();
        FieldWindowsHelper windows = gui.gameObject.AddComponent<FieldWindowsHelper>();
        BonusesController bonuses = Add<BonusesController>(gui, "Bonuses");
        FieldTutorialsContoller tutorials = Add<FieldTutorialsContoller>(gui, "Tutorials");
        Add<CoinsPanelController>(gui, "CoinsPanel");
        // The level's lives panel shows the lives held at the level's start until the level is lost.
        LivesPanelController lives = Add<LivesPanelController>(gui, "LivesPanel");
        lives.FakeInfo = true;
        lives.TaskController = task;

        FieldGenerator generator = field.FieldGenerator = field.gameObject.AddComponent<FieldGenerator>();
        field.PoolController = generator.PoolController = field.gameObject.AddComponent<TilePoolController>();
        field.PoolController.TilePrefab = FieldPrefab("Tile");
        generator.FieldController = field;
        field.TaskController = task;
        field.TutorialsContoller = tutorials;
        field.Sounds = Enum.GetValues<SoundType>().Select(type => new SoundData { Type = type, Clip = new AudioClip() }).ToArray();
        PlayerLoop.KeepNull(field, "_firstSwapItem", "_secondSwapItem");
        PlayerLoop.Deserialize(field);
        FieldParticlesController effects = field.ParticlesController;
        effects.Jar1 = Components<ParticleSystem>(effects, "Jar1", 3);
        effects.Jar2 = Components<ParticleSystem>(effects, "Jar2", 3);
        effects.Aquarium1 = Components<ParticleSystem>(effects, "Aquarium1", 4);
        effects.Conch = Components<ParticleSystem>(effects, "Conch", 6);
        effects.Spread = Components<ParticleSystem>(effects, "Spread", 4);

        generator.FieldParent = field.FieldParent;
        generator.FieldBackgroundParent = Child(field.FieldParent, "Back").transform;
        generator.BackgroundLines = new BackgroundCellLine[8];
        for (int j = 0; j < 8; j++)
        {
            generator.BackgroundLines[j] = new BackgroundCellLine { Item = Objects(generator.FieldBackgroundParent, "Cell", 8) };
            for (int i = 0; i < 8; i++)
                generator.BackgroundLines[j].Item[i].transform.localPosition = new Vector3(i * 80, j * -80);
        }
        foreach (string name in new[] { "Hole", "Boot", "Jar", "Locust", "Nest", "TileBreaker", "Breaked", "Spider", "Mole", "Cannon", "WormFly", "Rock", "Cabbage", "CabbageButterfly", "SnailLair" })
            typeof(FieldGenerator).GetField(name + "Prefab").SetValue(generator, FieldPrefab(name));

        task.FieldController = field;
        Set(task, "_windowsHelper", windows);
        task.Emmiter = Add<TaskStarEmmiter>(gui, "Stars");
        task.Emmiter.TaskController = task;
        task.Emmiter.StarPrefab = FieldPrefab("Star");
        task.ParticlesController = Add<TaskParticlesController>(gui, "TaskParticles");
        TaskParticlesPoolController particles = task.ParticlesController.PoolController = task.ParticlesController.gameObject.AddComponent<TaskParticlesPoolController>();
        particles.ParticlePrefab = FieldPrefab("TaskParticle");
        particles.ParticlePointsPrefab = FieldPrefab("TaskParticlePoints");
        particles.PoolParent = generator.FieldTaskParticlesParent = Child(field.FieldParent, "TaskParticles").transform;
        ProgressBarController progress = Add<ProgressBarController>(gui, "ProgressBar");
        Set(progress, "EnabledStars", Components<tk2dSprite>(progress, "Star", 3).Select(star => { star.SetSprite("star"); return star.gameObject; }).ToArray());
        Set(task, "progressBar", progress);
        PlayerLoop.Deserialize(task);
        task.BuyTenMovesButton.gameObject.SetActive(false);
        Set(panel, "nodes", Components<TaskPanelNode>(panel, "Task", 4));
        Set(fieldGui, "taskPanelController", panel);

        bonuses.FieldController = field;
        bonuses.TutorialController = tutorials;
        bonuses.Hoop = bonuses.gameObject.AddComponent<Hoop>();
        bonuses.Hoop.FieldController = field;
        bonuses.Dolphin = Add<Dolphin>(field.FieldParent, "Dolphin");
        bonuses.Dolphin.FieldController = field;
        bonuses.Dolphin.gameObject.SetActive(false);
        Set(bonuses, "buttons", new[] { BonusTypes.SingleTile, BonusTypes.LineVertical, BonusTypes.Mixer }.Select(type => BonusButton(bonuses, type)).ToArray());
        BonusDescriptionController description = Add<BonusDescriptionController>(bonuses, "Description");
        Set(bonuses, "_descriptionController", description);
        description.gameObject.SetActive(false);

        tutorials.BonusesController = bonuses;
        Set(tutorials, "_fc", field);
        tutorials.Tutorials = Enum.GetNames(typeof(FieldTutorialType)).Select(name => Add<FieldTutorial>(tutorials, name)).ToArray();
        PlayerLoop.Deserialize(tutorials);
        tutorials.YourselfText.transform.SetParent(tutorials.YourselfGroup.transform, false);
        tutorials.YourselfGroup.SetActive(false);
    }

    static BonusButtonController BonusButton(BonusesController bonuses, BonusTypes type)
    {
        BonusButtonController button = Add<BonusButtonController>(bonuses, type.ToString());
        button.Type = type;
        Set(button, "bonusButton", button.gameObject.AddComponent<tk2dUIItem>());
        tk2dSprite locked = Add<tk2dSprite>(button, "lockedIcon");
        locked.SetSprite("gameview_buster_lock");
        Set(button, "lockedIcon", locked.gameObject);
        return button;
    }

    static T Add<T>(Component parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    static GameObject[] Objects(Component parent, string name, int count)
    {
        return Enumerable.Range(1, count).Select(i => Child(parent, name + i)).ToArray();
    }


    static GameObject FieldPrefab(string name)
    {
        return Resources.Load<GameObject>("Field/" + name);
    }

    static void RegisterFieldPrefabs()
    {
        FieldItem<Tile>("Tile", null, tile =>
        {
            tile.UpperLayer.AddComponent<tk2dSprite>();
            tile.SpriteSuperIndicatior.gameObject.AddComponent<tk2dSprite>();
            tile.NetGraphics.AddComponent<Animator>();
            Cover(tile, "CocoonGraphics", "cocoon");
            Cover(tile, "SpreadGraphics", "sand");
            Cover(tile, "NetGraphics", "net");
            Cover(tile, "starIndication", "star");
            tile.SnailShellSprite.transform.SetParent(tile.SnailGraphics.transform, false);
            tile.SelectionIndicator.SetActive(false);
            tile.CocoonDeathAnimation = FieldPrefab("CocoonDeath");
            Set(tile, "starIndictaionPositions", new Vector3[2]);
        }, "CocoonDeathAnimation");
        FieldItem<Hole>("Hole");
        FieldItem<BottomItem>("Boot", "down", item =>
        {
            Cover(item, "SpreadGraphics", "sand");
            Cover(item, "NetGraphics", "net");
        });
        FieldItem<BackItem>("Jar");
        FieldItem<Locust>("Locust");
        FieldItem<Nest>("Nest", "locust_nest_0");
        FieldItem<TileBreaker>("TileBreaker", "tile_breaker");
        FieldItem<Breaked>("Breaked", "breaked");
        FieldItem<Spider>("Spider", "spider");
        FieldItem<Mole>("Mole", "mole");
        FieldItem<Cannon>("Cannon", "cannon");
        FieldItem<WormFly>("WormFly", "worm_fly");
        FieldItem<Rock>("Rock", "rock");
        FieldItem<Cabbage>("Cabbage", "cabbage");
        FieldItem<SnailLair>("SnailLair", "snail_lair");
        FieldItem<CabbageButterfly>("CabbageButterfly", "cabbage_butterfly", butterfly =>
        {
            butterfly.DeathAnimationPrefab = FieldPrefab("CocoonDeath");
            butterfly.BoomPrefab = FieldPrefab("CabbageButterflyBoom");
        }, "DeathAnimationPrefab", "BoomPrefab");
        FieldObject<TaskParticle>("TaskParticle");
        FieldObject<TaskParticlePoints>("TaskParticlePoints", points => points.Numbers = Components<tk2dSprite>(points.NumbersParent, "Number", 5));
        FieldObject<EmmitedStar>("Star");
        FieldObject<CocoonDeath>("CocoonDeath", death => death.gameObject.AddComponent<tk2dSpriteAnimator>());
        FieldObject<CabbageButterflyBoom>("CabbageButterflyBoom", boom => boom.gameObject.AddComponent<tk2dSpriteAnimator>());
    }

    // A field item: its sprite under MainGraphicsTransform (the hint's bob); the field controller and a worm fly's target come at run time.
    static void FieldItem<T>(string name, string sprite = null, Action<T> wire = null, params string[] prefabFields) where T : BaseItem
    {
        FieldObject<T>(name, item =>
        {
            item.MainSprite.transform.SetParent(item.MainGraphicsTransform, false);
            if (sprite != null)
                item.MainSprite.SetSprite(sprite);
            wire?.Invoke(item);
        }, prefabFields.Concat(new[] { "MyFieldController", "target" }).ToArray());
    }

    // A cover the code shows and hides: hidden in the prefab.
    static void Cover(Component item, string child, string sprite)
    {
        GameObject cover = item.transform.Find(child).gameObject;
        (cover.GetComponent<tk2dSprite>() ?? cover.AddComponent<tk2dSprite>()).SetSprite(sprite);
        cover.SetActive(false);
    }

    static void FieldObject<T>(string name, Action<T> wire = null, params string[] keepNull) where T : Component
    {
        PlayerLoop.RegisterPrefab("Field/" + name, () =>
        {
            T c = new GameObject(name).AddComponent<T>();
            PlayerLoop.KeepNull(c, keepNull);
            PlayerLoop.Deserialize(c);
            wire?.Invoke(c);
            return c.gameObject;
        });
    }
}
