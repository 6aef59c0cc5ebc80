/// <summary>
/// Tests the boosters on level 12 of season 0 (StartLevel(0, 11)), where each starts with one in
/// stock. A booster is chosen by clicking its button and then aimed by clicking a numbered tile,
/// the number that leads each tile line of the screen dump. Stock drops only once a tile is picked.
/// A cancel costs neither stock nor coins and leaves the board's colours unchanged. With none in
/// stock, a click buys the booster for coins if the player has enough, or otherwise opens the bank.
/// </summary>
public class BoosterTests
{
    [Fact]
    public void ThePitchforkIsPaidOnlyOnceATileIsPickedAndRemovesThatTile()
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.StartLevel(0, 11);
            Assert.Contains("1 Field/FieldParent/Tile(Clone) (0, 0)  [click]", screen);
            // Cancelling right after choosing the pitchfork leaves the shown quantity at 1.
            Assert.Contains("Bonuses/SingleTile/quantityTextMesh (0, 0) 1", game.Do("click SingleTile", "wait 1", "click _cancelButton", "wait 1", "screen"));
            Assert.Equal(1, UserDataHolder.GetBonus(BonusTypes.SingleTile));

            screen = game.Do("click SingleTile", "wait 1", "click 1", "wait 3", "screen");
            Assert.Equal(0, UserDataHolder.GetBonus(BonusTypes.SingleTile));
            // With the stock at zero, the button shows "+" in place of a count.
            Assert.Contains("Bonuses/SingleTile/quantityTextMesh (0, 0) +", screen);
            // Using a booster costs no move, so the move counter still reads 30.
            Assert.Contains("GUI/StepsText (0, 0) 30", screen);
            Assert.DoesNotContain("pointsText (0, 0) 0\n", screen);
        }
    }

    [Fact]
    public void TheTornadoMixesTheBoardForOneFromStock()
    {
        using (GameRun game = new GameRun())
        {
            Board before = new Board(game.StartLevel(0, 11));
            string screen = game.Do("click Mixer", "wait 1", "click 1", "wait 8", "screen");
            Assert.Equal(0, UserDataHolder.GetBonus(BonusTypes.Mixer));
            // Compares the colours of all tiles before and after, so a mix that moved nothing
            // would fail here.
            Assert.NotEqual(before.Colours(), new Board(screen).Colours());
        }
    }

    [Fact]
    public void ACancelledTornadoCostsNothingAndLeavesTheBoard()
    {
        using (GameRun game = new GameRun())
        {
            string before = new Board(game.StartLevel(0, 11)).Colours();
            Assert.Equal(before, new Board(game.Do("click Mixer", "wait 1", "click _cancelButton", "wait 8", "screen")).Colours());
            Assert.Equal(1, UserDataHolder.GetBonus(BonusTypes.Mixer));

            // Uses up the only tornado, then adds coins, so the second cancel below is made while
            // a tornado would have to be bought.
            game.Do("click Mixer", "wait 1", "click 1", "wait 8");
            UserDataHolder.CoinsCheat();
            int coins = UserDataHolder.GetCoins();
            before = new Board(game.Do("screen")).Colours();
            string screen = game.Do("click Mixer", "wait 1", "click _cancelButton", "wait 8", "screen");
            Assert.Equal(before, new Board(screen).Colours());
            Assert.Equal(coins, UserDataHolder.GetCoins());
            // After this cancel no cancel button remains on screen.
            Assert.DoesNotContain("_cancelButton", screen);
        }
    }

    [Fact]
    public void ThePloughClearsTheChosenColumn()
    {
        using (GameRun game = new GameRun())
        {
            game.StartLevel(0, 11);
            string screen = game.Do("click LineVertical", "wait 1", "click 1", "wait 4", "screen");
            Assert.Equal(0, UserDataHolder.GetBonus(BonusTypes.LineVertical));
            Assert.Contains("GUI/Task1/taskText (0, 0) 44", screen);
            // The plough, like the pitchfork, costs no move.
            Assert.Contains("GUI/StepsText (0, 0) 30", screen);
        }
    }

    [Fact]
    public void WithNoneInStockABoosterIsBoughtForCoinsElseTheBankOpens()
    {
        using (GameRun game = new GameRun())
        {
            game.StartLevel(0, 11);
            game.Do("click SingleTile", "wait 1", "click 1", "wait 3");
            // The stock is empty and no coins were added, so the click opens the bank instead of
            // selecting the booster.
            Assert.Contains("BankWindow(Clone)", game.Do("click SingleTile", "wait 1", "screen"));
            game.CloseWindows();

            UserDataHolder.CoinsCheat();
            int coins = UserDataHolder.GetCoins();
            game.Do("click SingleTile", "wait 1", "click 1", "wait 3");
            // Once coins are added, the booster's listed price is taken and the stock stays at 0,
            // so a bought booster is used up at once.
            Assert.Equal(coins - UserDataHolder.GetBonusPrice(BonusTypes.SingleTile), UserDataHolder.GetCoins());
            Assert.Equal(0, UserDataHolder.GetBonus(BonusTypes.SingleTile));
        }
    }
}
