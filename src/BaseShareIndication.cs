/*
 * Switches three result objects for one share attempt. _isSharing remembers a share begun before
 * Start, so Start keeps Progress visible for it. The finish step runs as a coroutine that waits
 * ResultShowTime before notifying listeners.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a share in progress: StartShare shows Progress; OnShareFinished shows Success or Fail
/// for ResultShowTime seconds, then hides it and raises OnShareAnimationFinished with the result.
/// </summary>
public class BaseShareIndication : MonoBehaviour
{
    public event Action<bool> OnShareAnimationFinished;

    [SerializeField]
    protected GameObject Progress;
    [SerializeField]
    protected GameObject Success;
    [SerializeField]
    protected GameObject Fail;
    [SerializeField]
    protected float ResultShowTime = 1f;

    private bool _isSharing;

    protected virtual void Start()
    {
        // Uses the flag so a StartShare call made before Start is not undone here.
        Progress.SetActive(_isSharing);
        Success.SetActive(false);
        Fail.SetActive(false);
    }

    public virtual void StartShare()
    {
        _isSharing = true;
        Progress.SetActive(true);
    }

    public void OnShareFinished(bool result)
    {
        _isSharing = false;
        Progress.SetActive(false);
        // Runs on this object; Unity stops the coroutine if the object is deactivated during the
        // wait, and then no event is raised.
        StartCoroutine(ShowResult(result));
    }

    private IEnumerator ShowResult(bool result)
    {
        GameObject resultObject = result ? Success : Fail;
        resultObject.SetActive(true);
        yield return new WaitForSeconds(ResultShowTime);
        resultObject.SetActive(false);
        OnShareAnimationEnds(result);
    }

    /// <summary>
    /// Virtual so subclasses can add to the end step; an override that skips the base call raises
    /// no event.
    /// </summary>
    protected virtual void OnShareAnimationEnds(bool result)
    {
        if (OnShareAnimationFinished != null)
        {
            OnShareAnimationFinished(result);
        }
    }
}
