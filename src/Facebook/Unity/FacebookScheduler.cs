/*
 * Share dialog modes, plus the result contract that carries a post id.
 */
namespace Facebook.Unity {
    public enum ShareDialogMode { AUTOMATIC, NATIVE, WEB, FEED }

    public interface IShareResult : IResult {
        string PostId {
            get;
        }
    }
}
