/*
 * Lists VK friends who can be invited, nine per page in a three-by-three grid, with a text filter
 * and left/right paging. Start takes the friend list from the social worker, shuffles the friends
 * not yet invited and moves the invited ones to the end. RefreshPage then rebuilds the visible
 * nodes from either the filtered list or the full one. Clicking a node's button sends a
 * single-user invite, records the id in a static list and logs analytics events. Closing reports
 * through the Init callback whether at least one invite was sent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class VkInviteWindow : BaseWindow
{
    /// <summary>
    /// Static, so ids invited in one window instance still sort last and stay marked in later
    /// instances.
    /// </summary>
    private static List<string> invitedIds = new List<string>();

    /// <summary>
    /// Time in seconds the search timer must reach before Update checks the input field. Text
    /// changes are therefore picked up at most once per this interval.
    /// </summary>
    public float SearchUpdateDelay = 0.5f;

    public tk2dUIItem CloseButton;
    public tk2dUIItem LeftButton;
    public tk2dUIItem RightButton;

    private SocialWorker _sWorker;

    public Transform parent;

    private List<SocialProfile> _invitableFriends;
    public GameObject InviteNodePrefab;

    private int _page = 0;
    /// <summary>
    /// Nine per page matches the three-column, three-row layout computed in GenerateNode.
    /// </summary>
    private int _perPage = 9;

    private bool _isFromViralQuest;
    private int _completedTasks;

    private List<VkInviteFriendNode> _nodes;

    public InputField InputField;

    private float _timer;

    private string _lastFindText;

    private System.Action<bool> _callback;

    private bool _invitedOnce;

    /// <summary>
    /// Filtered result. Paging and RefreshPage use it only while the input field holds text;
    /// otherwise they use the full shuffled list.
    /// </summary>
    private List<SocialProfile> _findedFriends;

    public void Init(System.Action<bool> callback)
    {
        _callback = callback;
    }
    
    /// <summary>
    /// With value set to true, every invite also sends the 10.5 event carrying completedTasks.
    /// </summary>
    public void SetIsFromViralQuest(bool value, int completedTasks)
    {
        _isFromViralQuest = value;
        _completedTasks = completedTasks;

        Debug.Log("Init viraL:" + _completedTasks);
    }

    private void SendShowData()
    {
        /* Категория: Screen view
            Событие: 8.1
            event_label = "add friend click"
            screen = "invite friends" */

        AnalyticsSender sender = AppController.GetAnalyticsSender();
        AnalyticsEvent evn = new AnalyticsEvent();
        evn.event_id = "8.1";
        evn.event_name = "invite";
        evn.event_category = "screen view";
        evn.event_label = "add friend click";
        evn.screen = "invite friends";

        sender.SendEvent(evn);
    }

    private void FindSocialWorker()
    {
        if (_sWorker == null)
            _sWorker = AppController.GetInstance().SocialWorker;
    }

    /// <summary>
    /// _sWorker is already set here, because OnEnable calls FindSocialWorker and runs before Start.
    /// </summary>
    private void Start()
    {
        _nodes = new List<VkInviteFriendNode>();
        _invitableFriends = _sWorker.GetInvitableFriends();

        var sortedList = new List<SocialProfile>();

        // Random insertion positions shuffle only the friends not yet invited. The second loop
        // appends the invited ones in their original order, so they end up on the last pages.
        foreach (var profile in _invitableFriends)
        {
            if (!invitedIds.Contains(profile.Uid))
            {
                // Random.Range with ints excludes the upper bound, so Count + 1 lets a profile also
                // go after every existing one.
                sortedList.Insert(Random.Range(0, sortedList.Count + 1), profile);
            }
        }

        foreach (var profile in _invitableFriends)
        {
            if (invitedIds.Contains(profile.Uid))
            {
                sortedList.Add(profile);
            }
        }

        _invitableFriends = sortedList;

        RefreshPage();
        SendShowData();
    }

    private void OnEnable()
    {
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        RightButton.OnClickUIItem += OnRightButtonPressed;
        LeftButton.OnClickUIItem += OnLeftButtonPressed;
        FindSocialWorker();
    }

    private void OnDisable()
    {
        FindSocialWorker();
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        RightButton.OnClickUIItem -= OnRightButtonPressed;
        LeftButton.OnClickUIItem -= OnLeftButtonPressed;

        foreach (var node in _nodes)
        {
            node.ActionButton.OnClickUIItem -= ActionButton_OnClickUIItem;
        }
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(_invitedOnce);
    }

    /// <summary>
    /// The last page index is (Count - 1) / 9 with integer division. For example, 20 friends give
    /// 19 / 9 = 2, so pages 0 to 2. Stepping past it restores _page and skips the rebuild. An empty
    /// list gives -1 / 9 = 0 in C#.
    /// </summary>
    private void OnRightButtonPressed(tk2dUIItem obj)
    {
        _page++;
        int max = (_invitableFriends.Count - 1) / _perPage;

        if (_findedFriends != null && InputField.text != string.Empty)
            max = (_findedFriends.Count - 1) / _perPage;

        if (_page > max)
        {
            _page = max;
            return;
        }

        RefreshPage();
    }

    /// <summary>
    /// Stops at page 0 without rebuilding the nodes.
    /// </summary>
    private void OnLeftButtonPressed(tk2dUIItem obj)
    {
        _page--;
        if (_page < 0)
        {
            _page = 0;
            return;
        }

        RefreshPage();
    }

    /// <summary>
    /// Every old node is unsubscribed and destroyed before the new page is built, so click handlers
    /// never pile up. The page covers indices from _page * 9 up to, but not including, nine further
    /// or the end of the list.
    /// </summary>
    private void RefreshPage()
    {
        foreach (VkInviteFriendNode node in _nodes)
        {
            node.ActionButton.OnClickUIItem -= ActionButton_OnClickUIItem;
            Destroy(node.gameObject);
        }
        _nodes.Clear();

        int startInd = _page * _perPage;
        int endInd = startInd + _perPage;

        if (_findedFriends != null && InputField.text != string.Empty)
        {
            if (endInd > _findedFriends.Count)
                endInd = _findedFriends.Count;

            for (int i = startInd; i < endInd; ++i)
            {
                // startInd - i is zero or negative. GenerateNode negates it back into the slot
                // number, 0 to 8, within the page.
                VkInviteFriendNode node = GenerateNode(_findedFriends[i], startInd - i);
                _nodes.Add(node);
                node.ActionButton.OnClickUIItem += ActionButton_OnClickUIItem;
            }
        }
        else
        {
            if (endInd > _invitableFriends.Count)
                endInd = _invitableFriends.Count;

            for (int i = startInd; i < endInd; ++i)
            {
                VkInviteFriendNode node = GenerateNode(_invitableFriends[i], startInd - i);
                _nodes.Add(node);
                node.ActionButton.OnClickUIItem += ActionButton_OnClickUIItem;
            }
        }

        RefreshButtons();
    }

    /// <summary>
    /// Nodes whose id was invited before are marked with the node's own SetActive(false), the same
    /// call a click makes.
    /// </summary>
    private void RefreshButtons()
    {
        foreach(VkInviteFriendNode node in _nodes)
        {
            if(invitedIds.Contains(node.GetId()))
            {
                node.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Example: on page 1, the friend at index 13 passes 9 - 13 = -4, which becomes slot 4. 4 % 3 =
    /// 1 gives x = 5, and 4 / 3 = 1 gives y = 100 - 150 = -50, the middle of the second row. Slots
    /// 0 to 2 sit at y = 100 with x = -240, 5 and 250.
    /// </summary>
    private VkInviteFriendNode GenerateNode(SocialProfile profile, int countOnPage)
    {
        GameObject nodeObject =  Instantiate(InviteNodePrefab);
        VkInviteFriendNode friendNode = nodeObject.GetComponent<VkInviteFriendNode>();
        friendNode.Load(profile);

        countOnPage *= -1;
        int x = (countOnPage % 3 == 0) ? -240 : ((countOnPage % 3 == 1) ? 5 : 250);
        int y = 100 - (countOnPage/3) * 150;

        friendNode.transform.localPosition = new Vector3(x, y);
        friendNode.transform.parent = parent;

        return friendNode;
    }

    /// <summary>
    /// The id is read from the node that parents the clicked item. Each click invites only that one
    /// friend and sets _invitedOnce, which CloseWindow hands to the callback.
    /// </summary>
    private void ActionButton_OnClickUIItem(tk2dUIItem obj)
    {
        obj.GetComponentInParent<VkInviteFriendNode>().SetActive(false);
        string id = obj.transform.parent.GetComponent<VkInviteFriendNode>().GetId();
        invitedIds.Add(id);
        _invitedOnce = true;

        InviteData data = new InviteData(LangManager.GetText(LangElement.invite_friends_message), "http://vk.com/appYOUR_VK_APP_ID");
        data.UserIds = new string[] { id };
        AppController.GetInstance().SocialWorker.Invite(data);

        SendInviteData();
        if (_isFromViralQuest)
        {
            SendInviteDataFromViralQuests();
        }
    }

    /// <summary>
    /// The viral id is read before it is incremented, so consecutive invite events carry increasing
    /// event_count values. The label depends on UserDataHolder.InviteWindowPopUp, which CloseWindow
    /// resets to false.
    /// </summary>
    private void SendInviteData()
    {
        /* событие 8.3
         event_name = "invite"
         event_category = "invitation"
        event_label = "add friend click"
        screen = "invite friends"
        value3 = 1*/

        AppController controller = AppController.GetInstance();
        AnalyticsEvent evn = new AnalyticsEvent();
        evn.event_name = "invite";
        evn.event_category = "invitation";
        evn.screen = "invite friends";
        if (UserDataHolder.InviteWindowPopUp)
        {
            evn.event_label = "popup screen";
        }
        else
        {
            evn.event_label = "add friend click";
        }
        evn.event_id = "8.3";
        evn.event_count = controller.AnalyticsSender.GetViralId();
        evn.value3 = 1;
        controller.AnalyticsSender.IncreaseViralId();

        controller.AnalyticsSender.SendEvent(evn);
    }

    /// <summary>
    /// Sent in addition to the 8.3 event and takes the next viral id, so one invite from a viral
    /// quest uses up two ids.
    /// </summary>
    private void SendInviteDataFromViralQuests()
    {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent evn = new AnalyticsEvent();
        evn.event_name = "app task";
        evn.event_category = "invitation";
        evn.screen = "app task";
        evn.event_id = "10.5";
        evn.event_count = controller.AnalyticsSender.GetViralId();
        evn.value3 = 1;
        evn.event_value = _completedTasks;
        evn.value5 = 3;
        controller.AnalyticsSender.IncreaseViralId();

        controller.AnalyticsSender.SendEvent(evn);
    }

    /// <summary>
    /// _timer starts at zero and is only ever reset to zero. Once it reaches SearchUpdateDelay,
    /// OnFindFriends runs every frame until the text differs from the last search, which restarts
    /// the timer.
    /// </summary>
    public void Update()
    {

        if (_timer >= 0)
        {
            _timer += Time.deltaTime;
            if (_timer >= SearchUpdateDelay)
                OnFindFriends(InputField.text);
        }
    }

    /// <summary>
    /// On the first check _lastFindText is null, so even an empty field triggers one search, which
    /// points _findedFriends at the full list. A new search returns to page 0, because the old page
    /// may not exist in a shorter result.
    /// </summary>
    protected void OnFindFriends(string text)
    {
        if (InputField.text != _lastFindText)
        {
            _timer = 0;
            _page = 0;
            _lastFindText = InputField.text;
            FindFriends(text);
        }
    }

    /// <summary>
    /// Matching is a case-insensitive substring test on Name and keeps the shuffled order. For
    /// example, "an" matches both "Anna" and "Ivan". An empty query assigns the full list itself
    /// rather than a copy.
    /// </summary>
    public void FindFriends(string find)
    {
        if (find.Length > 0)
        {
            _findedFriends = new List<SocialProfile>();
            find = find.ToLower();

            for (int i = 0; i < _invitableFriends.Count; i++)
            {
                if (_invitableFriends[i].Name.ToLower().IndexOf(find) >= 0)
                    _findedFriends.Add(_invitableFriends[i]);
            }
        }
        else
        {
            _findedFriends = _invitableFriends;
        }
        
        RefreshPage();
    }

    /// <summary>
    /// The callback runs before the window is closed and the popup flag is cleared.
    /// </summary>
    private void CloseWindow(bool result)
    {
        if (_callback != null)
            _callback(result);
        UserDataHolder.InviteWindowPopUp = false;
        OnWindowClose();
    }
}
