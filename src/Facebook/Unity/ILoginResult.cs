/*
 * Login result contract, carrying the access token from the login.
 */
namespace Facebook.Unity {
    public interface ILoginResult : IResult {
        AccessToken AccessToken { get; }
    }
}
