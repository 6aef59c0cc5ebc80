/*
 * Tests buying a coin package in the bank. A package fails and pays nothing unless
 * OpenIAB.TestSetNextPurchasePaid was called before it. After the first scene is loaded again, a
 * paid purchase must still raise ShopController.OnItemPurchaseSucceded only once.
 */
using System;
using OnePF;

public class BankTests
{
    [Fact]
    public void ACoinPackageFailsUnpaidAndIsGrantedWhenTheBillingAnswersPaid()
    {
        using (GameRun game = new GameRun())
        {
            GameRun.Win(0, 0, 3);
            game.Do("click PlayButton", "wait 1");
            game.CloseWindows();
            int coins = UserDataHolder.GetCoins();

            Assert.Contains("BankWindow(Clone)/Package1/_coinsTextMesh (0, 0) 700", game.Do("click CoinsButton", "wait 1", "screen"));
            string failed = game.Do("click Package1/_button", "wait 1", "screen");
            Assert.Contains("InfoWindow(Clone)/Message (0, 0) The purchase failed.", failed);
            // The failed purchase leaves the coin balance exactly as it was.
            Assert.Equal(coins, UserDataHolder.GetCoins());
            game.CloseWindows();

            OpenIAB.TestSetNextPurchasePaid();
            game.Do("click CoinsButton", "wait 1", "click Package1/_button", "wait 1");
            Assert.Equal(coins + 700, UserDataHolder.GetCoins());
        }
    }

    [Fact]
    public void WithTheFirstSceneLoadedAgainAPaidPurchaseIsConsumedAndReportedOnce()
    {
        using (GameRun game = new GameRun())
        {
            int reported = 0;
            Action<PurchaseData> count = data => reported++;
            GameRun.Win(0, 0, 3);
            // Loads the preloader scene again before playing, so any start-up subscriptions run a
            // second time.
            game.Do("load preloader", "wait 1", "click PlayButton", "wait 1");
            game.CloseWindows();

            ShopController.OnItemPurchaseSucceded += count;
            OpenIAB.TestSetNextPurchasePaid();
            game.Do("click CoinsButton", "wait 1", "click Package1/_button", "wait 1");
            // The event is static, so the counter is removed before the assert. Otherwise it would
            // stay attached and count purchases in later tests.
            ShopController.OnItemPurchaseSucceded -= count;
            Assert.Equal(1, reported);
        }
    }
}
