using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Starts the game as example/ does, on a fresh data folder, and drives it with the player loop's commands.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly string Data;

    /// <summary>Opens the first scene; with boot, waits until the menu is up.</summary>
    public GameRun(string dataFolder = null, bool boot = true)
    {
        PlayerLoop.Reset();
        Data = dataFolder ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Application.persistentDataPath = Data;
        Scenes.Register();
        PlayerLoop.LoadScene(Scenes.First);
        if (boot)
            Do("wait 0.5");
    }

    /// <summary>Runs the commands and returns what the loop printed.</summary>
    public string Do(params string[] commands)
    {
        StringWriter output = new StringWriter();
        PlayerLoop.Run(new StringReader(string.Join("\n", commands)), output);
        return output.ToString();
    }

    /// <summary>Starts the level and returns its first screen.</summary>
    public string StartLevel(int season, int level)
    {
        AppController app = AppController.GetInstance();
        (app.currentSeason, app.currentLevel) = (season, level);
        app.StartBattle();
        return Do("wait 2", "screen");
    }

    public static EndBattleResult Win(int season, int level, int stars, int points = 9000)
    {
        return UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = season, LevelNumber = level, Stars = stars, Points = points });
    }

    /// <summary>Level 1 won with 3 stars, then the commands and from the menu to the map with the windows closed.</summary>
    public GameRun OnMap(params string[] first)
    {
        Win(0, 0, 3);
        Do(first.Concat(new[] { "click PlayButton", "wait 2" }).ToArray());
        CloseWindows();
        return this;
    }

    /// <summary>Closes the windows that are open, the top one first.</summary>
    public void CloseWindows()
    {
        for (int i = 0; i < 10 && AppController.GetInstance().WindowsController.WindowsCount() > 0; i++)
            Do("click CloseButton", "wait 1");
    }

    /// <summary>The number of the windows tester's button for the window, on that screen.</summary>
    public static string TesterButton(string screen, string window)
    {
        return Regex.Match(screen, @"^(\d+) \S+/_button .*\n\d+ \S+ \S+ \S+ " + window + "$", RegexOptions.Multiline).Groups[1].Value;
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
    }
}
