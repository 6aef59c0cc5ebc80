using UnityEngine;

public class StartTests
{
    [Fact]
    public void PreloaderBootsAndOpensTheMenu()
    {
        using (GameRun game = new GameRun())
        {
            Assert.Equal("menu", Application.loadedLevelName);
            string screen = game.Do("screen");
            Assert.Contains("Menu/PlayButton/PlayButtonText (0, 0) Play as guest", screen);
            Assert.Contains("Menu/LogoSprite (0, 0) logoEn", screen);
        }
    }

    [Fact]
    public void ExitAsksAndConfirmingEndsTheProgram()
    {
        using (GameRun game = new GameRun())
        {
            Assert.Contains("AppQuitWindow(Clone)/ConfirmButton", game.Do("click ExitButton", "screen"));
            Assert.Equal("", game.Do("click ConfirmButton", "screen"));
        }
    }
}
