/*
 * Tests time-trial mode on the shared GameManager and PlayerController singletons. StartTimeTrial
 * opens the run from the menu and waits for input. The first test covers the timed run, where
 * kills add time and gems and a time-out stops a fight. The second covers the end: the best
 * distance is recorded, the score is sent, a spin is offered, and gems are added to the stored
 * totals.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace JumpWarrior.Tests
{
    public class TimeTrialTests
    {
        static PlayerController Player => PlayerController._sharedInstance;

        static void StartTimeTrial(GameSession game)
        {
            game.StartAtMenu(exp: 800);
            // The mode button is clicked twice, then eight seconds pass, so each test starts with
            // a run ready for a jump.
            game.Run("click _timeTrialModeButton", "click _timeTrialModeButton", "wait 8");
            game.WaitForInput();
        }

        [Fact]
        public void TheTicketStartsATimedRunWhereKillsAddTimeAndGems()
        {
            using var game = new GameSession();
            StartTimeTrial(game);
            Assert.Equal(4, GameDataManager.GetTimeTrialCount());
            Assert.Equal(BackgroundManager.BackgroundTheme.TimeTrial, BackgroundManager._sharedInstance._backgroundTheme);
            Assert.Contains("_timeTrialRemainTimeText: 19.", game.Screen());
            Assert.Contains("_timeTrialDistanceText: 0.00m", game.Screen());
            Assert.Contains("( AwakeTimeattack code=0 )", game.Log.ToString());
            // Every tile of a time-trial run is a monster tile.
            Assert.All(GameManager._sharedIntance.GetTileTransform(), t => Assert.Equal(TargetTileController.TileType.MonsterTile, t.GetComponent<TargetTileController>()._tileType));

            float before = GameManager._sharedIntance._timeTrialRemainTime, start = Time.time;
            var tile = game.NextTile();
            game.JumpTo(tile._monsterObj.transform.position);
            game.Run("wait 4");
            // Adding back the elapsed time cancels the countdown. For example, 19.5 before, a 1.5
            // bonus and 4 seconds gone leave 17.0, and 17.0 − 19.5 + 4 = 1.5.
            float bonus = GameManager._sharedIntance._timeTrialRemainTime - before + (Time.time - start);
            // The range allows for frame timing.
            Assert.True(bonus > 0.9f && bonus < 2.1f);
            Assert.True(GameManager._sharedIntance._timeTrialGemCount.Sum() > 0);
            // Takes the first gem slot that has a count, and its label must show that count.
            int gem = System.Array.FindIndex(GameManager._sharedIntance._timeTrialGemCount, c => c > 0);
            Assert.Contains("_timeTrialGemCountText" + gem + ": x" + GameManager._sharedIntance._timeTrialGemCount[gem], game.Screen());
            Assert.Contains("_timeTrialDistanceText: " + Player.transform.position.z.ToString("F2") + "m", game.Screen());

            // A fight still on when the time is up ends there: no more blows, nothing counted.
            var monster = game.NextTile()._monsterObj.GetComponent<MonsterController>();
            // Landing beside the monster instead of on it, with the time then zeroed, puts the
            // time-out in the middle of the fight.
            game.JumpTo(monster.transform.position + new Vector3(2.4f, 0, 0));
            GameManager._sharedIntance._timeTrialRemainTime = 0f;
            int hp = Player._playerHp, monsterHp = monster._hp;
            game.Run("wait 4");
            Assert.Equal(monsterHp, monster._hp);
            Assert.Equal(hp, Player._playerHp);
            // No successful normal attack is counted.
            Assert.Equal(0, GameDataManager.GetAchievementCount(GameDataManager.AchievementID.SuccessNormalAttack));
        }

        [Fact]
        public void TheEndRecordsSendsTheScoreSpinsAndAddsTheGemsToTheBracelet()
        {
            using var game = new GameSession();
            StartTimeTrial(game);
            game.JumpTo(game.NextTile()._monsterObj.transform.position);
            // This is the distance at the last tile stood on.
            float distance = Player.transform.position.z;
            // A jump into empty space scores where the player last stood.
            Vector3 next = game.NextTile()._monsterObj.transform.position;
            // Aims 7 units past the next monster along the jump direction.
            game.JumpTo(next + (next - Player.transform.position).normalized * 7f);
            game.Run("wait 1.6");
            Assert.Equal(distance, GameDataManager.GetTimeTrialBestScore(), 2);
            // The logged score is matched by its first five characters, so 12.3456 gives "12.34".
            Assert.Contains("\"score\":" + distance.ToString("R", System.Globalization.CultureInfo.InvariantCulture).Substring(0, 5), game.Log.ToString());
            // Copies the gems from the run before any spin or reward changes them.
            int[] earned = (int[])GameManager._sharedIntance._timeTrialGemCount.Clone();

            game.Run("wait 10");
            Assert.Contains("button Canvas/TimeTrialSlotUI/_spinButton", game.Screen());
            // No ad video is available, so a popup shows. The spin is then ignored.
            game.Run("click _spinButton", "wait 8", "click _adButton");
            Assert.Contains("PopupUI/_scriptText: No video is available", game.Screen());
            game.Run("click _okButton", "click _ignoreButton", "wait 6");
            int[] total = GameManager._sharedIntance._timeTrialGemCount;
            // The stored totals for the five gem slots must match the in-game counts.
            for (int i = 0; i < 5; i++) Assert.Equal(total[i], GameDataManager.GetTimeTrialGemCount(i));
            // Rubies for the distance; the lost spin adds none.
            earned[3] += (int)(distance / 30);
            Assert.Equal(earned, total);
            Assert.Contains("_braceletRewardUI/_ticketText: x " + GameDataManager.GetTimeTrialCount(), game.Screen());

            game.Run("click _mainButton", "wait 2", "click _timeTrialRankButton");
            // The first ranking row shows this run's distance.
            Assert.Contains("RankingItem0/DistanceText: " + distance.ToString("F2") + "m", game.Screen());
        }
    }
}
