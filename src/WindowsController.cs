/*
 * Keeps a stack of open windows built from prefabs. Awake reads a JSON list that maps each
 * WindowType to a prefab path under Windows/. ShowWindow instantiates that prefab, hides the
 * window beneath it and turns on the shadow for the first window. OnWindowClose removes a window
 * and either reveals the one below or hides the shadow. Open and close sounds play only when sound
 * is enabled in the options.
 */
using System;
using System.Collections.Generic;
using JsonObject;
using UnityEngine;

public class WindowsController : MonoBehaviour
{
    #region Consts
    private const string PATH = "Windows/";
    private const string INFO_PATH = "windows";
    #endregion

    private WindowInfo[] _windowsInfo;

    public GameObject Shadow;

    private List<BaseWindow> _activeWindows;

    private Vector3 _windowPosition;

    public AudioClip WindowOpenClip;
    public AudioClip WindowCloseClip;
    public AudioSource MainAudioSoure;
    public Transform LoadingParent;

    #region Unity

    public void Awake()
    {
        TextAsset wndTA = Resources.Load(INFO_PATH) as TextAsset;
        JSON json = new JSON(wndTA.text);

        // Enum.Parse throws for a type name that WindowType lacks, so the list may hold only valid
        // names.
        JSON[] data = json.ToArray<JSON>(INFO_PATH);
        _windowsInfo = new WindowInfo[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            _windowsInfo[i] = new WindowInfo();
            _windowsInfo[i].Path = data[i].ToString("path");
            _windowsInfo[i].WindowType = (WindowType)Enum.Parse(typeof(WindowType), data[i].ToString("type"));
        }

        _activeWindows = new List<BaseWindow>();
    }

    /// <summary>
    /// The loading parent follows only in x and y and keeps its own depth.
    /// </summary>
    public void SetWindowPoint(Vector3 pos)
    {
        this._windowPosition = pos;
        Shadow.transform.position = pos;
        this.LoadingParent.transform.position = new Vector3(pos.x, pos.y, this.LoadingParent.transform.position.z);
    }

    public BaseWindow ShowWindow(WindowType type)
    {
        GameObject windowObject = Instantiate(Resources.Load(PATH + GetWindowPath(type))) as GameObject;
        BaseWindow window = windowObject.GetComponent<BaseWindow>();
        window.SetController(this);
        // New windows sit one unit lower in z than the stored point where the shadow is placed.
        window.transform.position = _windowPosition - new Vector3(0,0,1);

        // Only the topmost window stays active. The previous top is deactivated here and
        // reactivated by OnWindowClose.
        if (_activeWindows.Count == 0)
            EnableShadow(true);
        if (_activeWindows.Count > 0)
            _activeWindows[_activeWindows.Count - 1].gameObject.SetActive(false);
        _activeWindows.Add(window);

        PlaySound(true);

        return window;
    }

    public T ShowWindow<T>(WindowType type) where T: BaseWindow
    {
        return ShowWindow(type) as T;
    }

    /// <summary>
    /// Any listed window can be removed, but only the last one remaining becomes active again.
    /// Unloading afterwards frees assets that no live object still references.
    /// </summary>
    public void OnWindowClose(BaseWindow window)
    {
        _activeWindows.Remove(window);
        if (_activeWindows.Count > 0)
            _activeWindows[_activeWindows.Count - 1].gameObject.SetActive(true);
        else
            EnableShadow(false);

        PlaySound(false);

		Resources.UnloadUnusedAssets();
    }

    public void EnableShadow(bool enable)
    {
        Shadow.SetActive(enable);
    }

    #endregion

    #region inner

    /// <summary>
    /// The first match wins. An unlisted type gives an empty path, so ShowWindow loads from the
    /// bare folder prefix.
    /// </summary>
    private string GetWindowPath(WindowType type)
    {
        foreach (var value in _windowsInfo)
        {
            if (value.WindowType == type)
                return value.Path;
        }
        return string.Empty;
    }

    public int WindowsCount()
    {
        if (_activeWindows != null)
            return _activeWindows.Count;
        else
            return 0;
    }

    /// <summary>
    /// Finds the audio source in the current scene again and empties the stack with the shadow
    /// hidden, so the next ShowWindow starts as the first window.
    /// </summary>
    public void OnSceneChanged()
    {
        MainAudioSoure = FindObjectOfType(typeof(AudioSource)) as AudioSource;

        foreach (var wnd in _activeWindows)
            Destroy(wnd);

        _activeWindows.Clear();
        EnableShadow(false);
    }

    private void PlaySound(bool open)
    {
        if (MainAudioSoure != null && UserDataHolder.Options.Sound)
        {
            if (open)
                MainAudioSoure.PlayOneShot(WindowOpenClip);
            else
                MainAudioSoure.PlayOneShot(WindowCloseClip);
        }
    }

    #endregion
}

[System.Serializable]
public class WindowInfo
{
    public WindowType WindowType;
    public string Path;
}
