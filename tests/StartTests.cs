/*
 * Checks the two ways a start can end in GameScene. With the test server, a first start
 * authorizes, saves and opens the tutorial. Without it, authorization fails, and a stored
 * tutorial-cleared flag leads to the main menu instead. Each test starts a GameSession, advances
 * time with "wait", and reads the log text and the screen dump.
 */
using UnityEngine;
using Xunit;

namespace JumpWarrior.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartAuthorizesSavesAndBeginsTheTutorial()
        {
            using var game = new GameSession().Start();
            game.Run("wait 2");

            Assert.Equal("GameScene", Engine.CurrentScene);
            string shareKey = GameDataManager.GetShareKey();
            // The key held by GameDataManager must be the one in the logged request JSON.
            Assert.Contains("\"share_key\":\"" + shareKey + "\"", game.Log.ToString());
            Assert.Contains("( SaveV2 code=0 ) received!", game.Log.ToString());
            Assert.Equal(0, GameDataManager.GetSelectedLanguageIndex());
            Assert.Contains("_tutorialUI/Text: Touch and hold, then release to jump!", game.Screen());
            // The tutorial must begin in its fixed-jump phase.
            Assert.Equal(GameManager.TutorialPhase.FixedJumpPhase, GameManager._sharedIntance._tutorialPhase);
        }

        [Fact]
        public void StartWithTutorialClearedShowsTheMainMenuEvenOffline()
        {
            // Start is deferred so the tutorial flag and gold are stored before the scene loads.
            using var game = new GameSession(withServer: false);
            GameDataManager.SetIsTutorialClear(true);
            GameDataManager.SetGameData(GameDataManager.GameDataID.Gold, 1234);
            game.Start().Run("wait 2");

            Assert.Equal("GameScene", Engine.CurrentScene);
            // withServer: false makes authorization fail, yet the menu still opens.
            Assert.Contains("Authorize failed", game.Log.ToString());
            string screen = game.Screen();
            Assert.Contains("_goldText: 1234", screen);
            Assert.Contains("_masterTicketText: x 5", screen);
            Assert.Contains("button Canvas/MenuUIPanel/_adventureModeButton", screen);
            Assert.Contains("button Canvas/MenuUIPanel/_timeTrialModeButton", screen);
            Assert.Contains("button Canvas/MenuUIPanel/_instantDungeonModeButton", screen);
            // No tutorial text appears, because the cleared flag skips the tutorial.
            Assert.DoesNotContain("_tutorialUI/Text", screen);
        }
    }
}
