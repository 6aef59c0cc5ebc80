/// <summary>
/// Carries the social network a login should use.
/// </summary>
public class LoginOptions
{
    public SocialNetworkType SocialNetwork;
}
