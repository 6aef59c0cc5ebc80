/*
 * Login result holding user id, access token, network type, two flags and a cancel code.
 */
using UnityEngine;
using System;

public class LoginResponse : BaseResponse
{
    public string UserId;
    public string AccessToken;
	public SocialNetworkType Type;

    public bool IsTryRefreshSession = false;
    public bool IsTakeReward = false;

    public const int CODE_CANCEL = -13;


}
