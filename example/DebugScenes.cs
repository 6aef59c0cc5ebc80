// The debug scenes: the windows tester (a button per window type, walked with the d-pad test menu;
// its exit goes to "menu", so it is opened once the game has started) and the test bench of TestScript.
using UnityEngine;

public static partial class Scenes
{
    const string TEST_BUTTON = "Debug/WindowsTestButton";

    static void RegisterDebugScenes()
    {
        PlayerLoop.RegisterScene("windows_tester", WindowsTesterScene);
        PlayerLoop.RegisterScene("test", () => Root<TestScript>("TestScript"));
        PlayerLoop.RegisterPrefab(TEST_BUTTON, () =>
        {
            WindowsTestButton button = Root<WindowsTestButton>("WindowsTestButton");
            button.tag = "GameUI";
            return button.gameObject;
        });
    }

    static void WindowsTesterScene()
    {
        WindowsTester tester = Root<WindowsTester>("WindowsTester");
        Set(tester, "_buttonPrefab", Resources.Load<GameObject>(TEST_BUTTON));
        tester.gameObject.AddComponent<TestMenuDpadController>();
    }
}
