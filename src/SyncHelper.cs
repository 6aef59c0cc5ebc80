/*
 * Converts local progress to and from the server format. PrepareMessage walks every local season
 * and level, copying played levels, opened bags and opened seasons into the outgoing parameters
 * and growing their arrays as needed. ChangeUserProgress merges server progress into local data:
 * it copies in server scores and stars that beat the local ones, sets bags and opens seasons. The
 * two share an index shift: unlocked_levels entry k stands for season k + 1, and season 0 is never
 * written to it.
 */
using System;
using UnityEngine;

public class SyncHelper
{
	public SyncHelper()
	{
	}

	public void PrepareMessage(UserData userData, AuthenticationMessageParams serverParams)
	{
		for (int i = 0; i < userData.Seasons.Length; i++)
		{
			for (int j = 0; j < userData.Seasons[i].Levels.Length; j++)
			{
				AddLevel(userData.Seasons[i].Levels[j], serverParams, i, j);
			}

			AddBags(userData.Seasons[i], serverParams, i);

			if (userData.Seasons[i].IsOpened)
			{
				// Season 0 has no entry; an opened season 3 sets entry 2.
				if (i>0)
				serverParams.unlocked_levels = AppendToUnlocked(serverParams.unlocked_levels, i - 1, userData.Seasons[i].IsOpened);
			}
		}
	}

	private bool[] AppendToUnlocked(bool[] source, int index, bool value)
	{
		// Grows only when needed and fills gaps with false: from an empty array, index 2 gives
		// [false, false, true].
		var result = new bool[Math.Max(source.Length, index + 1)];
		Array.Copy(source, result, source.Length);
		result[index] = value;
		return result;
	}

	private void AddLevel(PlayerData.Level level, AuthenticationMessageParams serverParams, int i, int j)
	{
		// Untouched levels add nothing to the message and cause no array growth.
		if (IsLocalLevelNotEmpty(level))
		{
			// Each Append call adds one slot and returns a new array, so the result is reassigned.
			if (serverParams.seasons.Length - 1 < i)
				serverParams.seasons = AppendSeason(serverParams.seasons, new ServerDataModel.LevelsComplete());

			if (serverParams.seasons[i].levels.Length - 1 < j)
				serverParams.seasons[i].levels = AppendLevel(serverParams.seasons[i].levels, new ServerDataModel.Level());

			// A slot may exist but be empty, so it is filled before writing.
			if (serverParams.seasons[i].levels[j] == null)
				serverParams.seasons[i].levels[j] = new ServerDataModel.Level();

			AddDataToServerMessage(level, serverParams.seasons[i].levels[j]);
		}
	}

	private void AddBags(PlayerData.Season local, AuthenticationMessageParams serverParams, int i)
	{
		if (local != null)
		{
			if (serverParams.opened_bags.Length - 1 < i)
				serverParams.opened_bags = AppendOpenedBag(serverParams.opened_bags, new ServerDataModel.OpenedBags());

			for (int j = 0; j < local.OpenedBags.Length; j++)
			{
				serverParams.opened_bags[i].Opened[j] = local.OpenedBags[j];
			}
		}
	}

	private void AddDataToServerMessage(PlayerData.Level localLevel, ServerDataModel.Level remoteLevel)
	{
		remoteLevel.score = localLevel.Score;

		// A level that has a score but no stars is sent with stars -1.
		if (localLevel.Stars > 0)
		{
			remoteLevel.stars = localLevel.Stars;
		}
		else
		{
			remoteLevel.stars = -1;
		}
	}

	private bool IsLocalLevelNotEmpty(PlayerData.Level localLevel)
	{
		return localLevel.Stars > 0 || localLevel.Score > 0;
	}

	private ServerDataModel.LevelsComplete[] AppendSeason(ServerDataModel.LevelsComplete[] source, ServerDataModel.LevelsComplete value)
	{
		var result = new ServerDataModel.LevelsComplete[source.Length+1];
		Array.Copy(source, result, source.Length);
		result[source.Length] = value;
		return result;
	}

	private ServerDataModel.Level[] AppendLevel(ServerDataModel.Level[] source, ServerDataModel.Level value)
	{
		var result = new ServerDataModel.Level[source.Length+1];
		Array.Copy(source, result, source.Length);
		result[source.Length] = value;
		return result;
	}

	private ServerDataModel.OpenedBags[] AppendOpenedBag(ServerDataModel.OpenedBags[] source, ServerDataModel.OpenedBags value)
	{
		var result = new ServerDataModel.OpenedBags[source.Length + 1];
		Array.Copy(source, result, source.Length);
		result[source.Length] = value;
		return result;
	}

	public void ChangeUserProgress(UserData localData, ServerDataModel.SocialPlayerData remoteData)
	{
		// Ends as one past the last season index with any server level, for example 2 if season 1
		// has one; that many seasons are opened at the end.
		int seasonIndex = 0;

		for (int i = 0; i < localData.Seasons.Length; i++)
		{
			for (int j = 0; j < localData.Seasons[i].Levels.Length; j++)
			{
				if (IsRemoteLevelExists(remoteData, i, j))
				{
					ChangeLocalLevel(localData.Seasons[i].Levels[j],
									 remoteData.data.player.levels_complete[i].levels[j]);
					seasonIndex = i + 1;
				}
			}

			for (int j = 0; j < localData.Seasons[i].OpenedBags.Length; j++)
			{
				// Seasons past the end of a shorter opened_bags keep their local bags.
				if (remoteData.data.player.opened_bags.Length > i
				    && remoteData.data.player.opened_bags[i] != null
				    && remoteData.data.player.opened_bags[i].Opened[j])
				{
					localData.Seasons[i].OpenedBags[j] = true;
				}
			}
		}

		int maxUnlockedSeason = 0;

		for (int i = 0; i < remoteData.data.player.unlocked_levels.Length; i++)
		{
			if (remoteData.data.player.unlocked_levels[i])
			{
				// An entry at i means season i + 1 is open, so seasons 0 to i + 1 are counted:
				// [false, true] gives 3.
				maxUnlockedSeason = i + 2;
			}
		}

		// Seasons are only opened here, never closed, and the count is capped at the number of
		// local seasons.
		int resultSeasonIndex = Mathf.Max(maxUnlockedSeason, seasonIndex);

		for (int i = 0; i < Mathf.Min(resultSeasonIndex, localData.Seasons.Length); i++)
			localData.Seasons[i].IsOpened = true;
	}

	/// <summary>
	/// Takes a server value only when it beats the local one. Stars taken are capped at 3, so local
	/// 1 against server 5 becomes 3.
	/// </summary>
	private void ChangeLocalLevel(PlayerData.Level localLevel, ServerDataModel.Level remoteLevel)
	{
		if (remoteLevel.score > localLevel.Score)
		{
			localLevel.Score = remoteLevel.score;
		}

		if (remoteLevel.stars > localLevel.Stars)
		{
			if (remoteLevel.stars <= 3)
			{
				localLevel.Stars = remoteLevel.stars;
			}
			else
			{
				localLevel.Stars = 3;
			}
		}
	}

	/// <summary>
	/// Checks the whole chain from the player data down to the single level, including both array
	/// bounds, before anything reads it.
	/// </summary>
	private bool IsRemoteLevelExists(ServerDataModel.SocialPlayerData playerData, int i, int j)
	{
		if (playerData != null
			&& playerData.data != null
			&& playerData.data.player != null
			&& playerData.data.player.levels_complete != null
			&& playerData.data.player.levels_complete.Length > i
			&& playerData.data.player.levels_complete[i] != null
			&& playerData.data.player.levels_complete[i].levels.Length > j
			&& playerData.data.player.levels_complete[i].levels[j] != null)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Applies the same checks as IsRemoteLevelExists.
	/// </summary>
	private bool IsRemoteBonusLevelExists(ServerDataModel.SocialPlayerData playerData, int i, int j)
	{
		if (playerData != null
		    && playerData.data != null
		    && playerData.data.player != null
		    && playerData.data.player.levels_complete != null
		    && playerData.data.player.levels_complete.Length > i
		    && playerData.data.player.levels_complete[i] != null
		    && playerData.data.player.levels_complete[i].levels.Length > j
		    && playerData.data.player.levels_complete[i].levels[j] != null)
		{
			return true;
		}
		
		return false;
	}
}
