/*
 * Plays levels through GameRun's text commands and checks the windows a level ends with: the
 * out-of-moves offers, leaving a level, lives, bombs and snails, the bag, win and item sequence
 * after a season's last level, and the rate prompt. It also checks the windows tester scene, the
 * test scene and the map cheats. Do returns a screen dump whose lines read as "path (x, y) text",
 * and the assertions match those lines. Board parses a dump to pick a scoring swap, which keeps
 * moves going until the wanted window shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class ResultTests
{
    // Level 1 down to its last move, then that move: the out-of-moves offer.
    static string RunOutOfMoves(GameRun game)
    {
        // Board parses this dump to choose the final swap; the 5-second wait lets the field settle
        // before the offer is read.
        string screen = game.Do("click LooseButton", "wait 1", "screen");
        return game.Do(new Board(screen).ScoringSwap("green"), "wait 5", "screen");
    }

    static string PlayUntil(GameRun game, string screen, string shown)
    {
        // The loop stops at 30 moves even if the window never showed, and the last screen is
        // returned as it is. The caller's assertion then fails on it.
        for (int move = 0; move < 30 && !screen.Contains(shown); move++)
            screen = game.Do(new Board(screen).ScoringSwap(), "wait 3", "screen");
        return screen;
    }

    [Fact]
    public void OutOfMovesTenMovesAreBoughtForCoinsOrTheBankOpensAndTheNextOfferCostsMore()
    {
        using (GameRun game = new GameRun())
        {
            game.Do("click PlayButton", "wait 2");
            string screen = RunOutOfMoves(game);
            // The first out-of-moves offer costs 300 coins.
            Assert.Contains("EndMovesWindow(Clone)/Message2 (0, 0) Get more moves for 300 coins", screen);
            // With too few coins, buying opens the bank instead, and the 150 coins stay untouched.
            Assert.Contains("BankWindow(Clone)", game.Do("click BuyButton", "wait 1", "screen"));
            Assert.Equal(150, UserDataHolder.GetCoins());

            game.Do("click BankWindow(Clone)/CloseButton", "wait 1");
            UserDataHolder.CoinsCheat();
            screen = game.Do("click BuyButton", "wait 2", "screen");
            Assert.Contains("GUI/StepsText (0, 0) 10", screen);
            Assert.DoesNotContain("Window(Clone)", screen);
            // 149850 is 300 below the balance the cheat left, so the moves were paid at the first
            // price.
            Assert.Equal(149850, UserDataHolder.GetCoins());
            // Running out again in the same level raises the price to 500.
            Assert.Contains("Get more moves for 500 coins", RunOutOfMoves(game));
        }
    }

    [Fact]
    public void OutOfMovesFriendsAskedAfterALogInGiveFiveMovesTheButtonTenMoreAndTheOfferRunsOutAfterTenSeconds()
    {
        using (GameRun game = new GameRun())
        {
            game.Do("click PlayButton", "wait 2");
            RunOutOfMoves(game);
            // The first ask leads to a log-in and its success window. Only the second ask reaches
            // the invite that pays out moves.
            game.Do("click askButton", "wait 2", "click AuthSuccessWindow(Clone)/CloseButton", "wait 1");
            string screen = game.Do("click askButton", "wait 2", "click _inviteButton", "wait 2", "screen");
            Assert.Contains("GUI/StepsText (0, 0) 5", screen);
            Assert.DoesNotContain("Window(Clone)", screen);
            int coins = UserDataHolder.GetCoins();
            // Buying ten moves costs 300 coins, adds to the 5 moves for 15, and removes the
            // button.
            screen = game.Do("click BuyTenMovesButton", "wait 1", "screen");
            Assert.Contains("GUI/StepsText (0, 0) 15", screen);
            Assert.DoesNotContain("BuyTenMovesButton", screen);
            Assert.Equal(coins - 300, UserDataHolder.GetCoins());

            Assert.Contains("EndMovesWindow(Clone)", RunOutOfMoves(game));
            // Twelve seconds pass the offer's ten-second limit, so the level is lost without any
            // click.
            Assert.Contains("LooseLevelWindow(Clone)/ReplayButton", game.Do("wait 12", "screen"));
        }
    }

    [Fact]
    public void LeavingALevelIsAskedFirstThenLosesItAndReplaySpendsALifeUntilNoneAreLeft()
    {
        using (GameRun game = new GameRun())
        {
            game.Do("click PlayButton", "wait 2");
            // Declining the exit prompt keeps the level open with no window, while confirming it
            // loses the level and costs a life, leaving 4.
            Assert.DoesNotContain("Window(Clone)", game.Do("click ExitButton", "wait 1", "click DeclineButton", "wait 1", "screen"));
            Assert.Contains("LooseLevelWindow(Clone)/ReplayButton", game.Do("click ExitButton", "wait 1", "click ConfirmButton", "wait 1", "screen"));
            Assert.Equal(4, UserDataHolder.GetLives());

            // Replay spends another life, counts a second attempt and restarts the level with its
            // full 20 moves.
            string screen = game.Do("click ReplayButton", "wait 3", "screen");
            Assert.Equal(3, UserDataHolder.GetLives());
            Assert.Equal(2, UserDataHolder.GetLevelAttempt(0, 0));
            Assert.Contains("GUI/StepsText (0, 0) 20", screen);

            // StartBattle is called directly to spend the remaining lives without playing.
            while (UserDataHolder.GetLives() > 0)
                UserDataHolder.StartBattle();
            game.Do("click ExitButton", "wait 1", "click ConfirmButton", "wait 1");
            // With no lives left, replay offers to buy lives instead of starting the level.
            Assert.Contains("BuyLivesWindow(Clone)", game.Do("click ReplayButton", "wait 2", "screen"));
        }
    }

    [Fact]
    public void WinningTheSeasonsLastLevelShowsTheOpenedBagThenTheWinThenTheNewCollectionItem()
    {
        using (GameRun game = new GameRun())
        {
            // The session count starts at zero, away from the value 9 that the rate test uses to
            // make the next win the tenth.
            UserDataHolder.gameSessionCounter = 0;
            // Levels 0 to 3 at 3 stars and 4 to 18 at 1 star give 12 + 15 = 27 stars, which opens
            // bag 0 on the way.
            for (int level = 0; level < 19; level++)
                GameRun.Win(0, level, level < 4 ? 3 : 1);
            int coins = UserDataHolder.GetCoins();
            // The last level starts with no stars on its progress bar.
            Assert.DoesNotContain("ProgressBar/Star1", game.StartLevel(0, 19));

            // The win reaches Star3, giving 27 + 3 = 30 stars, and this opens bag 1 and pays its
            // reward.
            string screen = game.Do("click WinButton", "wait 10", "screen");
            Assert.Contains("GUI/ProgressBar/Star3 (0, 0) star", screen);
            Assert.Contains("TreasureWindow(Clone)/RewardText (0, 0) " + UserDataHolder.GetBagReward(1), screen);
            Assert.Equal(coins + UserDataHolder.GetBagReward(1), UserDataHolder.GetCoins());
            // Each window appears only after the one before it closes: the bag, then the win
            // message, then the collection item, then the map.
            Assert.Contains("Level 20 complete!", game.Do("click TreasureWindow(Clone)/CloseButton", "wait 2", "screen"));
            Assert.Contains("ItemFoundWindow(Clone)/ItemIcon1 (0, 0) storage_item_1", game.Do("click closeButton", "wait 2", "screen"));
            game.Do("click _closeButton", "wait 2");
            Assert.Equal("map", Application.loadedLevelName);
            Assert.True(UserDataHolder.GetBagState(0, 1));
        }
    }

    [Fact]
    public void ABombThatGoesOffIsBribedForCoinsOrTheBankOpens()
    {
        using (GameRun game = new GameRun())
        {
            // Season 0, level 13 is played until a bomb goes off and the bribe window shows its
            // 500-coin price.
            string screen = PlayUntil(game, game.StartLevel(0, 13), "BribeExplosivesWindow");
            Assert.Contains("BribeExplosivesWindow(Clone)/buyButton/AmountText (0, 0) 500", screen);
            Assert.Contains("BankWindow(Clone)", game.Do("click buyButton", "wait 1", "screen"));
            game.Do("click BankWindow(Clone)/CloseButton", "wait 1");
            UserDataHolder.CoinsCheat();
            screen = game.Do("click buyButton", "wait 3", "screen");
            // 149650 is 500 below the cheat's balance.
            Assert.Equal(149650, UserDataHolder.GetCoins());
            Assert.DoesNotContain("Window(Clone)", screen);
            // After the bribe, a bomb's counter reads 5 again; the regex accepts any position.
            Assert.Matches(@"(?m)/ExplosiveTextMesh \(\S+ \S+\) 5$", screen);
        }
    }

    [Fact]
    public void ABombThatGoesOffUnbribedLosesTheLevelAndTheFieldTakesNoMoreMoves()
    {
        using (GameRun game = new GameRun())
        {
            PlayUntil(game, game.StartLevel(0, 13), "BribeExplosivesWindow");
            // Choosing replay in the bribe window loses the level.
            string screen = game.Do("click replayButton", "wait 3", "screen");
            Assert.Contains("LooseLevelWindow(Clone)/ReplayButton", screen);
            // The steps line is captured so the next swap can be checked to leave it unchanged,
            // showing that the field takes no more moves.
            string steps = Regex.Match(screen, "StepsText .*\n").Value;
            Assert.Contains(steps, game.Do(new Board(screen).ScoringSwap(), "wait 3", "screen"));
        }
    }

    [Fact]
    public void TooManySnailsWithoutABribeLoseTheLevel()
    {
        using (GameRun game = new GameRun())
        {
            // Season 0, level 18 is played until the snail bribe window appears.
            PlayUntil(game, game.StartLevel(0, 18), "BribeSnailsWindow");
            Assert.Contains("LooseLevelWindow(Clone)/ReplayButton", game.Do("click replayButton", "wait 3", "screen"));
        }
    }

    [Theory]
    [InlineData(2, "open url: mailto:android.support@support.example")]
    [InlineData(5, "open url: market://details?id=")]
    public void EveryTenthWinAsksForStarsAndSendsLowOnesToMailAndHighOnesToTheStore(int stars, string opened)
    {
        using (GameRun game = new GameRun())
        {
            // Set to 9 so that this win counts as the tenth and the rate window shows.
            UserDataHolder.gameSessionCounter = 9;
            string screen = game.Do("click PlayButton", "wait 2", "click WinButton", "wait 5", "click closeButton", "wait 2", "screen");
            Assert.Contains("RateWindow(Clone)/LikeButton/Sliced Sprite (0, 0) Grey", screen);
            // The like button stays grey and not clickable until a star is picked.
            Assert.Contains("not clickable", game.Do("click LikeButton"));
            game.Do("click Star" + stars + "/StarButton", "wait 1");
            // Two stars open the mail address and five open the store page, and either way the
            // game returns to the map.
            Assert.StartsWith(opened, game.Do("click LikeButton", "wait 2"));
            Assert.Equal("map", Application.loadedLevelName);
            // Ten calls in a row all say the rate window cannot show again.
            Assert.DoesNotContain(true, Enumerable.Range(0, 10).Select(i => UserDataHolder.IsCanShowRateWindow()).ToArray());
        }
    }

    [Fact]
    public void TheWindowsTesterOpensAnyWindowAndLeadsBackToTheMenu()
    {
        using (GameRun game = new GameRun())
        {
            PlayerLoop.LoadScene("windows_tester");
            string screen = game.Do("wait 1", "screen");
            // TesterButton finds the tester's button for the EndMoves window in the dump.
            string button = GameRun.TesterButton(screen, "EndMoves");
            Assert.Contains("EndMovesWindow(Clone)/Message2 (0, 0) Get more moves for 300 coins", game.Do("click " + button, "wait 1", "screen"));
            game.Do("click EndMovesWindow(Clone)/BackButton", "wait 1", "click _exitButton", "wait 1");
            Assert.Equal("menu", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TheTestScenesButtonsAreListedAndAnswerInTheLog()
    {
        using (GameRun game = new GameRun())
        {
            // The test scene's buttons are listed with a number before the script name and are
            // matched by their label text.
            string screen = game.Do("load test", "wait 1", "screen");
            Assert.Contains("1 TestScript (0, 0) Load from local stroage [click]", screen);
            Assert.Contains("4 TestScript (0, 360) is remote cahces [click]", screen);
            // Standard error and UNITY_LOG are saved so they can be put back in the finally block.
            // Otherwise later tests would keep writing to this StringWriter with verbose logging
            // on.
            TextWriter error = Console.Error;
            string verbose = Environment.GetEnvironmentVariable("UNITY_LOG");
            StringWriter log = new StringWriter();
            Console.SetError(log);
            Environment.SetEnvironmentVariable("UNITY_LOG", "1");
            try { game.Do("click Load from local stroage", "wait 1", "click is local caches", "wait 1"); }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_LOG", verbose);
                Console.SetError(error);
            }
            // The clicks write exactly two log lines: the bundle path under streamingAssetsPath,
            // then the local caches answer.
            Assert.Equal(Application.streamingAssetsPath + "/bgs/MapBackground30.unity3d" + Environment.NewLine
                + "is local cahches: False" + Environment.NewLine, log.ToString());
        }
    }

    [Fact]
    public void FortyEightTapsShowTheMapCheatsWhichGiveCoinsOpenAnItemAndUnlockEveryLevel()
    {
        using (GameRun game = new GameRun())
        {
            // Level 0 is won first so that Play opens the map.
            GameRun.Win(0, 0, 1, 1000);
            game.Do("click PlayButton", "wait 2");
            game.CloseWindows();
            // Forty-seven taps on the hidden button are not enough; the forty-eighth shows the
            // cheat buttons.
            Assert.DoesNotContain("CheatButton", game.Do(Enumerable.Repeat("click HiddenObjects/_button", 47).Append("screen").ToArray()));
            Assert.Contains("_hiddenObjects/CheatButton3", game.Do("click HiddenObjects/_button", "screen"));

            int coins = UserDataHolder.GetCoins();
            game.Do("click CheatButton2", "wait 1");
            // CheatButton2 adds 25000 coins, and CheatButton3 finds collection item 13.
            Assert.Equal(coins + 25000, UserDataHolder.GetCoins());
            Assert.Contains("ItemFoundWindow(Clone)/ItemIcon1 (0, 0) storage_item_13", game.Do("click CheatButton3", "wait 1", "screen"));
            game.Do("click _closeButton", "wait 1", "click CheatButton", "wait 2");
            // The unlock cheat marks even season 3, level 19 as passed.
            Assert.True(UserDataHolder.IsLevelPassed(3, 19));
        }
    }
}
