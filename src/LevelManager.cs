using UnityEngine;

/// <summary>
/// Every level change goes through here so the previous and current level names are known.
/// </summary>
public class LevelManager
{
    public static string PreviousLevelName = string.Empty;
    public static string CurrentLevelName = string.Empty;

    public static void LoadLevel(string levelName)
    {
        PreviousLevelName = CurrentLevelName;
        CurrentLevelName = levelName;
        Application.LoadLevel(levelName);
    }
}
