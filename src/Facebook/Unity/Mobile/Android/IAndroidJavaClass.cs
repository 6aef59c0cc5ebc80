/*
 * Static call contract: one form passes arguments and returns nothing; the other takes none and
 * returns T.
 */
namespace Facebook.Unity.Mobile.Android {
    using UnityEngine;

    internal interface IAndroidJavaClass {
        void CallStatic(string methodName, params object[] args);
        T CallStatic<T>(string methodName);
    }
}
