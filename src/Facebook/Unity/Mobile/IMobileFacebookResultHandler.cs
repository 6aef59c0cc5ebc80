/*
 * The same three mobile events as the callback handler, but each method takes a ResultContainer
 * rather than a raw string.
 */
namespace Facebook.Unity.Mobile {

    interface IMobileFacebookResultHandler : IFacebookResultHandler {
        void OnAppInviteComplete(ResultContainer resultContainer);
        void OnFetchDeferredAppLinkComplete(ResultContainer resultContainer);
        void OnRefreshCurrentAccessTokenComplete(ResultContainer resultContainer);
    }
}
