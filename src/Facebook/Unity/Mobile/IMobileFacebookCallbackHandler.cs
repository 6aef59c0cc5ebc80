/*
 * Mobile-only callbacks that take the raw string message for app invites, deferred app links and
 * token refresh.
 */
namespace Facebook.Unity.Mobile {
    interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler {
        void OnAppInviteComplete(string message);
        void OnFetchDeferredAppLinkComplete(string message);
        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
