/*
 * Support window that shows the device identifier and app version and sends a prefilled support
 * email. Start fills both labels from localized format templates; the identifier comes from
 * IdBridge on Android and from SystemInfo.deviceUniqueIdentifier elsewhere. The send button
 * subscription is added and removed alongside the base window's own enable and disable.
 */
using UnityEngine;

public class TSWindowController : BaseInfoWindow {

    [SerializeField]
    private tk2dUIItem _sendMailButton;

    [SerializeField]
    private TextMeshController _messageID;
    [SerializeField]
    private TextMeshController _messageAppV;

    private void Start() {
        foreach (GameObject windowText in windowTexts) {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }

        string infoMessageID = string.Empty;
        string infoMessageAppV = string.Empty;

        // Only the identifier source differs between branches; the version always comes from
        // bundle_version.
        if (Application.platform == RuntimePlatform.Android) {
            string idMessage = LangManager.GetText(LangElement.TSIidentifier);
            // The localized template must contain a {0} placeholder for the identifier to appear.
            infoMessageID = string.Format(idMessage, AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID());
            string versionMessage = LangManager.GetText(LangElement.TSAppVersion);
            infoMessageAppV = string.Format(versionMessage, AppController.GetInstance().AnalyticsSender.bundle_version);
        }
        else {
            string idMessage = LangManager.GetText(LangElement.TSIidentifier);
            infoMessageID = string.Format(idMessage, SystemInfo.deviceUniqueIdentifier);
            string versionMessage = LangManager.GetText(LangElement.TSAppVersion);
            infoMessageAppV = string.Format(versionMessage, AppController.GetInstance().AnalyticsSender.bundle_version);
        }

        _messageID.Text = infoMessageID;
        _messageID.Commit();

        _messageAppV.Text = infoMessageAppV;
        _messageAppV.Commit();
    }

    protected override void OnEnable() {
        base.OnEnable();
        _sendMailButton.OnClickUIItem += OnSendButtonPressed;
    }

    protected override void OnDisable() {
        base.OnDisable();
        _sendMailButton.OnClickUIItem -= OnSendButtonPressed;
    }

    /// <summary>
    /// Logs the analytics click, then picks the recipient by platform. The editor uses the Android
    /// address, iOS uses its own, and any other platform only logs an error.
    /// </summary>
    private void OnSendButtonPressed(tk2dUIItem obj) {
        SendTechSupportEvent();
        string sendAddr = string.Empty;
        if (Application.platform == RuntimePlatform.Android || Application.isEditor) {
            sendAddr = "android.support@studio.example";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            sendAddr = "apple.support@studio.example";
        }
        if (!string.IsNullOrEmpty(sendAddr)) {
            string subject = "Funny Farm";
            string problemPrompt = LangManager.GetText(LangElement.TSDescribeProblem);
            // The localized prompt is joined into the format string, so any braces in that
            // translation would make string.Format throw. The id is the one the window shows.
            string body = string.Format("Id: {0}\nVersion: {1}\nDevice: {2}\n" + problemPrompt + ":\n", Application.platform == RuntimePlatform.Android ? AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID() : SystemInfo.deviceUniqueIdentifier, AppController.GetInstance().AnalyticsSender.bundle_version, SystemInfo.deviceModel);
            AppController.SendEmail(sendAddr, subject, body);
        }
        else {
            Debug.LogError("support email on exitst for this platform!");
        }
    }

    /// <summary>
    /// Same shape as the settings window's support event, with a click label and its own event id.
    /// </summary>
    private void SendTechSupportEvent()
    {
        AnalyticsSender sender = AppController.GetAnalyticsSender();
        AnalyticsEvent analytics = new AnalyticsEvent();
        analytics.event_name = "support";
        analytics.event_label = "send from settings";
        analytics.event_category = "click";
        analytics.screen = "support";
        analytics.event_id = "10.25";
        sender.SendEvent(analytics);
    }
}
