// The start: does what Unity's player would do. It picks the data folder, registers the scenes and
// prefabs, opens the first scene and runs the player loop on the commands typed on standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        if (string.IsNullOrEmpty(data))
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "match3");
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        Scenes.Register();
        PlayerLoop.LoadScene(Scenes.First);
        PlayerLoop.Run(Console.In, Console.Out);
    }
}
