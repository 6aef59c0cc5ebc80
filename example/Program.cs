// The start: does what Unity's player would do. It picks the data folder, registers the scenes and
// prefabs, starts the stand-ins of the game server and the offer-wall server, opens the first scene and runs the player loop on the commands typed on standard input.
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
        // The stand-ins of the game server and the offer-wall server run here unless a setting points the game at one already running.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_PORT")))
            Environment.SetEnvironmentVariable("GAME_SERVER_PORT", new GameServer(0).Port.ToString());
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("OFFERWALL_URL")))
            Environment.SetEnvironmentVariable("OFFERWALL_URL", new OfferWallServer().Url);
        Scenes.Register();
        PlayerLoop.LoadScene(Scenes.First);
        PlayerLoop.Run(Console.In, Console.Out);
    }
}
