/*
 * Builds a seafriend id from a letter for the season and a number for the level: season 2 with
 * level 18 gives (18 + 1) / 10 = 1, so "c1".
 */
using UnityEngine;

public class SeafriendType
{
  public static string GetSeafriendId(int season, int level)
  {
    int number = GetNumberByLevel(level);
    if (number >= 0)
    {
      return GetLetterBySeason(season) + number;
    }
    return string.Empty;
  }
  
  static string GetLetterBySeason(int season)
  {
    char[] letters = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
    
    if (season < letters.Length)
    {
      return letters[season].ToString();
    }
    
    // Seasons past the last letter fall back to "a".
    return "a";
  }
  
  static int GetNumberByLevel(int level)
  {
    return (level + 1) / 10;
  }
}
