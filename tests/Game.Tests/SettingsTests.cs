/// <summary>
/// Checks that settings changed through the UI last across a restart. Each test runs the game once,
/// clicks through the settings window and reads the screen dump, then starts a second run on the
/// same saved data to see the change survive. The language test pages through the language list to
/// reach the entry it needs, then checks the texts both in the open window and on the preloader of
/// the next run.
/// </summary>
public class SettingsTests
{
    [Fact]
    public void SoundSwitchedOffInTheSettingsStaysOffAfterARestart()
    {
        string data;
        using (GameRun game = new GameRun())
        {
            data = game.Data;
            Assert.True(UserDataHolder.Options.Sound);
            // The slider background reported as Disabled is how the screen dump shows that the
            // sound button is now off.
            string screen = game.Do("click settingsButton", "wait 1", "click _soundButton/_button", "wait 1", "screen");
            Assert.Contains("_soundButton/_sliderback (0, 0) Disabled", screen);
        }
        using (new GameRun(data))
            Assert.False(UserDataHolder.Options.Sound);
    }

    [Fact]
    public void ALanguageChosenInTheSettingsChangesTheTextsAndIsSaved()
    {
        string data;
        using (GameRun game = new GameRun())
        {
            data = game.Data;
            game.Do("click settingsButton", "wait 1", "click _languageButton", "wait 1");
            // Pages down at most eight times until an entry ending in "/RU " appears, so the list
            // may hold the language on any of its first nine pages.
            for (int page = 0; page < 8 && !game.Do("screen").Contains("/RU "); page++)
                game.Do("click DownButton", "wait 1");
            string screen = game.Do("click RU", "wait 1", "screen");
            Assert.Contains("SettingsWindow(Clone)/Label (0, 0) Настройки", screen);
            Assert.Equal(LangType.RU, LangManager.CurrentLanguage);
        }
        // Passing false keeps this run on the preloader, so the logo and loading label there can
        // be checked before the menu opens.
        using (GameRun game = new GameRun(data, false))
        {
            string screen = game.Do("screen");
            Assert.Contains("Preloader/LogoSprite (0, 0) logoRu", screen);
            Assert.Contains("Preloader/LoadingLabel (0, 0) Загрузка...", screen);
            Assert.Contains("PlayButtonText (0, 0) Играть как гость", game.Do("wait 1", "screen"));
        }
    }
}
