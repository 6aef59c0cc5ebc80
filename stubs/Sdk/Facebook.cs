// Stand-in for the Facebook SDK types that the files under src/Facebook refer to.
namespace Facebook.Unity
{
    public class AccessToken { }
    public class ResultContainer { }
    public interface IFacebookCallbackHandler { }
    public interface IFacebookResultHandler { }
}
