public class LanguageTests
{
    [Fact]
    public void TheMenuTextsFollowTheLanguageAndOtherLanguagesFallBackToEnglish()
    {
        using (GameRun game = new GameRun())
        {
            LangManager.ChangeLanguage(LangType.RU);
            Assert.Contains("PlayButtonText (0, 0) Играть как гость", game.Do("screen"));
            Assert.Contains("LogoSprite (0, 0) logoRu", game.Do("screen"));

            LangManager.ChangeLanguage(LangType.DE);
            Assert.Equal("de", LangManager.GetCurrentLanguageISO());
            Assert.Contains("PlayButtonText (0, 0) Play as guest", game.Do("screen"));
        }
    }
}
