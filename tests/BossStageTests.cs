/*
 * Plays the boss stage end to end through the test session and the static game singletons. The
 * in-process tests place a portal tile ahead, jump onto it, and then hop the player from floor to
 * floor, picking each floor by its horizontal distance to the boss. One test kills the boss and
 * checks the stage clear, the quest and the level-up; another lets the turns run out after an
 * unsafe landing. A third test starts the host and this assembly's own Main as child processes
 * with the clock faked to a Saturday. Main replays the same script in-process and checks two
 * revived falls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace JumpWarrior.Tests
{
    public class BossStageTests
    {
        /// <summary>
        /// Both properties read the singleton on every access, so they follow whatever instance the
        /// current session and scene have created rather than one captured earlier.
        /// </summary>
        static PlayerController Player => PlayerController._sharedInstance;
        static BossStageController Stage => BossStageController._sharedInstance;

        /// <summary>
        /// Sets the saved attack points, starts an adventure with 3200 experience, and replaces
        /// every tile ahead with a single portal. It then jumps onto the portal's monster object,
        /// lets five seconds pass and waits until the player accepts input again, which is inside
        /// the boss stage. The portal is returned so a caller can check it afterwards.
        /// </summary>
        static TargetTileController EnterThroughAPortal(GameSession game, int attackPoints)
        {
            GameDataManager.SetGameData(GameDataManager.GameDataID.AttackPoint, attackPoints);
            game.StartAdventure(exp: 3200);
            var portal = game.PlaceTile(TargetTileController.TileType.Portal);
            game.JumpTo(portal._monsterObj.transform.position);
            game.Run("wait 5");
            game.WaitForInput();
            return portal;
        }

        // Jumps to the nearest floor to the boss (a safe landing), or the farthest (an unsafe one).
        static void JumpToFloor(GameSession game, bool safe)
        {
            // Waiting first means the positions read below are those the player holds while
            // aiming, not positions from mid-jump.
            game.WaitForInput();
            Vector3 boss = Stage._bossCtrl.transform.position, here = Player.transform.position;
            // A candidate floor must be more than 3 units from both the boss and the player in the
            // xz plane, so neither the boss's spot nor the current floor is chosen, and under 14
            // units from the player so one jump reaches it. First() throws and fails the test if
            // no floor passes all three.
            var floors = Stage._floorList.Where(f => Flat(f.transform.position, boss) > 3f && Flat(f.transform.position, here) > 3f && Flat(f.transform.position, here) < 14f);
            // Only floors that passed the filter are ranked. For in-range floors 5, 9 and 12 units
            // from the boss, a safe jump picks 5 and an unsafe one picks 12.
            var floor = safe ? floors.OrderBy(f => Flat(f.transform.position, boss)).First() : floors.OrderByDescending(f => Flat(f.transform.position, boss)).First();
            // JumpTo zeroes the vertical part of the offset, so the added stone height does not
            // change how long the jump is held.
            game.JumpTo(floor.transform.position + new Vector3(0, TargetTileController._stoneHeight, 0));
        }

        /// <summary>
        /// Distance with height ignored: from (0,5,0) to (3,0,4) it is 5.
        /// </summary>
        static float Flat(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

        [Fact]
        public void NormalPortalLeadsToTheBossWhoseDefeatClearsTheStageAndTheRunGoesOn()
        {
            using var game = new GameSession();
            // Puts quest slot 0 on a Minotaur kill needing one kill, so the boss kill should turn
            // that quest to Clear.
            GameDataManager.SetQuestReceiveCount(4);
            GameDataManager.SetQuestType(0, GameManager.QuestType.KillMino);
            GameDataManager.SetQuestRequiredCount(0, 1);
            var portal = EnterThroughAPortal(game, 27);
            Assert.True(GameManager._sharedIntance._isBossStage);
            // The stage stands off the corridor, whose stones (5 wide) lie within x -5..5.
            Assert.All(Stage._floorList, f => Assert.True(Mathf.Abs(f.transform.position.x) > 10f));
            // The stage opens with six turns, and each landing takes one, so it shows 5 after the
            // first.
            Assert.Contains("_bossStageLeftTurnText: 6", game.Screen());
            Assert.Contains("_monsterInfoUICtrl0/_nameText: Forest Minotaur", game.Screen());
            // Read before any landing so the first hit can be measured against it.
            int maxHp = Stage._bossCtrl._maxHp;

            JumpToFloor(game, true);
            Assert.Equal(PlayerController.PlayerState.WaitBossAttackState, Player._playerState);
            Assert.True(Stage._isSafeLanding);
            game.Run("wait 4");
            Assert.Equal(1, Stage._bossStageTurn);
            Assert.True(Stage._bossCtrl._hp < maxHp);
            Assert.Contains("_bossStageLeftTurnText: 5", game.Screen());

            // The boss's experience brings a level-up.
            GameDataManager.SetGameData(GameDataManager.GameDataID.PlayerExp, Constants._requiredExp[Player._paramCtrl._characterLevel] - 1);
            // The first landing used one turn, so five more reach the sixth. The loop also stops
            // early once the stage ends, whether the boss dies or the turns run out.
            for (int i = 0; i < 5 && !Stage._isStageEnd; i++)
            {
                JumpToFloor(game, true);
                game.Run("wait 4");
            }
            Assert.Equal(0, Stage._bossCtrl._hp);
            Assert.Equal(GameManager.QuestType.Clear, GameDataManager.GetQuestType(0));
            Assert.Contains(TargetTileController.ChestType.Great, Player._earnedChestList);
            Assert.Equal(1, GameDataManager.GetAchievementCount(GameDataManager.AchievementID.KillMinos));
            // A landing after the end does not play the stage again.
            int turn = Stage._bossStageTurn;
            // Called directly to stand for a landing after the stage has ended. The turn count
            // must stay where it was.
            Stage.PlayBossStageAction();
            game.Run("wait 4");
            Assert.Equal(turn, Stage._bossStageTurn);
            // Back at the portal, the run waits for the level-up window.
            Assert.True(PlayUIController._sharedInstance._levelUpUICtrl.gameObject.activeInHierarchy);
            Assert.NotEqual(PlayerController.PlayerState.WaitInput, Player._playerState);
            // WaitForInput clicks the reward button whenever the level-up window shows, which is
            // what lets the player reach WaitInput again.
            game.WaitForInput();
            Assert.False(GameManager._sharedIntance._isBossStage);
            // The run goes on from the portal, still there.
            Assert.True(portal != null);
        }

        [Fact]
        public void AnUnsafeLandingIsHitAndTheBossRunsAwayWhenTheTurnsRunOut()
        {
            using var game = new GameSession();
            // With zero attack points, the test expects the boss still to have hit points left
            // when the turns run out.
            EnterThroughAPortal(game, 0);
            int hp = Player._playerHp;
            JumpToFloor(game, false);
            Assert.False(Stage._isSafeLanding);
            game.Run("wait 3");
            // The player loses exactly the boss's attack value from one hit.
            Assert.Equal(hp - Stage._bossCtrl._attack, Player._playerHp);

            // The hit leaves the player on a floor.
            game.Run("wait 4");
            // The unsafe landing took turn one, so five safe landings reach turn six. The seventh
            // pass is only reached if the stage has not ended by then.
            for (int i = 0; i < 7 && !Stage._isStageEnd; i++)
            {
                JumpToFloor(game, true);
                game.Run("wait 4");
            }
            Assert.True(Stage._isStageEnd);
            Assert.True(Stage._bossCtrl._hp > 0);
            // The final turn number matches the six turns shown on entry.
            Assert.Equal(6, Stage._bossStageTurn);
            game.Run("wait 5");
            Assert.False(GameManager._sharedIntance._isBossStage);
        }

        // The dungeon opens on weekends: its run is played through the host with the clock on a Saturday.
        [Fact]
        public void WeekendDungeonRunsToTheBossAndDeathOffersTheRevive()
        {
            // Walks up from the test binaries until a folder holds the solution file. If none
            // does, GetDirectoryName eventually yields null and Path.Combine throws, failing the
            // test.
            string hostDir = AppContext.BaseDirectory;
            string repo = hostDir;
            while (!File.Exists(Path.Combine(repo, "JumpWarrior.slnx"))) repo = Path.GetDirectoryName(repo);
            // The host is started with hostDir as its working directory. The test writes this save
            // file before each run, reads the result back from it, and deletes it in the finally
            // block.
            string prefs = Path.Combine(hostDir, "playerprefs.json");
            string examplePath = Path.Combine(repo, "host", "examples", "dungeon.txt");
            string[] example = File.ReadAllLines(examplePath);
            // Runs a dotnet program under faketime with the clock fixed to a Saturday. Input,
            // output and error are redirected, so the test can feed a script and collect what is
            // printed.
            Process OnASaturday(string program) => Process.Start(new ProcessStartInfo("faketime", "-f \"@2026-12-12 10:00:00\" dotnet " + program)
                { WorkingDirectory = hostDir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
            // Writes a save file with the tutorial cleared, the given experience and 27 attack
            // points. It then runs the host on the given lines and returns everything it printed.
            string Play(long exp, string[] input)
            {
                File.WriteAllText(prefs, "{\"IsTutorialClear\":1,\"PlayerExp\":\"" + exp + "\",\"AttackPoint\":27,\"FirstPurchasePopupDate\":\"2099-01-01 00:00:00\"}");
                using var host = OnASaturday("JumpWarriorHost.dll");
                // The whole script is written and the stream closed, so the host sees an end of
                // input. Output is read to the end before WaitForExit, so the child cannot block
                // on a full pipe.
                host.StandardInput.Write(string.Join("\n", input) + "\n");
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return output;
            }
            try
            {
                string output = Play(3200, example);

                Assert.Contains("_nameText: Lava Minotaur", output);
                Assert.Contains("EarnedChestUI(Clone)/_earnedChestText: Epic Chest", output);
                Assert.Contains("_tapToStartButtonText: TAP TO ENTER", output);
                Assert.Contains("button Canvas/ReviveUI/_adButton", output);
                Assert.Contains("PopupUI/_scriptText: No video is available", output);
                // Only the last screen dump is checked. The adventure button there means the run
                // has returned to the menu.
                Assert.Contains("button Canvas/MenuUIPanel/_adventureModeButton", output.Split("> screen").Last());
                string saved = File.ReadAllText(prefs);
                Assert.Contains("\"RiverOfFlame_Clear\":1", saved);
                Assert.Contains("\"RiverOfFlame_Death_Fall\":1", saved);
                Assert.Contains("\"SelectedMode\":1", saved);

                // Closer to level 11, the boss kill levels up: the level-up window's reward does not re-arm the dead player.
                output = Play(3600, example.Take(Array.IndexOf(example, "screen")).Concat(new[] { "screen", "click _getRewardButton", "wait 0.5", "press", "wait 1", "release", "wait 5", "screen", "quit" }).ToArray());
                Assert.Contains("LevelUpUI/_levelText: 11", output);
                // The final screen shows no revive button after the reward is taken.
                Assert.DoesNotContain("_adButton", output.Split("> screen").Last());
                Assert.DoesNotContain("RiverOfFlame_Death_Fall", File.ReadAllText(prefs));
            }
            finally { File.Delete(prefs); }

            // The revive on the boss stage needs a video made ready: this assembly's Main plays it in-process, on a Saturday too.
            using var revive = OnASaturday("JumpWarrior.Tests.dll \"" + examplePath + "\"");
            revive.StandardOutput.ReadToEnd();
            // Standard output is drained first. An unhandled failure in Main gives a non-zero exit
            // code, and standard error carries its message into the assert.
            string error = revive.StandardError.ReadToEnd();
            revive.WaitForExit();
            Assert.True(revive.ExitCode == 0, error);
        }

        // The dungeon example up to the boss stage; then a fall from the entrance and one from a floor, each revived
        // with a video: the player is back where it stood, waiting, with the same turn, and the next jump lands on a floor.
        static void Main(string[] args)
        {
            // Same setup as Play in the test above, but in-process: 27 attack points and a menu
            // start with 3200 experience.
            using var game = new GameSession();
            GameDataManager.SetGameData(GameDataManager.GameDataID.AttackPoint, 27);
            game.StartAtMenu(3200);
            // The first line of the script file is skipped. Playing stops at the first point where
            // the player waits for input inside the boss stage, and any later lines are left
            // unplayed.
            foreach (string line in File.ReadLines(args[0]).Skip(1))
            {
                game.Run(line);
                if (GameManager._sharedIntance._isBossStage && Player._playerState == PlayerController.PlayerState.WaitInput) break;
            }
            for (int fall = 0; fall < 2; fall++)
            {
                game.WaitForInput();
                // The position and turn are recorded before the fall, so the revive can be checked
                // against them.
                Vector3 stood = Player.transform.position, toBoss = Stage._bossCtrl.transform.position - stood;
                int turn = Stage._bossStageTurn;
                toBoss.y = 0;
                // Tries a spot 14 units away, turned 75 degrees to one side of the boss direction
                // and then to the other. It keeps the first spot more than 4 units from every
                // floor, so the jump lands on nothing. First() throws if both spots are near a
                // floor.
                game.JumpTo(new[] { 75f, -75f }.Select(a => stood + Quaternion.Euler(0, a, 0) * toBoss.normalized * 14f)
                    .First(spot => Stage._floorList.All(f => Flat(f.transform.position, spot) > 4f)));
                game.Run("wait 3");
                // Without a ready video, the revive's ad button leads only to a no-video popup.
                UnityEngine.Advertisements.Advertisement.MakeReadyForTest();
                game.Run("click _adButton");
                game.WaitForInput();
                // Exact equality: the revive returns the player to the very position recorded
                // before the jump.
                Assert.Equal(stood, Player.transform.position);
                Assert.Equal(turn, Stage._bossStageTurn);
                JumpToFloor(game, true);
                Assert.Equal(PlayerController.PlayerState.WaitBossAttackState, Player._playerState);
                // The landing after a revive still uses up one turn.
                Assert.Equal(turn + 1, Stage._bossStageTurn);
                game.Run("wait 4");
            }
        }
    }
}
