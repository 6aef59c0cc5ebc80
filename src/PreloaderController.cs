/*
 * Sets up the loading screen. On start it localizes the loading label and picks the logo sprite,
 * with Russian getting logoRu and every other language logoEn. Enabling the object refreshes the
 * logo again, along with the test-server label.
 */
using UnityEngine;

public class PreloaderController : MonoBehaviour
{
  public tk2dSprite Background;
  
  public tk2dSprite LogoSprite;
  
  public TextMeshController LoadingLabel;
  
  public TextMeshController TestLabel;

  protected virtual void Start()
  {
    RescaleBackground();
    ChangeLogoSprite();
    TranslateLoadingLabel();
  }
  
  private void RefreshTestServerLabel() {
    if (SocketConnector.CurrentIp == "203.0.113.10") {
      TestLabel.gameObject.SetActive(false);
    }
    else {
      TestLabel.gameObject.SetActive(false);
    }
  }
  
  protected void ChangeLogoSprite() {
    switch (LangManager.CurrentLanguage) {
      case LangType.RU:
          LogoSprite.SetSprite("logoRu");
        break;
      default:
        LogoSprite.SetSprite("logoEn");
        break;
    }
  }
  
  /// <summary>
  /// Unity calls OnEnable before Start on first activation, so the logo is set twice then; later
  /// re-enables run only this.
  /// </summary>
  void OnEnable() {
    ChangeLogoSprite();
    RefreshTestServerLabel();
  }
  
  protected void TranslateLoadingLabel()
  {
    LoadingLabel.Text = LangManager.GetText(LangElement.LoadingLabel);
    LoadingLabel.Commit();
  }

  protected void RescaleBackground()
  {
  }
}
