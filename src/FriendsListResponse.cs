/*
 * Response type deriving from BaseResponse that carries a list of friend profiles.
 */
using UnityEngine;
using System.Collections.Generic;


public class FriendsListResponse : BaseResponse 
{
    public List<SocialProfile> FriendsList;
}
