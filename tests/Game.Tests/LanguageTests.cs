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
}
