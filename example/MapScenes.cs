using UnityEngine;

public static partial class Scenes
{
    static void Map()
    {
        MapGUIController map = Root("Map").AddComponent<MapGUIController>();
        MapBagsController bags = map.GetComponent<MapBagsController>();
        map.Background = new[] { Child(map, "Background").AddComponent<tk2dSprite>() };
        map.Buttons = new tk2dUIItem[20];
        for (int i = 0; i < map.Buttons.Length; i++)
            map.Buttons[i] = LevelButton(map, i);
        bags.Bags = new tk2dSprite[4];
        bags.BagStars = new TextMesh[4];
        for (int i = 0; i < bags.Bags.Length; i++)
        {
            bags.Bags[i] = Child(map, "Bag" + (i + 1)).AddComponent<tk2dSprite>();
            bags.BagStars[i] = Child(bags.Bags[i], "Stars").AddComponent<TextMesh>();
        }
        map.BuyLivesButton = Child(map, "BuyLivesButton").AddComponent<tk2dUIItem>();
        map.LivesButtonCollider = map.BuyLivesButton.gameObject.AddComponent<BoxCollider>();
        map.LivesCommonGroup = Child(map.BuyLivesButton, "LivesCommonGroup");
        PlayerLoop.KeepNull(map.LivesCommonGroup.AddComponent<LivesPanelController>(), "TaskController");
        map.LivesUnlimitedGroup = Child(map.BuyLivesButton, "LivesUnlimitedGroup");
        map.LivesUnlimitedGroup.AddComponent<tk2dSprite>().SetSprite("lives_unlimited");
        CoinsPanelController coins = Root<CoinsPanelController>("CoinsPanel");
        map.ShopButton = coins.CoinsButton;
        tk2dUIItem invite = Child(map, "InviteButton").AddComponent<tk2dUIItem>();
        Set(map, "_inviteButton", invite);
        PlayerLoop.Deserialize(map);
        // The cheat buttons are hidden until the panel's button has been tapped 48 times.
        GameObject cheats = Get<GameObject>(PlayerLoop.Deserialize(Add<HiddenObjects>(map, "HiddenObjects")), "_hiddenObjects");
        foreach (tk2dUIItem cheat in new[] { map.CheatButton, map.CheatButton2, map.CheatButton3 })
            Under(cheat, cheats.transform);
        cheats.SetActive(false);
        map.SeasonDecreaseButton.transform.localPosition = new Vector3(-400, 0, 0);
        map.SeasonIncreaseButton.transform.localPosition = new Vector3(400, 0, 0);
        map.SeasonIncreaseButton.gameObject.AddComponent<Animator>();
        map.MermaidIndicator.gameObject.AddComponent<tk2dSprite>().SetSprite("mermaid");
        map.SeasonChangeSpinner.AddComponent<tk2dSprite>().SetSprite("spinner");
        map.windowTexts = new[] { Text(map.ExitButton, LangElement.btn_exit), Text(coins.CoinsButton, LangElement.btn_shop),
            Text(invite, LangElement.btn_invite) };
        SwipeController swipe = map.gameObject.AddComponent<SwipeController>();
        swipe.mapGUIController = map;
        swipe.PrevButton = map.SeasonDecreaseButton;
        swipe.NextButton = map.SeasonIncreaseButton;
        swipe.minSwipeDist = 100;
        swipe.maxSwipeTime = 0.5f;
    }

    // A level button: its cap sprite comes first, as the map puts the indicator on the button's first child.
    static tk2dUIItem LevelButton(MapGUIController map, int index)
    {
        tk2dUIItem button = Child(map, "Level" + (index + 1)).AddComponent<tk2dUIItem>();
        button.transform.localPosition = new Vector3(-285 + 30 * index, 120 * (index % 2), 0);
        PlayButtonController level = button.gameObject.AddComponent<PlayButtonController>();
        level.MainSprite = Child(button, "Cap").AddComponent<tk2dSprite>();
        level.Stars = new GameObject[3];
        for (int i = 0; i < level.Stars.Length; i++)
        {
            level.Stars[i] = Child(button, "Star" + (i + 1));
            level.Stars[i].AddComponent<tk2dSprite>().SetSprite("star");
        }
        return button;
    }

    static void Collection()
    {
        ItemStorageController storage = Root<ItemStorageController>("Collection");
        storage.windowTexts = new[] { Text(storage.ExitButton, LangElement.btn_exit) };
        storage.LeftButton.transform.localPosition = new Vector3(-400, 0, 0);
        storage.RightButton.transform.localPosition = new Vector3(400, 0, 0);
        StorageShelf[] shelves = new StorageShelf[3];
        for (int i = 0; i < shelves.Length; i++)
        {
            shelves[i] = Child(storage, "Shelf" + (i + 1)).AddComponent<StorageShelf>();
            shelves[i].transform.localPosition = new Vector3(0, 150 - 150 * i, 0);
            StorageItem[] items = new StorageItem[4];
            for (int j = 0; j < items.Length; j++)
                items[j] = ShelfItem(shelves[i], j);
            Set(shelves[i], "_items", items);
        }
        Set(storage, "_shelfs", shelves);
    }

    static StorageItem ShelfItem(StorageShelf shelf, int index)
    {
        StorageItem item = Child(shelf, "Item" + (index + 1)).AddComponent<StorageItem>();
        item.transform.localPosition = new Vector3(-300 + 200 * index, 0, 0);
        Set(item, "MyButton", item.gameObject.AddComponent<tk2dUIItem>());
        GameObject empty = Child(item, "Empty");
        empty.AddComponent<tk2dSprite>().SetSprite("storage_empty");
        Set(item, "_emptySprite", empty);
        GameObject counter = Child(item, "Counter");
        Set(item, "_counterBlock", counter);
        Set(item, "_seasonScore", Child(counter.transform, "Score").AddComponent<TextMeshController>());
        Set(item, "_seasonNumber", Child(counter.transform, "Season").AddComponent<TextMeshController>());
        return item;
    }
}
