/*
 * Internal list of platforms, with Unknown at zero as the default.
 */
namespace Facebook.Unity {
    internal enum FacebookUnityPlatform { Unknown, Android, IOS, WebGL, WebPlayer }
}
