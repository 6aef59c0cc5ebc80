/// <summary>
/// Tests languages. Choosing German, which has no texts, keeps the ISO code "de" but shows the
/// English labels. The multi-language picker, opened from the windows_tester scene and paged down,
/// shows only the current language's page again after an Info window opened over it is closed.
/// </summary>
public class LanguageTests
{
    [Fact]
    public void ALanguageWithoutTextsFallsBackToEnglish()
    {
        using (GameRun game = new GameRun())
        {
            LangManager.ChangeLanguage(LangType.RU);
            LangManager.ChangeLanguage(LangType.DE);
            Assert.Equal("de", LangManager.GetCurrentLanguageISO());
            Assert.Contains("PlayButtonText (0, 0) Play as guest", game.Do("screen"));
        }
    }

    [Fact]
    public void ThePickerShownAgainFromUnderAnotherWindowShowsOnlyTheCurrentLanguagesPage()
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.Do("load windows_tester", "wait 1", "screen");
            // TesterButton finds the tester buttons in the first dump. DownButton pages the picker
            // before Info opens over it.
            game.Do("click " + GameRun.TesterButton(screen, "MultiLanguageSelect"), "wait 1", "click DownButton", "click " + GameRun.TesterButton(screen, "Info"), "wait 1");
            screen = game.Do("click InfoWindow(Clone)/CloseButton", "wait 1", "screen");
            Assert.Contains("MultiLanguageSelectWindow(Clone)/Page1/EN", screen);
            Assert.DoesNotContain("Page2", screen);
        }
    }
}
