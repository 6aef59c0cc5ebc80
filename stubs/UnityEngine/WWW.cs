// Stand-in for UnityEngine.WWW: http(s) over System.Net.Http and file:// from disk, on a Task; a coroutine
// that yields it waits until isDone. Asset bundles and the download cache are never available.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Starts the fetch on a Task in the constructor, with no Unity player loop involved. isDone
    /// polls the task, while error, bytes, text and texture block until it finishes.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient();

        readonly Task _task;
        byte[] _bytes;
        string _error;

        public WWW(string url)
        {
            _task = Task.Run(async () =>
            {
                try
                {
                    Uri uri = new Uri(url);
                    if (uri.IsFile)
                    {
                        _bytes = File.ReadAllBytes(uri.LocalPath);
                        return;
                    }
                    using (HttpResponseMessage response = await _client.GetAsync(uri))
                    {
                        _bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    _error = e.Message;
                }
            });
        }

        /// <summary>
        /// The version is ignored and every call downloads again, unlike Unity, which may serve a
        /// cached copy.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return _task.IsCompleted; } }
        /// <summary>
        /// This waits for the task, unlike Unity, whose WWW does not block here.
        /// </summary>
        public string error { get { _task.Wait(); return _error; } }
        public byte[] bytes { get { _task.Wait(); return _bytes ?? new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// This is always null, unlike Unity, which can load a bundle from the data.
        /// </summary>
        public AssetBundle assetBundle { get { return null; } }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void Dispose() { }
    }

    public static class Caching
    {
        public static bool IsVersionCached(string url, int version) { return false; }
    }

    public class AssetBundle : Object
    {
        public Object LoadAsset(string name) { return null; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
