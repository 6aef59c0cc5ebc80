using System.Collections.Generic;

/// <summary>
/// The friends' scores on one level (Season and Level are indexes from 0).
/// </summary>
public class FriendsLevelScore
{
    public int Season;
    public int Level;
    public List<FriendProgress> Friends = new List<FriendProgress>();

    public List<MiniTopPersonData> GetMiniTopPersonData()
    {
        List<MiniTopPersonData> result = new List<MiniTopPersonData>();
        foreach (FriendProgress friend in Friends)
        {
            MiniTopPersonData person = new MiniTopPersonData();
            person.InitWithFriendProgress(friend);
            result.Add(person);
        }
        return result;
    }
}

public class FriendProgress
{
    public SocialProfile profile;
    public int Score;
}
