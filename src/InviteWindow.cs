/*
 * Drives a paged friend picker for sending game invitations or app requests, depending on the mode
 * passed to Init. Init either builds one node per friend profile or shows a login panel; a
 * successful login started here builds the nodes later. Nodes are placed in columns of
 * _maxItemInLine, and the left and right buttons slide ContentParent one page at a time from
 * Update. _selectedIds starts with every friend and follows the node toggles. On Facebook the send
 * result comes back through the social worker events and the share indication before the window
 * closes; on VK a request window's callback closes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class InviteWindow : BaseWindow
{
    /// <summary>
    /// Its text is copied into ResultTextMesh on every change by OnTextChanged.
    /// </summary>
    public tk2dUITextInput TextInput;
    public TextMeshController ResultTextMesh;
    public tk2dUIItem CloseButton;


    /// <summary>
    /// Cached by FindSocialWorker on first need and kept for the window's life.
    /// </summary>
    private SocialWorker _socialWorker;
    /// <summary>
    /// Stays null until SelectProfiles runs, which Init does only when the social worker reports an
    /// earlier login; null is what makes Init show the login panel.
    /// </summary>
    private List<SocialProfile> _profiles;

    public GameObject InviteNodePrefab;
    public Transform ContentParent;

    /// <summary>
    /// Rows per column: GenerateNode takes index % this as the row and index / this as the column,
    /// so 3 gives nodes 0 to 2 in column 0 and 3 to 5 in column 1.
    /// </summary>
    [SerializeField]
    private int _maxItemInLine = 3;
    /// <summary>
    /// Columns per page: it scales _pageLength and divides the column index into _maxPageNumber.
    /// </summary>
    [SerializeField]
    private int _maxItemsPerScreen = 2;
    private List<FriendInviteNode> _nodes;


    /// <summary>
    /// x is the spacing between columns and y the spacing between rows of nodes.
    /// </summary>
    [SerializeField]
    private Vector3 _nodesOffset;
    [SerializeField]
    private float _slideSpeed = 330;
    /// <summary>
    /// Kept between 0 and _maxPageNumber by the arrow handlers.
    /// </summary>
    private int _pageNumber = 0;
    private int _maxPageNumber = 0;

    /// <summary>
    /// Set by Init to _nodesOffset.x times _maxItemsPerScreen; with an x offset of 100 and 2
    /// columns per page one page is 200 units.
    /// </summary>
    private Vector3 _pageLength;
    /// <summary>
    /// Taken in Init before any slide, so page targets are measured from where ContentParent
    /// started.
    /// </summary>
    private Vector3 _contentDefaultPosition;

    [SerializeField]
    private tk2dUIItem _leftButton;
    [SerializeField]
    private tk2dUIItem _rightButton;

    private bool _isAnimationEnabled;
    private Vector3 _contentTargetPosition;

    private System.Action<bool> _callback;

    [SerializeField]
    private tk2dUIToggleControl _selectAllToggle;

    /// <summary>
    /// Uids of the friends the send will go to; changed only by GenerateNodes and
    /// OnNodeToggleChanged.
    /// </summary>
    private List<string> _selectedIds;

    [SerializeField]
    private tk2dUIItem _inviteButton;
    private InviteWindowMode _mode;

    /// <summary>
    /// The last Facebook payload sent; the finished handlers act only on a result carrying this
    /// same object.
    /// </summary>
    private InviteData _inviteData;
    [SerializeField]
    private BaseShareIndication _indication;

    [SerializeField]
    private GameObject _inviteGroup;
    [SerializeField]
    private GameObject _loginGroup;

    /// <summary>
    /// Set when this window starts a login, so login results begun elsewhere are ignored.
    /// </summary>
    private bool _startLogin;

    [SerializeField]
    private GUILocalizedText _header;

    [SerializeField]
    private tk2dUIItem _loginButton;

    [SerializeField]
    private GUILocalizedText _loginMessage;
    [SerializeField]
    private GUILocalizedText _loginButtonText;

    [SerializeField]
    private GameObject _loadingIndicator;

    public GameObject[] windowTexts;

    private bool InviteWindowOpenedPlayer = false;
    
    public void Init(System.Action<bool> callback, InviteWindowMode mode)
    {
        FindSocialWorker();
        this._callback = callback;
        _profiles = null;
        _mode = mode;
        _nodes = new List<FriendInviteNode>();

        // GenerateNode divides by this value, so zero is raised to one before any node is placed.
        if (_maxItemInLine == 0)
        {
            _maxItemInLine = 1;
        }
        _pageLength = new Vector3(_nodesOffset.x * _maxItemsPerScreen, 0, 0);
        _contentDefaultPosition = ContentParent.localPosition;
        _selectedIds = new List<string>();
        // Only a user who logged in before gets a friend list now; otherwise _profiles stays null
        // and the login panel is shown.
        if (_socialWorker.WasLoginedBefore())
        {
            SelectProfiles();
        }

        if (_profiles != null)
        {
            ShowLoginGroup(false);
            GenerateNodes();
        }
        else
        {
            ShowLoginGroup(true);
        }

        foreach (GameObject go in windowTexts)
        {
            go.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }

    public void SetInviteWindowAppearance(bool freeWill)
    { 
        InviteWindowOpenedPlayer = freeWill;
    }

    /// <summary>
    /// The invite and login groups are always shown one at a time, and the header text follows
    /// whichever is visible.
    /// </summary>
    private void ShowLoginGroup(bool visible)
    {
        _inviteGroup.SetActive(!visible);
        _loginGroup.SetActive(visible);
        if (visible)
        {
            _loginButtonText.UpdateText();
            _loginMessage.UpdateText();
            _header.Element = LangElement.auth_dialog_title;
        }
        else
        {
            _header.Element = LangElement.InviteWindowHeader;
        }
        _header.UpdateText();
    }

    private void SelectProfiles()
    {
        if (_mode == InviteWindowMode.Invitation)
        {
            _profiles = _socialWorker.Get50InvitableFriends();
        }
        else
        {
            _profiles = _socialWorker.Get50AppFriends();
        }
    }

    /// <summary>
    /// Every profile's Uid goes into _selectedIds as its node is made, so all friends start
    /// selected before the toggles are set to match.
    /// </summary>
    private void GenerateNodes()
    {
        for (int i = 0; i < _profiles.Count; i++)
        {
            FriendInviteNode node = GenerateNode(i, _profiles[i]);
            _nodes.Add(node);

            _selectedIds.Add(_profiles[i].Uid);
        }

        Subscribe();
        // If SetToggleState raises OnFriendSelected, the Contains check in OnNodeToggleChanged
        // keeps the ids already added from being doubled.
        SelectAllAtStart();
    }

    /// <summary>
    /// OnEnable also subscribes the social worker events, and Init may change the mode after it, so
    /// the handlers of both modes are taken off before the current mode's is added.
    /// </summary>
    private void Subscribe()
    {
        // Node handlers are added without removal here; OnDisable takes them off again, so an
        // enable, disable and enable cycle leaves one handler per node.
        for (int i = 0; i < _nodes.Count; i++)
        {
            _nodes[i].OnFriendSelected += OnNodeToggleChanged;
        }

        _socialWorker.OnFriendsInviteFinished -= _socialWorker_OnFriendsInviteFinished;
        _socialWorker.OnFriendsRequestFinished -= _socialWorker_OnFriendsRequestFinished;
        if (_mode == InviteWindowMode.Invitation)
        {
            _socialWorker.OnFriendsInviteFinished += _socialWorker_OnFriendsInviteFinished;
        }
        else
        {
            _socialWorker.OnFriendsRequestFinished += _socialWorker_OnFriendsRequestFinished;
        }
    }

    private void Update()
    {
        if (_isAnimationEnabled)
        {

            // Slides snap to the target once within one unit.
            float distance = (ContentParent.localPosition - _contentTargetPosition).magnitude;
            // MoveTowards moves at most _slideSpeed units per second; at 330 a 200-unit page takes
            // about 0.6 s.
            if (distance > 1)
            {
                ContentParent.localPosition = Vector3.MoveTowards(ContentParent.localPosition, _contentTargetPosition, Time.deltaTime * _slideSpeed);
            }
            else
            {
                _isAnimationEnabled = false;
                ContentParent.localPosition = _contentTargetPosition;
            }
        }
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    void Start()
    {
        
    }

    void OnEnable()
    {
        // _nodes is null until Init runs, and Subscribe needs both the node list and the social
        // worker that Init has already found.
        if (_nodes != null)
        {
            Subscribe();
        }

        FindSocialWorker();
        TextInput.OnTextChange += OnTextChanged;
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        _leftButton.OnClickUIItem += _leftButton_OnClickUIItem;
        _rightButton.OnClickUIItem += _rightButton_OnClickUIItem;
        _selectAllToggle.OnToggle += _selectAllToggle_OnToggle;
        _inviteButton.OnClickUIItem += OnInviteButtonPressed;
        // Subscribe above may have added this handler already.
        if (_mode == InviteWindowMode.Invitation)
        {
            _socialWorker.OnFriendsInviteFinished -= _socialWorker_OnFriendsInviteFinished;
            _socialWorker.OnFriendsInviteFinished += _socialWorker_OnFriendsInviteFinished;
        }
        else
        {
            _socialWorker.OnFriendsRequestFinished -= _socialWorker_OnFriendsRequestFinished;
            _socialWorker.OnFriendsRequestFinished += _socialWorker_OnFriendsRequestFinished;
        }
        _indication.OnShareAnimationFinished += _indication_OnShareAnimationFinished;

        _socialWorker.OnLoginFinished += _socialWorker_OnLoginFinished;
        _loginButton.OnClickUIItem += OnLoginButtonPressed;
    }

    void OnDisable()
    {
        if (_nodes != null)
        {
            for (int i = 0; i < _nodes.Count; i++)
            {
                _nodes[i].OnFriendSelected -= OnNodeToggleChanged;
            }
        }

        TextInput.OnTextChange -= OnTextChanged;
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        _leftButton.OnClickUIItem -= _leftButton_OnClickUIItem;
        _rightButton.OnClickUIItem -= _rightButton_OnClickUIItem;
        _selectAllToggle.OnToggle -= _selectAllToggle_OnToggle;
        _inviteButton.OnClickUIItem -= OnInviteButtonPressed;
        if (_mode == InviteWindowMode.Invitation)
        {
            _socialWorker.OnFriendsInviteFinished -= _socialWorker_OnFriendsInviteFinished;
        }
        else
        {
            _socialWorker.OnFriendsRequestFinished -= _socialWorker_OnFriendsRequestFinished;
        }
        _indication.OnShareAnimationFinished -= _indication_OnShareAnimationFinished;

        _socialWorker.OnLoginFinished -= _socialWorker_OnLoginFinished;
        _loginButton.OnClickUIItem -= OnLoginButtonPressed;
    }

    private void OnLoginButtonPressed(tk2dUIItem obj)
    {
        _socialWorker.LoginAnyPlace();
        // The flag is set after the login call, and it is what lets _socialWorker_OnLoginFinished
        // tell this window's login apart from others.
        _startLogin = true;

        // The message and button are hidden while the indicator shows, so a second login cannot be
        // started from this panel.
        _loadingIndicator.SetActive(true);
        _loginMessage.gameObject.SetActive(false);
        _loginButton.gameObject.SetActive(false);
    }

    private void _socialWorker_OnLoginFinished(bool success)
    {
        // The flag is cleared first, so one login result is handled at most once.
        if (_startLogin)
        {
            _startLogin = false;
            if (success)
            {
                // Profiles are fetched and nodes built before the invite group is shown, so the
                // list is filled when it appears; on failure the indicator stays on but the window
                // closes with false.
                SelectProfiles();
                GenerateNodes();
                ShowLoginGroup(false);
                _loadingIndicator.SetActive(false);
            }
            else
            {
                CloseWindow(false);
            }
        }
    }

    private void _indication_OnShareAnimationFinished(bool success)
    {
        // A failed share leaves the window open so the player can try again.
        if (success)
        {
            CloseWindow(true);
        }

    }

    private void _socialWorker_OnFriendsRequestFinished(bool success, InviteData data)
    {
        // Results for any other InviteData, or before this window has sent one, are passed over.
        if (_inviteData != null && _inviteData == data)
        {
            _indication.OnShareFinished(success);
        }
    }

    private void _socialWorker_OnFriendsInviteFinished(bool success, InviteData data)
    {
        if (_inviteData != null && _inviteData == data)
        {
            _indication.OnShareFinished(success);
        }
    }


    private void _selectAllToggle_OnToggle(tk2dUIToggleButton obj)
    {
        // Only the node toggles are set here; _selectedIds changes through OnNodeToggleChanged, so
        // it follows this only when SetToggleState raises OnFriendSelected.
        foreach (FriendInviteNode node in _nodes)
        {
            node.SetToggleState(obj.IsOn);
        }
    }

    private void SelectAllAtStart()
    {
        foreach (FriendInviteNode node in _nodes)
        {
            node.SetToggleState(true);
        }
    }

    private void OnTextChanged(tk2dUITextInput obj)
    {
        // Commit applies the new text to the mesh; setting Text alone does not show it.
        ResultTextMesh.Text = obj.Text;
        ResultTextMesh.Commit();
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

	private void _leftButton_OnClickUIItem(tk2dUIItem obj)
	{
        // Clicks during a slide are dropped, so the page number never runs ahead of the content
        // position.
        if (!_isAnimationEnabled)
        {
            if (_pageNumber > 0)
            {
                _pageNumber--;
                EnableAnimation();
            }
        }
			
	}

	private void _rightButton_OnClickUIItem(tk2dUIItem obj)
	{
        if (!_isAnimationEnabled)
        {
            if (_pageNumber < _maxPageNumber)
            {
                _pageNumber++;
                EnableAnimation();
            }
        }
        
	}

    private void OnInviteButtonPressed(tk2dUIItem obj)
    {
        // With nothing selected the window closes reporting false instead of sending.
        if (_selectedIds.Count > 0)
        {

            // The analytics event is sent before the network is checked, so it goes out for every
            // network type, even when neither branch below runs.
            SendInviteData();
            if (_socialWorker.GetCurrentType() == SocialNetworkType.Facebook)
            {
                // The indication starts before the send, so a result arriving at once still finds
                // it running; the result path is the finished handler, then OnShareFinished, then
                // _indication_OnShareAnimationFinished, which closes with true.
                _indication.StartShare();
                if (_mode == InviteWindowMode.Invitation)
                {
                    _inviteData = new InviteData(LangManager.GetText(LangElement.invite_friends_message), "https://apps.facebook.com/exampleapp/");
                }
                else
                {
                    _inviteData = new InviteData(LangManager.GetText(LangElement.AppRequestText1), "https://apps.facebook.com/exampleapp/");
                }
                // ToArray copies the ids, so later toggle changes don't alter the request already
                // sent.
                _inviteData.UserIds = _selectedIds.ToArray();
                if (_mode == InviteWindowMode.Invitation)
                {
                    _socialWorker.Invite(_inviteData);
                }
                else
                {
                    _socialWorker.Request(_inviteData);
                }
            }
            else if (_socialWorker.GetCurrentType() == SocialNetworkType.VK)
            {
                VKMobileAdapter adapter = Integration.GetVkModileAdapter();
                // The VK path skips the share indication; the adapter's callback closes the window
                // with its own result.
                adapter.StartRequestHelpQuery(OnRequestWindowClosed, _selectedIds);
            }
        }
        else
        {
            CloseWindow(false);
        }



    }

    private void OnRequestWindowClosed(bool result)
    {
        CloseWindow(result);
    }

    private void EnableAnimation()
    {
        // Pages move content left by whole page lengths; with a 200-unit page, page 2 puts
        // ContentParent at its default x minus 400.
        _contentTargetPosition = _contentDefaultPosition - _pageLength * _pageNumber;
        _isAnimationEnabled = true;
    }

    private FriendInviteNode GenerateNode(int index, SocialProfile profile)
    {
        GameObject nodeObject = GameObject.Instantiate(InviteNodePrefab);
        FriendInviteNode node = nodeObject.GetComponent<FriendInviteNode>();

        node.Load(profile);

        int yIndex = index % _maxItemInLine;
        int xIndex = index / _maxItemInLine;

        Transform nodeTransform = node.GetComponent<Transform>();
        // The parent is set before localPosition so the position is taken relative to
        // ContentParent.
        node.transform.parent = ContentParent;
        nodeTransform.localPosition = new Vector3(_nodesOffset.x * xIndex, _nodesOffset.y * yIndex, 0);
        // Overwritten for each node; columns never decrease as index grows, so the last node sets
        // it. Seven nodes with 3 rows and 2 columns per page end at column 2, giving a last page
        // of 1.
        _maxPageNumber = xIndex / _maxItemsPerScreen;
        return node;
    }

    private void SendInviteData()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analEvent = new AnalyticsEvent();
        analEvent.event_name = "invite";
        analEvent.event_category = "invitation";
        analEvent.screen = "invite friends";
        // CloseWindow resets this flag, so the label only reflects how the current opening of the
        // window came about.
        if (UserDataHolder.InviteWindowPopUp)
        {
            analEvent.event_label = "popup screen";
        }
        else
        {
            analEvent.event_label = "add friend click";
        }

        analEvent.event_id = "8.3";
        // The viral id is read before it is increased, so each sent invite reports a different id.
        analEvent.event_count = appController.AnalyticsSender.GetViralId();             	//уникальный идентификатор успешной виральной активности
        analEvent.value3 = 1;                                                           	// 1 – отправить инвайт, 0 – принять инвайт
        appController.AnalyticsSender.IncreaseViralId();
        appController.AnalyticsSender.SendEvent(analEvent);
    }

    private void CloseWindow(bool result)
    {
        // The callback runs before the flag is cleared and the window closes, so it still sees the
        // InviteWindowPopUp value of this opening.
        if (this._callback != null)
        {
            _callback(result);
        }
        UserDataHolder.InviteWindowPopUp = false;
        OnWindowClose();
    }

    private void OnNodeToggleChanged(string id, bool state)
    {
        if (state)
        {
            if (!_selectedIds.Contains(id))
            {
                _selectedIds.Add(id);
            }
        }
        else
        {
            if (_selectedIds.Contains(id))
            {
                _selectedIds.Remove(id);
            }
        }

        // The invite button is visible only while at least one friend is selected.
        if (_selectedIds.Count > 0)
        {
            _inviteButton.gameObject.SetActive(true);
        }
        else
        {
            _inviteButton.gameObject.SetActive(false);
        }
    }

    IEnumerator TestIndication()
    {
        yield return new WaitForSeconds(1);
        _indication.OnShareFinished(true);
    }
}
