// The scenes and prefabs the code loads, built as Unity's scene files and prefabs would give them:
// the game's own components, with the references between a scene's objects, the prefab fields and
// the array lengths that the code needs; the engine's deserializer default fills the rest.
using System;
using UnityEngine;

public static partial class Scenes
{
    public const string First = "preloader";

    public static void Register()
    {
        PlayerLoop.RegisterScene("preloader", Preloader);
        PlayerLoop.RegisterScene("menu", Menu);
        PlayerLoop.RegisterScene("map", Map);
        PlayerLoop.RegisterScene("game", Game);
        PlayerLoop.RegisterScene("collection", Collection);
        RegisterWindows();
        RegisterFieldPrefabs();
        RegisterDebugScenes();
    }

    static GameObject Root(string name)
    {
        return new GameObject(name);
    }

    static T Root<T>(string name) where T : Component
    {
        return PlayerLoop.Deserialize(Root(name).AddComponent<T>());
    }

    static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void Preloader()
    {
        PreloaderController preloader = Root<PreloaderController>("Preloader");
        preloader.TestLabel.gameObject.SetActive(false);
        AnalyticsSender analytics = Root<AnalyticsSender>("AppController");
        analytics.bundle_version = "1.0";
        analytics.AdjustAndroidToken = analytics.AdjustIosToken = "adjust-app-token";
        analytics.EventTrackerAppAndroid = analytics.EventTrackerAppIOS = "match3";
        analytics.gameObject.AddComponent<AppController>();
        ShopController shop = Root<ShopController>("ShopController");
        Set(shop, "Items", Array.ConvertAll((ShopTypes[])Enum.GetValues(typeof(ShopTypes)),
            type => new ShopItem { Type = type, Name = type.ToString().ToLowerInvariant() }));
    }

    static void Menu()
    {
        MenuGUIController menu = Root<MenuGUIController>("Menu");
        menu.PlayButtonText.transform.SetParent(menu.PlayButton.transform, false);
        menu.PlayButtonText.Element = LangElement.PlayGuestLabel;
        menu.PlayButtonTextGO = menu.PlayButtonText.gameObject;
        menu.FacebookButtonText.transform.SetParent(menu.FacebookButton.transform, false);
        menu.FacebookButtonText.AddComponent<GUILocalizedText>().Element = LangElement.btn_enter;
        menu.LocalizedTexts = new[] { menu.PlayButtonText, Text(menu.ExitButton, LangElement.btn_exit).GetComponent<GUILocalizedText>() };
        PlayerLoop.Deserialize(menu.Indicator.AddComponent<LoadingIndicatorController>());
        menu.Indicator.SetActive(false);
    }
}

