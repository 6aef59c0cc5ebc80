/*
 * Shows two VK community buttons that either join a group or open its page, depending on
 * membership. Enabling the window subscribes the three buttons and asks the VK adapter whether the
 * user belongs to each group. The two answers arrive in separate callbacks, which set static flags
 * and relabel the buttons. Pressing a group button first makes sure the user is logged in through
 * VK, and then calls JoinToVkGroup. When another network is active, it switches networks through a
 * confirm window and a logout. The buttons stay disabled while a login is in progress.
 */
using UnityEngine;
using IntegrationData;
using JsonObject;

public class VkGroupsWindow : BaseWindow
{
    #region Const

    /// <summary>
    /// Page opened by JoinToVkGroup when the user already belongs to the group with VK_GAMES_ID.
    /// </summary>
    private const string VK_GAMES = "http://vk.com/vkgames";
    private const string VK_GAMES_ID = "78616012";

    /// <summary>
    /// Page opened for members of the group with VK_FUNNYFARM_ID. The ids also serve as case labels
    /// in JoinToVkGroup, so they must stay compile-time constants.
    /// </summary>
    private const string VK_GAME_LINK = "http://vk.com/ogorodgame";
    private const string VK_FUNNYFARM_ID = "67925140";

    #endregion

    #region Buttons
    public tk2dUIItem CloseButton;
    public tk2dUIItem FunnyFarmButton;
    public tk2dUIItem VKButton;
    #endregion

    #region ButtonText
    public TextMeshController VkGamesText;
    public TextMeshController VkFunnyFarmText;
    #endregion

    #region Params

    /// <summary>
    /// Static, so membership learned by one instance survives closing and reopening the window.
    /// CheckIsMember resets both to false whenever VK is not the current network or no adapter
    /// exists.
    /// </summary>
    private static bool isVkGamesMember;
    private static bool isVkFarmMember;

    /// <summary>
    /// Turned on while a logout or login is running and turned off again in OnLoginFinished.
    /// </summary>
    public GameObject _logoutIndication;

    private MenuGUIController _menuGuiController;

    #endregion

    #region Unity

    /// <summary>
    /// Every handler added here is removed in OnDisable, so repeated enabling never stacks
    /// subscriptions. The membership query answers later, so until then the labels reflect whatever
    /// the static flags already hold.
    /// </summary>
    private void OnEnable()
    {
        _menuGuiController = FindObjectOfType<MenuGUIController>();
        CloseButton.OnClickUIItem += OnCloseButtonClick;
        VKButton.OnClickUIItem += OnVKButtonPressed;
        FunnyFarmButton.OnClickUIItem += OnFunnyFarmButtonPressed;
        CheckIsMember();
    }

    /// <summary>
    /// Relabels the buttons from the current static flags. UpdateButtonText changes nothing unless
    /// _isActive is set.
    /// </summary>
    public void Init()
    {
        UpdateButtonText();
    }

    private void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonClick;
        VKButton.OnClickUIItem -= OnVKButtonPressed;
        FunnyFarmButton.OnClickUIItem -= OnFunnyFarmButtonPressed;
    }

    #endregion

    #region Actions

    private void OnCloseButtonClick(tk2dUIItem obj)
    {
        OnWindowClose();
    }

    /// <summary>
    /// Three cases decide how the join is reached. A user logged in through VK joins at once. A
    /// user logged in through another network sees a confirm window, whose accept action logs out,
    /// logs in through VK and then joins. A user not logged in at all logs in through VK and then
    /// joins.
    /// </summary>
    private void OnFunnyFarmButtonPressed(tk2dUIItem obj)
    {
        SocialNetworkType curType = AppController.GetInstance().SocialWorker.GetCurrentType();

        if (Integration.IsLogined() && curType == SocialNetworkType.VK)
        {
            JoinToVkGroup(VK_FUNNYFARM_ID);
        }
        else if (Integration.IsLogined() && curType != SocialNetworkType.VK)
        {
            ConfirmWindow window = _windowsController.ShowWindow(WindowType.Confirm) as ConfirmWindow;
            window.Init(SocialNetworkType.VK,
                delegate
                {
                    // The indicator stays visible across the logout and the login that follows it.
                    // The login response hides it.
                    _logoutIndication.SetActive(true);

                    AppController.GetInstance().SocialWorker.Logout(() =>
                        AuthBy(SocialNetworkType.VK, () => JoinToVkGroup(VK_FUNNYFARM_ID)));
                });
        }
        else
        {
            AuthBy(SocialNetworkType.VK, () => JoinToVkGroup(VK_FUNNYFARM_ID));
        }
    }

    /// <summary>
    /// Same three-way flow as OnFunnyFarmButtonPressed, aimed at the group with VK_GAMES_ID.
    /// </summary>
    private void OnVKButtonPressed(tk2dUIItem obj)
    {
        SocialNetworkType curType = AppController.GetInstance().SocialWorker.GetCurrentType();

        if (Integration.IsLogined() && curType == SocialNetworkType.VK)
        {
            JoinToVkGroup(VK_GAMES_ID);
        }
        else if (Integration.IsLogined() && curType != SocialNetworkType.VK)
        {
            ConfirmWindow window = _windowsController.ShowWindow(WindowType.Confirm) as ConfirmWindow;
            window.Init(SocialNetworkType.VK,
                 delegate
                 {
                     _logoutIndication.SetActive(true);
                     AppController.GetInstance().SocialWorker.Logout(() =>
                         AuthBy(SocialNetworkType.VK, () => JoinToVkGroup(VK_GAMES_ID)));
                 });
        }
        else
        {
            AuthBy(SocialNetworkType.VK, () => JoinToVkGroup(VK_GAMES_ID));
        }
    }

    #endregion

    #region Authorization

    /// <summary>
    /// The buttons stay disabled until the login response arrives, so a second press cannot start
    /// another login meanwhile. The follow-up callback runs only when response.Code is positive.
    /// For a zero or negative code, the window just re-enables its buttons and hides the indicator.
    /// </summary>
    private void AuthBy(SocialNetworkType type, System.Action callback)
    {
        DisableAllButtons();

        AppController.GetInstance().SocialWorker.Login(type, (response) =>
        {
            OnLoginFinished(response);
            if (callback != null && response.Code > 0)
                callback();
        });

        _logoutIndication.SetActive(true);
    }

    private void OnLoginFinished(LoginResponse response)
    {
        Debug.Log("ON Login Finished");
        _logoutIndication.SetActive(false);
        EnableAllButtons();
    }

    private void DisableAllButtons()
    {
        VKButton.GetComponent<BoxCollider>().enabled = false;
        CloseButton.GetComponent<BoxCollider>().enabled = false;
        FunnyFarmButton.GetComponent<BoxCollider>().enabled = false;
    }

    private void EnableAllButtons()
    {
        VKButton.GetComponent<BoxCollider>().enabled = true;
        CloseButton.GetComponent<BoxCollider>().enabled = true;
        FunnyFarmButton.GetComponent<BoxCollider>().enabled = true;
    }

    #endregion

    #region VK joining

    /// <summary>
    /// Each PerformIsMember call answers in its own callback, so the two flags can update in either
    /// order. Each answer triggers its own relabel.
    /// </summary>
    private void CheckIsMember()
    {
        if (AppController.GetInstance().SocialWorker.GetCurrentType() == SocialNetworkType.VK)
        {
            VKMobileAdapter adapter = Integration.GetVkModileAdapter();
            if (adapter != null)
            {
                adapter.PerformIsMember(VK_GAMES_ID, OnVkGamesMemberFinished);
                adapter.PerformIsMember(VK_FUNNYFARM_ID, OnVkFunnyFarmMemberFinished);
            }
            else
            {
                isVkGamesMember = false;
                isVkFarmMember = false;
            }
        }
        else
        {
            isVkGamesMember = false;
            isVkFarmMember = false;
        }
    }

    /// <summary>
    /// Only a Success response changes the flag: a "response" integer of 1 marks membership and any
    /// other value clears it. Other response types keep the previous flag but still relabel the
    /// buttons.
    /// </summary>
    private void OnVkGamesMemberFinished(HttpUtils.HttpResponse res)
    {
        switch (res.Type)
        {
            case HttpUtils.HttpResponseType.Success:
                {
                    JSON json = new JSON(res.www.text);
                    if (json.ToInt("response") == 1)
                    {
                        isVkGamesMember = true;
                    }
                    else
                    {
                        isVkGamesMember = false;
                    }
                    break;
                }
        }

        UpdateButtonText();
    }

    /// <summary>
    /// Same handling as OnVkGamesMemberFinished, applied to isVkFarmMember.
    /// </summary>
    private void OnVkFunnyFarmMemberFinished(HttpUtils.HttpResponse res)
    {
        switch (res.Type)
        {
            case HttpUtils.HttpResponseType.Success:
                {
                    JSON json = new JSON(res.www.text);
                    if (json.ToInt("response") == 1)
                    {
                        isVkFarmMember = true;
                    }
                    else
                    {
                        isVkFarmMember = false;
                    }
                    break;
                }
        }

        UpdateButtonText();
    }

    /// <summary>
    /// Members are sent to the group page and nothing else happens. Non-members get a join request
    /// only when VK is the current network and an adapter exists; otherwise the call ends without
    /// effect. Example: VK_GAMES_ID with isVkGamesMember false breaks out of the switch and reaches
    /// PerformJoinGroup.
    /// </summary>
    private void JoinToVkGroup(string groupId)
    {
        Debug.Log("joined");

        switch (groupId)
        {
            case VK_GAMES_ID:
                if (isVkGamesMember)
                {
                    Application.OpenURL(VK_GAMES);
                    return;
                }
                break;
            case VK_FUNNYFARM_ID:
                if (isVkFarmMember)
                {
                    Application.OpenURL(VK_GAME_LINK);
                    return;
                }
                break;
        }

        if (AppController.GetInstance().SocialWorker.GetCurrentType() == SocialNetworkType.VK)
        {
            VKMobileAdapter adapter = Integration.GetVkModileAdapter();
            if (adapter != null)
            {
                adapter.PerformJoinGroup(groupId, OnGroupEntered);
            }
        }
    }

    /// <summary>
    /// Each label shows the open-page text for a member and the join text for a non-member. Both
    /// labels are committed together after the choice.
    /// </summary>
    private void UpdateButtonText()
    {
        if (_isActive)
        {
            if (isVkGamesMember)
            {
                VkGamesText.Text = "Перейти";
            }
            else
            {
                VkGamesText.Text = "Вступить";
            }

            if (isVkFarmMember)
            {
                VkFunnyFarmText.Text = "Перейти";
            }
            else
            {
                VkFunnyFarmText.Text = "Вступить";
            }

            VkGamesText.Commit();
            VkFunnyFarmText.Commit();
        }
    }

    private void OnGroupEntered(HttpUtils.HttpResponse res)
    {
        // Re-queries membership so the flags and labels switch to the open-page state after
        // joining; the success message shows only for a successful response.
        CheckIsMember();
        if (res.Type != HttpUtils.HttpResponseType.Success)
        {
            return;
        }

        InfoWindow window = _windowsController.ShowWindow(WindowType.Info) as InfoWindow;
        window.Init("Информация", "Вы успешно вступили в группу");
    }

    #endregion
}
