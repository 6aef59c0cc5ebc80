/*
 * Lets the player pick app friends and send them a request for lives or moves. Init spawns one
 * selectable node per friend and sets the header. OnEnable needs the social worker, which
 * FindSocialWorker caches from AppController. The main button sends the selected friends' ids
 * through the worker, and the worker's finish event is matched against the stored invite; the
 * window closes with true only through OnShareEnds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RequestWindow : BaseWindow
{
    [SerializeField]
    private GameObject nodePrefab;
    [SerializeField]
    private Transform contentParent;
    [SerializeField]
    private tk2dUIScrollableArea scrollableArea;
    private FriendRequestNode[] _nodes;
    [SerializeField]
    private tk2dUIItem mainButton;
    [SerializeField]
    private tk2dUIToggleButton mainCheckbox;
    [SerializeField]
    private tk2dUIItem closeButton;

    /// <summary>
    /// Receives true when the window closes through OnShareEnds, and false on the close button or
    /// an empty selection.
    /// </summary>
    Action<bool> _callback;
    private SocialWorker _socialWorker;
    [SerializeField]
    BaseShareIndication shareIndication;
    /// <summary>
    /// The invite last sent; finish events carrying any other InviteData instance are ignored.
    /// </summary>
    private InviteData _inviteData;
    private RequestWindowReason _reason;

    [SerializeField]
    private GUILocalizedText headerText;

    /// <summary>
    /// Local position of the first node. Node positions step down by verticalDelta within a column
    /// and right by horizontalDelta per column.
    /// </summary>
    [SerializeField]
    Vector3 offest = new Vector3(-200, 60, 0);

    [SerializeField]
    Vector3 verticalDelta = new Vector3(0, -42, 0);
    [SerializeField]
    Vector3 horizontalDelta = new Vector3(200, 0, 0);

    /// <summary>
    /// Must run before the checkbox or main button is used, since both walk _nodes.
    /// </summary>
    public void Init(List<SocialProfile> appFriends, Action<bool> callback, RequestWindowReason reason)
    {
        _nodes = new FriendRequestNode[appFriends.Count];
        for (int i = 0; i < _nodes.Length; i++)
        {
            _nodes[i] = GenerateNode(i, appFriends[i]);
        }
        _callback = callback;
        _reason = reason;

        switch (reason)
        {
            case RequestWindowReason.Lives:
                headerText.UpdateText(HeaderText.RequestFriendsForLives);
                break;
            // Any reason other than Lives falls through to the moves header.
            default:
            case RequestWindowReason.Moves:
                headerText.UpdateText(HeaderText.RequestFriendsForSteps);
                break;
        }
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private FriendRequestNode GenerateNode(int index, SocialProfile profile)
    {
        var go = Instantiate(nodePrefab);
        var trans = go.GetComponent<Transform>();
        trans.parent = contentParent;
        trans.localPosition = offest;

        // Nodes fill columns of three, top to bottom. With the default values, index 4 gives row 1
        // and column 1, so its position is offset + (0,-42,0) + (200,0,0) = (0,18,0).
        var itemsPerColumn = 3;
        var count = index % itemsPerColumn;
        var verticalCount = index / itemsPerColumn;
        trans.localPosition += verticalDelta * count + horizontalDelta * verticalCount;

        // Every node overwrites this, so the last one decides: seven friends end in column 2 with
        // a length of 400. With no friends it keeps its previous value.
        scrollableArea.ContentLength = horizontalDelta.x * verticalCount;

        var node = go.GetComponent<FriendRequestNode>();
        node.Init(profile);

        return node;
    }

    private void OnEnable()
    {
        FindSocialWorker();
       

        mainCheckbox.OnToggle += mainCheckbox_OnToggle;
        mainButton.OnClickUIItem += mainButton_OnClickUIItem;

        // FindSocialWorker runs first so that _socialWorker is set before subscribing.
        _socialWorker.OnFriendsRequestFinished += _socialWorker_OnFriendsRequestFinished;

        closeButton.OnClickUIItem += closeButton_OnClickUIItem;
    }

    private void OnDisable()
    {
        mainCheckbox.OnToggle -= mainCheckbox_OnToggle;
        mainButton.OnClickUIItem -= mainButton_OnClickUIItem;

        _socialWorker.OnFriendsRequestFinished -= _socialWorker_OnFriendsRequestFinished;

        closeButton.OnClickUIItem -= closeButton_OnClickUIItem;
    }

    void _socialWorker_OnFriendsRequestFinished(bool requestSuccess, InviteData data)
    {
        // Compared by reference with the invite this window sent.
        if (_inviteData == data)
        {

            shareIndication.OnShareFinished(requestSuccess);
            // A failure only ends the share indication; neither branch closes the window.
            if (requestSuccess)
            {
                if (_reason == RequestWindowReason.Lives)
                {
                    ViralController.ReportLiveRequestSended(); // Because it mean main request (for lives)
                    UserDataHolder.RestoreLive();
                }
                else
                {
                    ViralController.ReportStepsRequestSended();

                }
            }
        }
    }

    void mainCheckbox_OnToggle(tk2dUIToggleButton obj)
    {
        // Sets every node to the checkbox state, overriding individual picks.
        foreach (var node in _nodes)
        {
            node.Selected = obj.IsOn;
        }
    }

    void mainButton_OnClickUIItem(tk2dUIItem obj)
    {
        var friendsForRequest = new List<string>();
        foreach (var node in _nodes)
        {
            if (node.Selected)
            {
                friendsForRequest.Add(node.CurrentProfile.Uid);
            }
        }

        // With nothing selected, the window closes with false and no request is sent.
        if (friendsForRequest.Count > 0)
        {
            Debug.Log("request, friends count: " + friendsForRequest.Count);
            shareIndication.StartShare();
            _inviteData = new InviteData(LangManager.GetText(LangElement.AppRequestText1), "https://apps.facebook.com/exampleapp/");
            _inviteData.UserIds = friendsForRequest.ToArray();
            _socialWorker.Request(_inviteData);
        }
        else
        {
            CloseWindow(false);
        }

    }

    /// <summary>
    /// Waits three seconds, then feeds the given result into the finish handler, the same path a
    /// worker event takes.
    /// </summary>
    IEnumerator EmulateRequest(InviteData data, bool result)
    {
        yield return new WaitForSeconds(3);
        _socialWorker_OnFriendsRequestFinished(result, data);
    }

    void closeButton_OnClickUIItem(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    /// <summary>
    /// Here the base close runs before the callback, the reverse of the rate window's order.
    /// </summary>
    void CloseWindow(bool result)
    {
        OnWindowClose();
        if (_callback != null)
        {
            _callback(result);
        }
    }

    // -- As event handler --
    public void OnShareEnds()
    {
        CloseWindow(true);
    }
}
