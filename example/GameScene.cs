using UnityEngine;

public static partial class Scenes
{
    static void Game()
    {
    }

    static void RegisterFieldPrefabs()
    {
    }
}
