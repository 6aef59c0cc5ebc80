/*
 * Checks logging in from the menu, merging an old save, the daily moves request limit and clearing
 * the friend helpers. The save test writes a file before the game starts, the viral tests change
 * stored timestamps and reload the controller, and the rest run on a fresh game.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class SocialTests
{
    [Fact]
    public void LoggingInFromTheMenuFillsTheProfileAndPaysTheFirstReward()
    {
        using (GameRun game = new GameRun())
        {
            SocialWorker social = AppController.GetInstance().SocialWorker;
            bool? loggedIn = null;
            social.OnLoginFinished += ok => loggedIn = ok;
            int coins = UserDataHolder.GetCoins();

            string screen = game.Do("click FacebookButton", "wait 1", "screen");

            Assert.True(loggedIn);
            Assert.Equal(SocialNetworkType.Facebook, social.GetCurrentType());
            Assert.False(string.IsNullOrEmpty(social.GetCurrentSocialProfile().Name));
            // A first login pays 1000 coins.
            Assert.Equal(coins + 1000, UserDataHolder.GetCoins());
            Assert.Contains("AuthSuccessWindow(Clone)", screen);
            Assert.DoesNotContain("Menu/FacebookButton ", screen);
        }
    }

    [Fact]
    public void AnOldSaveIsMergedIntoTheProgressOnTheFirstStart()
    {
        // A new folder holds only the old save, so nothing else can change the result.
        string data = Directory.CreateTempSubdirectory("game-test").FullName;
        string old = "{\"player\":{\"coins\":4321,\"language\":\"ru\",\"boosters\":{\"plow\":7},"
            + "\"levels_complete\":{\"0\":{\"0\":{\"score\":5000,\"stars\":2},\"1\":{\"score\":3000,\"stars\":1}}}}}";
        // The old save is JSON stored as Base64 in auth.data.
        File.WriteAllText(Path.Combine(data, "auth.data"), Convert.ToBase64String(Encoding.UTF8.GetBytes(old)));
        using (new GameRun(data))
        {
            Assert.Equal(4321, UserDataHolder.GetCoins());
            // The old plow count arrives as the vertical line bonus.
            Assert.Equal(7, UserDataHolder.GetBonus(BonusTypes.LineVertical));
            Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
            // A level with a score and one star counts as passed.
            Assert.True(UserDataHolder.IsLevelPassed(0, 1));
            Assert.Equal(LangType.RU, LangManager.CurrentLanguage);
        }
    }

    [Fact]
    public void AfterTheDaysThreeMovesRequestsThreeMoreAreAllowedTheNextDay()
    {
        using (new GameRun())
        {
            for (int i = 0; i < 3; i++)
                ViralController.ReportStepsRequestSended();
            Assert.False(ViralController.IsCanSendStepsRequest());
            ViralDataModel.ViralData data = PlayerPrefsSaver.ReadViralData();
            // Dating the last request two days back makes the controller count from a new day once
            // Init reloads the data.
            data.StepsRequest = System.DateTime.Now.AddDays(-2).ToString("yyyy.MM.dd HH:mm:ss");
            PlayerPrefsSaver.WriteViralData(data);
            ViralController.Init();
            // One request on the new day still leaves more allowed.
            ViralController.ReportStepsRequestSended();
            Assert.True(ViralController.IsCanSendStepsRequest());
        }
    }

    [Fact]
    public void ClearingTheFriendHelpersKeepsTheMermaid()
    {
        using (new GameRun())
        {
            ViralController.ClearFriendHelper();
            // Slot 0 keeps the mermaid helper even after the helpers are cleared.
            Assert.Equal(ViralController.MERMAID_HELPER, ViralController.GetFriendHelper(0));
        }
    }
}
