using System.IO;
using UnityEngine;

/// <summary>
/// Where the game's older version left its save: auth.data in the app's data folder, holding the
/// Base64 of the UTF-8 JSON that OldDataModel.RootObject reads.
/// </summary>
public static class OldDataPath
{
    private const string FILE_NAME = "auth.data";

    /// <summary>
    /// The file's path, or an empty string when there is no old save.
    /// </summary>
    public static string GetAuthDataPath()
    {
        string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
        return File.Exists(path) ? path : string.Empty;
    }
}
