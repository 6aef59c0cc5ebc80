using System;
using System.Collections.Generic;
using OldDataModel;
using ViralDataModel;

/// <summary>
/// Merges the older version's save into the current data without lowering anything: the higher
/// coins, boosters, scores and stars (at most 3) win, and seasons and bags once opened stay open.
/// Merging the same save twice changes nothing more.
/// </summary>
public class DataMerger
{
    /// <summary>
    /// A season with a played level opens it and all before it; unlocked entry k stands for season
    /// k + 1 (as in the server data), so it opens seasons 0..k+1. When the old save has a last life
    /// use, its lives count and that time replace the current ones, so the lives timer goes on.
    /// </summary>
    public void MergeOldDataWithUserData(RootObject oldData, UserData data)
    {
        OldPlayer player = oldData.player;
        data.Coins = Math.Max(data.Coins, player.coins);
        data.Pitchfork = Math.Max(data.Pitchfork, player.boosters.pitchfork);
        data.Plow = Math.Max(data.Plow, player.boosters.plow);
        data.Tornados = Math.Max(data.Tornados, player.boosters.tornado);
        if (player.lives_last_use > 0)
        {
            data.Lives = player.lives;
            data.LiveTime = RootObject.ConvertFromUnixTimestamp(player.lives_last_use).ToLocalTime().ToString(UserData.TIME_PATTERN);
        }

        int openedSeasons = 0;
        foreach (KeyValuePair<int, OldSeasonLevels> season in player.levels_complete)
        {
            foreach (KeyValuePair<int, OldLevel> level in season.Value.levels)
            {
                if (season.Key < data.Seasons.Length && level.Key < data.Seasons[season.Key].Levels.Length)
                {
                    PlayerData.Level local = data.Seasons[season.Key].Levels[level.Key];
                    local.Score = Math.Max(local.Score, level.Value.score);
                    local.Stars = Math.Max(local.Stars, Math.Min(level.Value.stars, 3));
                    openedSeasons = Math.Max(openedSeasons, season.Key + 1);
                }
            }
        }
        foreach (KeyValuePair<int, UnlockedSeasonData> season in player.unlocked_levels.seasons)
        {
            if (season.Value.unlocked)
            {
                openedSeasons = Math.Max(openedSeasons, season.Key + 2);
            }
        }
        for (int i = 0; i < Math.Min(openedSeasons, data.Seasons.Length); i++)
        {
            data.Seasons[i].IsOpened = true;
        }

        foreach (KeyValuePair<int, OpenedBagsSeasonData> season in player.opened_bags.seasons)
        {
            if (season.Key < data.Seasons.Length)
            {
                bool[] bags = data.Seasons[season.Key].OpenedBags;
                for (int i = 0; i < Math.Min(bags.Length, season.Value.opened.Length); i++)
                {
                    bags[i] |= season.Value.opened[i];
                }
            }
        }
    }

    /// <summary>
    /// The old language code ("ru", "en", ...) replaces the current language when it names one.
    /// </summary>
    public void MergeOldDataWithOptionsData(RootObject oldData, UserOptions options)
    {
        LangType language;
        if (Enum.TryParse(oldData.player.language, true, out language) && Enum.IsDefined(typeof(LangType), language))
        {
            options.Language = language;
        }
    }

    public void MergeOldDataWithViralData(RootObject oldData, ViralData data)
    {
        data.QuestCompleted |= oldData.player.quest_complete;
    }
}
