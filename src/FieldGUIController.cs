/*
 * Sets up the in-level interface and routes its exit input. Start hands the window anchor position
 * to the shared windows controller, shows the readable level number, tells the task panel whether
 * offer actions are enabled, caches the windows helper and switches the font of each listed text
 * object. The exit button and the Escape key both lead to TryExit, which asks the helper for the
 * exit-level window.
 */
using UnityEngine;

public class FieldGUIController : MonoBehaviour {
    public TextMesh LevelNumber;
    public tk2dUIItem ExitButton;
    public Transform WindowPoint;
    [SerializeField]
    private TaskPanelController taskPanelController;
    private FieldWindowsHelper _windowsHelper;

    public GameObject[] windowTexts;

    // Use this for initialization
    void Start () {
        AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.position);
        LevelNumber.text = AppController.GetInstance().GetCurrentReadableLevelNumber().ToString();
        taskPanelController.ReportActionEnabled(UserDataHolder.IsAnyOfferAvaliable());
        _windowsHelper = GetComponent<FieldWindowsHelper>();
        foreach (var windowText in windowTexts)
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
    }
	
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps exactly one handler attached across
    /// disable and re-enable cycles.
    /// </summary>
    private void OnEnable() {
        ExitButton.OnClickUIItem += ExitButton_OnClickUIItem;
    }

    private void OnDisable() {
        ExitButton.OnClickUIItem -= ExitButton_OnClickUIItem;
    }

    private void SettingsButton_OnClickUIItem(tk2dUIItem obj) {
        AppController.GetInstance().LoadSceneAsync("map");
    }

    private void ExitButton_OnClickUIItem(tk2dUIItem obj) {
        TryExit();
    }

    private void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            TryExit();
        }
    }

    /// <summary>
    /// Relies on _windowsHelper cached in Start, so a FieldWindowsHelper component must sit on the
    /// same GameObject.
    /// </summary>
    private void TryExit() {
        _windowsHelper.ShowExitLevelWindow();
    }

    private bool ShowActionsWindows() {
        WindowsController wc = AppController.GetInstance().WindowsController;

        ActionWindow window;
        bool isShown = false;
        // The flags are checked in a fixed priority, first action, then second, then VIP, so at
        // most one action window opens per call.
        if (UserDataHolder.IsAnyOfferAvaliable()) {


            if (UserDataHolder.GetFirstAction()) {
                window = wc.ShowWindow(WindowType.Action) as ActionWindow;
                window.Init(PurchaseType.Action3, null);
            } else if (UserDataHolder.GetSecondAction()) {
                window = wc.ShowWindow(WindowType.Action) as ActionWindow;
                window.Init(PurchaseType.Action4, null);

            } else if (UserDataHolder.GetVipAction()) {

                window = wc.ShowWindow(WindowType.Action) as ActionWindow;
                window.Init(PurchaseType.ActionVip2, null);
            }


        }
        return isShown;
    }

    private void OfferButton_OnButtonPressed() {
        ShowActionsWindows();
    }
}
