using System.Linq;
using UnityEngine;
using Xunit;

namespace JumpWarrior.Tests
{
    public class AdventureTests
    {
        /// <summary>
        /// This is read again on every use, so after a restart it points at the new game's player,
        /// not the old one.
        /// </summary>
        static PlayerController Player => PlayerController._sharedInstance;

        /// <summary>
        /// Split returns one piece more than there are matches, so this is the save count plus one:
        /// two saves give 3. Only differences between two calls are compared, so the extra one
        /// cancels out.
        /// </summary>
        static int Saves(GameSession game) => game.Log.ToString().Split("( SaveV2 code=0 ) received!").Length;

        [Fact]
        public void TutorialRetriesAFallThenPlaysThroughToTheRun()
        {
            using var game = new GameSession().Start();
            // A jump past the first stone is retried.
            game.Run("wait 3", "press", "wait 1", "release", "wait 5");
            Assert.Equal(GameManager.TutorialPhase.WaitRelease, GameManager._sharedIntance._tutorialPhase);
            Assert.Equal(PlayerController.PlayerState.WaitInput, Player._playerState);
            // Precision 1 compares after rounding to one decimal place. The player is back on the
            // start stone, not past it.
            Assert.Equal(0f, Player.transform.position.z, 1);

            bool skipped = false;
            // The cap of 20 jumps keeps a stuck tutorial from looping forever. It fails the
            // assertion after the loop instead.
            for (int i = 0; i < 20 && !GameDataManager.GetIsTutorialClear(); i++)
            {
                game.WaitForInput();
                // The flag makes the deliberate miss happen once. Missing on every pass would keep
                // the step from ever advancing.
                if (GameManager._sharedIntance._tutorialPhase == GameManager.TutorialPhase.ThreeTimeFixedJumpPhase1 && !skipped)
                {
                    // A landing on the stone past the aimed one is a miss too: the step starts again.
                    skipped = true;
                    var aimed = Player._nextTargetTransform;
                    game.JumpTo(aimed.position + new Vector3(0, 0, 10f));
                    game.Run("wait 2");
                    game.WaitForInput();
                    Assert.Equal(GameManager.TutorialPhase.ThreeTimeFixedJumpPhase1, GameManager._sharedIntance._tutorialPhase);
                    // It is the same transform object, so the step re-aims at the stone it had,
                    // not a newly made one.
                    Assert.Same(aimed, Player._nextTargetTransform);
                }
                if (GameManager._sharedIntance._tutorialPhase == GameManager.TutorialPhase.NormalAttackEndPhase)
                {
                    Assert.Contains("_tutorialUI/Text: Jump onto the monster to attack it!", game.Screen());
                }
                game.JumpTo(Player._nextTargetTransform.position);
                game.Run("wait 0.5");
                if (GameManager._sharedIntance._tutorialPhase == GameManager.TutorialPhase.NormalAttackEndPhase)
                {
                    game.Run("wait 1.5");
                    // Time is stopped while the attack panel shows, and the run goes on only after
                    // the click below.
                    Assert.Equal(0f, Time.timeScale);
                    game.Run("click _attackTutorialUI");
                }
            }
            Assert.True(GameDataManager.GetIsTutorialClear());
            game.Run("wait 6");
            game.WaitForInput();
            Assert.Equal(0, Player._currTileIndex);
            Assert.Equal(GameManager.TutorialPhase.None, GameManager._sharedIntance._tutorialPhase);
            // Once the tutorial is cleared, the real run starts from tile index 0 and builds its
            // way ahead.
            Assert.True(GameManager._sharedIntance.GetTileTransform().Count > 3);
        }

        [Fact]
        public void JumpsLandOnTheStoneTheHoldAndAimReachAndPassedTilesLeave()
        {
            using var game = new GameSession().StartAdventure();
            TargetTileController first = null;
            for (int i = 0; i < 4; i++)
            {
                var next = game.NextTile();
                // ??= keeps the tile of the first jump only.
                first ??= next;
                game.JumpTo(next._monsterObj.transform.position);
                Assert.Equal(next._index, Player._currTileIndex);
                Assert.Contains("_progressText: " + next._index, game.Screen());
                game.Run("wait 2");
            }
            // Each landing adds one Jump achievement, so 4 landings give 4.
            Assert.Equal(4, GameDataManager.GetAchievementCount(GameDataManager.AchievementID.Jump));
            // Unity's == reports a destroyed object as null. The C# reference is still set, so
            // Assert.Null would fail here.
            Assert.True(first == null);
            var tiles = GameManager._sharedIntance.GetTileTransform();
            // Tiles more than 31 behind the player are gone, and new ones are placed more than 60
            // ahead.
            Assert.All(tiles, t => Assert.True(t.position.z > Player.transform.position.z - 31f));
            Assert.True(tiles.Max(t => t.position.z) > Player.transform.position.z + 60f);
        }

        [Fact]
        public void NormalAttacksTradeBlowsAndFatalitiesKillAtOnce()
        {
            using var game = new GameSession();
            // The quest is set before the start so that it is in place when the run begins.
            GameDataManager.SetQuestReceiveCount(4);
            GameDataManager.SetQuestType(0, GameManager.QuestType.NormalAttackKill);
            GameDataManager.SetQuestRequiredCount(0, 10);
            // The run starts with 1000 exp, so a larger total afterwards shows the kill paid
            // experience.
            game.StartAdventure(exp: 1000);

            var tile = game.PlaceTile(TargetTileController.TileType.MonsterTile);
            var monster = tile._monsterObj.GetComponent<MonsterController>();
            // Landing 2.4 to the side of the monster gives a normal attack, where both sides lose
            // hp. Landing 1.2 to the side, below, gives a fatality.
            game.JumpTo(monster.transform.position + new Vector3(2.4f, 0, 0));
            Assert.Equal(1, Player._normalAttackCnt);
            game.Run("wait 3");
            Assert.Equal(0, monster._hp);
            Assert.True(Player._playerHp < Player._paramCtrl.GetHealth());
            Assert.True(GameManager._sharedIntance._goldCount > 0);
            // The run started with 0 gold, so the saved gold equals what this run earned.
            Assert.Equal(GameManager._sharedIntance._goldCount, (int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold));
            Assert.True((long)GameDataManager.GetGameData(GameDataManager.GameDataID.PlayerExp) > 1000);
            Assert.Equal(1, GameDataManager.GetQuestClearCount(0));
            Assert.Equal(1, GameDataManager.GetAchievementCount(GameDataManager.AchievementID.SuccessNormalAttack));

            tile = game.PlaceTile(TargetTileController.TileType.MonsterTile);
            monster = tile._monsterObj.GetComponent<MonsterController>();
            game.JumpTo(monster.transform.position + new Vector3(1.2f, 0, 0));
            game.Run("wait 1");
            Assert.Equal(0, monster._hp);
            Assert.Equal(1, Player._fatalityCnt);
            // A fatality starts the combo at 1, and a normal attack does not.
            Assert.Equal(1, GameManager._sharedIntance._comboCount);
            Assert.Contains("_comboText: 1", game.Screen());
            Assert.Equal(1, GameDataManager.GetAchievementCount(GameDataManager.AchievementID.SuccessFatality));
        }

        [Fact]
        public void LevelUpOpensTheLevelUpWindowAndTheRunGoesOn()
        {
            // 95 exp is close enough that one monster's experience reaches level 2.
            using var game = new GameSession().StartAdventure(exp: 95);
            var tile = game.PlaceTile(TargetTileController.TileType.MonsterTile);
            game.JumpTo(tile._monsterObj.transform.position);
            game.Run("wait 4");
            Assert.Equal(2, Player._paramCtrl._characterLevel);
            Assert.Contains("LevelUpUI/_levelText: 2", game.Screen());
            Assert.Contains("LevelUpUI/_remainStatPointText: 3", game.Screen());
            game.Run("click _getRewardButton");
            Assert.Contains(TargetTileController.ChestType.Small, Player._earnedChestList);
            // WaitForInput also clicks away a level-up window, should one appear again.
            game.WaitForInput();
            Assert.Equal(PlayerController.PlayerState.WaitInput, Player._playerState);
        }

        [Fact]
        public void EventTilesGiveBuffsChestsTicketsWheelRewardsAndWaypoints()
        {
            using var game = new GameSession().StartAdventure();
            var shrine = game.PlaceTile(TargetTileController.TileType.Shrine);
            // The type is set before the landing, which is when the shrine gives its buff.
            shrine._shrineType = TargetTileController.ShrineType.Attack;
            game.JumpTo(shrine._monsterObj.transform.position);
            Assert.Equal(3, Player._attackBonusCount);
            Assert.Contains("_shrineBuffIconImage0/Text: 3", game.Screen());

            var chest = game.PlaceTile(TargetTileController.TileType.Chest);
            chest._chestType = TargetTileController.ChestType.Large;
            game.JumpTo(chest._monsterObj.transform.position);
            game.Run("wait 3");
            Assert.Contains("_chestCountText1: x1", game.Screen());

            int tickets = GameDataManager.GetTimeTrialCount();
            var key = game.PlaceTile(TargetTileController.TileType.KeyTile);
            game.JumpTo(key._monsterObj.transform.position);
            Assert.Equal(tickets + 1, GameDataManager.GetTimeTrialCount());
            Assert.Contains("_masterTicketText: x " + (tickets + 1), game.Screen());

            var wheel = game.PlaceTile(TargetTileController.TileType.WheelOfFortune);
            game.JumpTo(wheel._monsterObj.transform.position);
            game.Run("wait 2");
            // One of the two comes from the Large chest tile above, so the wheel added one Great
            // or Large chest.
            Assert.Equal(2, Player._earnedChestList.Count(c => c == TargetTileController.ChestType.Great || c == TargetTileController.ChestType.Large));

            var waypoint = game.PlaceTile(TargetTileController.TileType.Waypoint);
            game.JumpTo(waypoint._monsterObj.transform.position);
            Assert.Equal(1, (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointLevel));
            Assert.Equal(waypoint._index, (int)GameDataManager.GetGameData(GameDataManager.GameDataID.WaypointPos));
            // From a waypoint, as from a start at one, jumps land where aimed.
            var monster = game.PlaceTile(TargetTileController.TileType.MonsterTile);
            game.JumpTo(monster._monsterObj.transform.position);
            Assert.Equal(1, Player._haymakerCnt);

            // This restarts the app on the same saved data, so the waypoint survives.
            game.StartAtMenu();
            game.Run("click _adventureModeButton", "wait 8");
            Assert.Equal(waypoint._index, Player._currTileIndex);
            Assert.Contains("_progressText: " + waypoint._index, game.Screen());
            Assert.Equal(PlayerController.PlayerState.WaitInput, Player._playerState);
            monster = game.PlaceTile(TargetTileController.TileType.MonsterTile);
            game.JumpTo(monster._monsterObj.transform.position);
            // Player is now the restarted game's player, so this count of 1 comes from this jump
            // alone.
            Assert.Equal(1, Player._haymakerCnt);
        }

        [Fact]
        public void DeathShowsTheRecordThenTheGameOverWhichSavesAndLeads()
        {
            using var game = new GameSession().StartAdventure(gold: 50);
            var tile = game.NextTile();
            game.JumpTo(tile._monsterObj.transform.position);
            game.Run("wait 2");
            game.WaitForInput();
            // A press released at once makes the shortest jump, and the player dies from it.
            game.Run("wait 0.2", "press", "release", "wait 4.5");
            Assert.Equal(PlayerController.PlayerState.Death, Player._playerState);
            Assert.Contains("MyRecordUI/_recordText: " + tile._index, game.Screen());
            // The record is the index of the last tile reached, and it is saved as the best score.
            Assert.Equal(tile._index, GameDataManager.GetBestScore());

            game.Run("wait 3");
            Assert.Contains("button Canvas/GameOverUI/_goToMainButton", game.Screen());
            Assert.Contains("GameOverUI/_goldText: " + (int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold), game.Screen());
            Assert.Contains("button Canvas/GameOverUI/_gachaButton (disabled)", game.Screen());
            game.Run("click _freeGoldButton");
            // With no ad ready, the free-gold button only shows this popup.
            Assert.Contains("PopupUI/_scriptText: No video is available", game.Screen());
            int saves = Saves(game);
            game.Run("click _okButton", "click _restartButton", "wait 1");
            Assert.Equal(saves + 1, Saves(game));
            game.Run("wait 1");
            Assert.Equal(PlayerController.PlayerState.WaitInput, Player._playerState);

            game.Run("wait 1.2", "press", "release", "wait 8");
            Assert.Contains("Play Interstitial", game.Log.ToString());
            game.Run("click _goToMainButton", "wait 2");
            Assert.Contains("button Canvas/MenuUIPanel/_adventureModeButton", game.Screen());
        }
    }
}
