/*
 * Result contracts for token refresh (the new AccessToken), app links (URLs, ref and extras) and
 * app requests (id and recipients). Each extends IResult, so callers also get the error, the raw
 * text and the cancel state.
 */
using System.Collections.Generic;

namespace Facebook.Unity {
    public interface IAccessTokenRefreshResult : IResult {
        AccessToken AccessToken {
            get;
        }
    }

    public interface IAppLinkResult : IResult {
        string Url {
            get;
        }
        string TargetUrl {
            get;
        }
        string Ref {
            get;
        }
        IDictionary<string, object> Extras {
            get;
        }
    }

    public interface IAppRequestResult : IResult {
        string RequestID {
            get;
        }
        IEnumerable<string> To {
            get;
        }
    }
}
