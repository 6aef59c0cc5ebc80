/*
 * Shows the offer to watch a video ad, configured for the reward type in
 * UserDataHolder.videoResult. OnEnable rearranges the prefab for the lives or moves reward, leaves
 * the coins layout as built, and then refreshes the fonts of all window texts. Pressing the ad
 * button either shows the ad or, with no network, opens an info window.
 */
using UnityEngine;

public class AdWindowController : BaseInfoWindow
{
    public tk2dUIItem AdButton;
    public TextMeshController messageText;
    public GameObject coinsText;
    public GameObject rewardImage;
    public GameObject threeMovesText;
    public TextMeshController headerText;

    protected override void OnEnable()
    {
        base.OnEnable();
        AdButton.OnClickUIItem += OnAdButtonPressed;
        // Coins needs no change because the prefab's default layout is the coins layout. The other
        // two cases switch the header, message, and reward visuals.
        switch (UserDataHolder.videoResult)
        {
            case AdRewardResults.Coins:

            break;

            case AdRewardResults.Lives:
            // The GUILocalizedText element is switched as well as the text, so the component's
            // element matches the header set below.
            headerText.gameObject.GetComponent<GUILocalizedText>().Element = LangElement.FreeAttemptsHeader;
            messageText.Text = LangManager.GetText(LangElement.AdWindowCommonMessage);
            messageText.Commit();
            coinsText.gameObject.SetActive(false);
            rewardImage.GetComponent<tk2dSprite>().SetSprite("sun");
            // The sprite is centred horizontally and its scale is reset to 1, while y and z keep
            // their prefab values.
            rewardImage.transform.localPosition = new Vector3(0f, rewardImage.transform.localPosition.y, rewardImage.transform.localPosition.z);
            rewardImage.GetComponent<tk2dSprite>().scale = new Vector3(1f, 1f, 1f);
            headerText.Text = LangManager.GetText(LangElement.FreeAttemptsHeader);
            headerText.Commit();
            break;

            case AdRewardResults.Moves:
            headerText.gameObject.GetComponent<GUILocalizedText>().Element = LangElement.FreeMovesHeader;
            messageText.Text = LangManager.GetText(LangElement.AdWindowCommonMessage);
            messageText.Commit();
            rewardImage.SetActive(false);
            coinsText.gameObject.SetActive(false);
            threeMovesText.SetActive(true);
            headerText.Text = LangManager.GetText(LangElement.FreeMovesHeader);
            headerText.Commit();
            break;
        }
        // Fonts are refreshed after the switch so that any text changed above is included.
        foreach (GameObject windowText in windowTexts)
        {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        AdButton.OnClickUIItem -= OnAdButtonPressed;
    }

    private void OnAdButtonPressed(tk2dUIItem obj)
    {
        // The window closes before the ad is shown. Without connectivity it stays open, and the
        // info window opens on top of it.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            OnWindowClose();
            AdHelper.ShowAd();
        }
        else
        {
            InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
    }
}
