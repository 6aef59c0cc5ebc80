/*
 * Checks the start and the end of the program: the preloader leading to the menu, and the exit
 * button asking before it quits.
 */
using UnityEngine;

public class StartTests
{
    [Fact]
    public void PreloaderBootsAndOpensTheMenu()
    {
        // With boot false the run stops on the preloader, so its texts can be read.
        using (GameRun game = new GameRun(boot: false))
        {
            string screen = game.Do("screen");
            Assert.Contains("Preloader/LogoSprite (0, 0) logoEn", screen);
            Assert.Contains("Preloader/LoadingLabel (0, 0) Loading...", screen);
            screen = game.Do("wait 1", "screen");
            Assert.Equal("menu", Application.loadedLevelName);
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
            // Once the exit is confirmed the screen dump is empty, as nothing is left running.
            Assert.Equal("", game.Do("click ConfirmButton", "screen"));
        }
    }
}
