/*
 * Holds one entry of a small score list, filled from a friend's progress, from fixed placeholder
 * values, or by copying another entry; CompareTo orders entries by descending Score.
 */
using UnityEngine;

public class MiniTopPersonData : System.IComparable
{
	public string Name;
	public int Score;
	public string PictureUrl;
	public string SpriteName;
	public string Id;

	/// <summary>
	/// Returns the other score minus this score, so sorting puts higher scores first; e.g. this 100
	/// against another 300 gives 200, placing the other first. An object of any other type compares
	/// as equal.
	/// </summary>
	public int CompareTo (object obj)
	{
		if (obj is MiniTopPersonData)
		{
			var person = obj as MiniTopPersonData;
			return person.Score - Score;
		}

		return 0;
	}

	public void InitWithFriendProgress (FriendProgress progress)
	{
		Name = progress.profile.Name;
		Score = progress.Score;
		PictureUrl = progress.profile.PictureUrl;
		Id = progress.profile.Uid;
	}

	public void MakeDummy( int index )
	{
		switch (index) {
		case 0:
			Score = 3000;
			Name = LangManager.GetText(LangElement.bot_name1);
			SpriteName = "den";
			break;
		case 1:
			Score = 3000;
			Name = LangManager.GetText(LangElement.bot_name3);
			SpriteName = "Ava_1";
			break;
		case 2:
			Name = LangManager.GetText(LangElement.bot_name2);
			SpriteName = "Ava_2";
			Score = Constants.DUMMY2_SCORE;
			break;
		default:
			Score = 3000;
			Name = LangManager.GetText(LangElement.bot_name1);
			SpriteName = "den";
			break;
		}
	}

	public void Copy( MiniTopPersonData input )
	{
		this.Name = input.Name;
		this.Score = input.Score;
		this.PictureUrl = input.PictureUrl;
		this.Id = input.Id;
		this.SpriteName = input.SpriteName;
	}
}
