/*
 * Response type deriving from BaseResponse that carries one social profile.
 */
using UnityEngine;


public class ProfileResponse : BaseResponse
{	
   public SocialProfile Profile;
}
