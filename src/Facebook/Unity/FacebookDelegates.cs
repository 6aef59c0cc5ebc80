/*
 * Callback signatures: one for finished init, one told whether Unity is shown.
 */
namespace Facebook.Unity {
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);
}
