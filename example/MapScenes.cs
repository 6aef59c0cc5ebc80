using UnityEngine;

public static partial class Scenes
{
    static void Map()
    {
    }

    static void Collection()
    {
    }
}
