/*
 * Drives the menu screens through a session started at the main menu. Each test clicks named
 * buttons with host commands, then checks the printed screen dump, the saved game data, the log or
 * the static singletons. Some tests change saved data before the start, or restart the app with
 * Start to see what persists. The fake store, ads, reachability and the loopback server stand in
 * for outside services. Static settings such as reachability are put back in finally blocks, since
 * all tests share one process.
 */
using System;
using System.Net.Http;
using UnityEngine;
using Xunit;

namespace JumpWarrior.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Adds up the level of every item in all four equipment types, so granting an item shows
        /// as a rise in the total.
        /// </summary>
        static int LevelSum()
        {
            int sum = 0;
            for (int type = 0; type < 4; type++)
                for (int i = 0; i < Constants._equipmentCount[type]; i++)
                    sum += GameDataManager.GetEquipmentLevel((PlayerCostumeController.EquipmentType)type, i);
            return sum;
        }

        [Fact]
        public void BottomTabsOpenTheirScreensAndTheBackKeyReturnsToTheMainTab()
        {
            using var game = new GameSession().StartAtMenu();
            game.Run("click MenuTabButton0");
            Assert.Contains("BlacksmithUI/_equipmentNameText: Wooden Sword", game.Screen());
            game.Run("click MenuTabButton1", "wait 0.1");
            Assert.Contains("MarketUI/ChestSelectButton0/Text: 12 Chests", game.Screen());
            Assert.DoesNotContain("BlacksmithUI/", game.Screen());
            game.Run("click MenuTabButton2", "back");
            string screen = game.Screen();
            Assert.DoesNotContain("CharacterStatUI/", screen);
            Assert.Contains("button Canvas/MenuUIPanel/SettingUI/_settingOnOffButton", screen);
        }

        [Fact]
        public void MarketOpensTheFreeChestThenSellsTheLargeChestForGold()
        {
            using var game = new GameSession().StartAtMenu(gold: 1500);
            int levels = LevelSum();
            // Opens the free chest and waits through its animation. The one item it grants raises
            // the level total by exactly one.
            game.Run("click MenuTabButton1", "wait 1", "click _openButton", "wait 2", "release", "wait 5");
            Assert.Contains("OpenChestUI/_gachaNameText:", game.Screen());
            Assert.Equal(levels + 1, LevelSum());
            game.Run("click OKButton", "wait 3");
            Assert.Contains("ChestSelectButton3/Text: 00:00:5", game.Screen());
            Assert.Contains("button Canvas/MarketUI/_openButton (disabled)", game.Screen());

            game.Run("click _buyLargeChestButton", "wait 2", "release", "wait 5");
            // With 1500 gold to start, 500 left means the large chest cost 1000.
            Assert.Equal(500, (int)GameDataManager.GetGameData(GameDataManager.GameDataID.Gold));
            Assert.Equal(levels + 2, LevelSum());
            game.Run("click OKButton", "wait 3", "click ChestSelectButton3");
            Assert.Contains("button Canvas/MarketUI/_buyLargeChestButton (disabled)", game.Screen());

            // The fourth free chest waits an hour, the step between six minutes and six hours.
            GameDataManager.SetGameData(GameDataManager.GameDataID.FreeChestGetCount, 3);
            // A third free chest taken and a recharge time of "0" are saved, and Start restarts
            // the app so it reloads them.
            GameDataManager.SetGameData(GameDataManager.GameDataID.FreeChestRechargeTime, "0");
            game.Start().Run("wait 2", "click MenuTabButton1", "wait 1", "click _openButton");
            Assert.Contains("ChestSelectButton3/Text: 00:59:5", game.Screen());
        }

        [Fact]
        public void ChestRarityRulesLimitWhatEachChestCanGive()
        {
            using var game = new GameSession().StartAtMenu();
            // Chest contents are random, so thirty draws of each type give a below-floor result
            // many chances to show. The comparison relies on the order of the Rarity values.
            for (int i = 0; i < 30; i++)
            {
                Vector2 epic = MarketUIController.GetEquipmentFromChest(TargetTileController.ChestType.Epic);
                Assert.True(EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity((PlayerCostumeController.EquipmentType)(int)epic.x, (int)epic.y) >= EquipmentInfoManager.Rarity.Magic);
                Vector2 great = MarketUIController.GetEquipmentFromChest(TargetTileController.ChestType.Great);
                Assert.True(EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity((PlayerCostumeController.EquipmentType)(int)great.x, (int)great.y) >= EquipmentInfoManager.Rarity.Uncommon);
            }
        }

        [Fact]
        public void InAppChestsEndInThePurchaseFailedPopupAndOfflineInTheNetworkPopup()
        {
            using var game = new GameSession().StartAtMenu();
            game.Run("click MenuTabButton1", "click ChestSelectButton0");
            // The store refuses the first purchase, which ends in the failure popup with no
            // loading screen left behind.
            Assert.Contains("_buyButton/PriceText: $9.99", game.Screen());
            game.Run("click _buyButton");
            Assert.Contains("PopupUI/_titleText: PURCHASE FAILED", game.Screen());
            Assert.DoesNotContain("LoadingUI", game.Screen());

            // A purchase the store lets through still has its receipt refused: no chests.
            game.Run("click _okButton");
            // The next purchase passes the store, but the receipt check refuses it. The log shows
            // this, and neither the loading screen nor any popup stays open.
            UnityEngine.Purchasing.FakeStore.ApproveNextPurchase();
            game.Run("click _buyButton");
            Assert.Contains("Invalid receipt, not unlocking content", game.Log.ToString());
            Assert.False(GameUIController._sharedInstance._loadingUICtrl.gameObject.activeSelf);
            Assert.DoesNotContain("PopupUI/", game.Screen());

            game.Run("click _okButton");
            // Reachability is a static setting and is restored in the finally block, so later
            // tests run online.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                game.Run("click _buyButton");
                Assert.Contains("PopupUI/_titleText: NO CONNECTION", game.Screen());
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        [Fact]
        public void BlacksmithFocusesSortsEquipsAndShowsTheBracelet()
        {
            using var game = new GameSession();
            // Saved before the menu starts, so the blacksmith shows one new item. Focusing that
            // item clears the count.
            GameDataManager.SetEquipmentLevel(PlayerCostumeController.EquipmentType.Weapon, 1, 2);
            GameDataManager.SetIsNewEquipment(PlayerCostumeController.EquipmentType.Weapon, 1, true);
            game.StartAtMenu();
            game.Run("click MenuTabButton0");
            Assert.Contains("text   Canvas/BlacksmithUI/_newNotiCountText0: 1", game.Screen());

            game.Run("click ArmoryItem1");
            string screen = game.Screen();
            Assert.Contains("_equipmentNameText: Iron Sword", screen);
            Assert.Contains("_focusedRarityText: [Uncommon]", screen);
            Assert.Contains("_focusedLevelText: LV 2", screen);
            Assert.Contains("_focusedStatText0: 7", screen);
            Assert.Contains("_focusedStatText1: Fatality 3%", screen);
            Assert.DoesNotContain("_newNotiCountText0", screen);

            game.Run("click _sortingButton");
            // The [\s\S]* pattern crosses line breaks, so this checks the order of names down the
            // whole screen after sorting.
            Assert.Matches("NameText: Rune Blade[\\s\\S]*NameText: Iron Sword[\\s\\S]*NameText: Wooden Sword", game.Screen());

            game.Run("click _equipButton");
            Assert.Equal(1, GameDataManager.GetEquipmentIndex(PlayerCostumeController.EquipmentType.Weapon));
            var costume = PlayerController._sharedInstance.GetComponent<PlayerCostumeController>();
            Assert.True(costume._weaponRenderer[1].enabled);
            Assert.False(costume._weaponRenderer[0].enabled);
            Assert.Contains("_equipButtonText: EQUIPPED", game.Screen());

            // A helm shows on the helm model with its own texture; the weapon model keeps its own.
            var blacksmith = BlacksmithUIController._sharedInstance;
            game.Run("click EquipmentTab1", "click ArmoryItem2");
            Assert.Equal("HelmTexture2", blacksmith._focusedHelmObj.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
            Assert.Equal("WeaponTexture1_0", blacksmith._focusedWeaponObj.GetComponent<Renderer>().sharedMaterial.mainTexture.name);

            game.Run("click EquipmentTab4");
            Assert.Contains("_braceletUICtrl/_gemUI3/StatText0: - Attack +2%", game.Screen());
        }

        [Fact]
        public void StatPointsRaiseTheStatAndTheResetAsksForAnAdThatNeverComes()
        {
            // 300 experience leaves six stat points. One point in health raises the player's
            // health by 5.
            using var game = new GameSession().StartAtMenu(exp: 300);
            int health = PlayerController._sharedInstance._paramCtrl.GetHealth();
            game.Run("click MenuTabButton2");
            Assert.Contains("_remainStatPointText: 6", game.Screen());
            game.Run("click _statSlotUI0/PlusButton");
            Assert.Equal(1, (int)GameDataManager.GetGameData(GameDataManager.GameDataID.HealthPoint));
            Assert.Equal(health + 5, PlayerController._sharedInstance._paramCtrl.GetHealth());
            Assert.Contains("_remainStatPointText: 5", game.Screen());

            // With no video ready, the reset only shows a popup and the spent point stays.
            game.Run("click _resetStatPointButton");
            Assert.Contains("PopupUI/_scriptText: No video is available right now.", game.Screen());
            Assert.Equal(1, (int)GameDataManager.GetGameData(GameDataManager.GameDataID.HealthPoint));

            // Once an ad is there and watched to its end, the points come back.
            UnityEngine.Advertisements.Advertisement.MakeReadyForTest();
            game.Run("click _okButton", "click _resetStatPointButton");
            Assert.Equal(0, (int)GameDataManager.GetGameData(GameDataManager.GameDataID.HealthPoint));
            Assert.Contains("_remainStatPointText: 6", game.Screen());

            // A run started from the same menu has the health the window shows.
            game.Run("click _statSlotUI0/PlusButton", "back", "click _adventureModeButton");
            game.WaitForInput();
            Assert.Contains("_currentHpText: " + (health + 5) + "/" + (health + 5), game.Screen());
        }

        [Fact]
        public void SettingsSwitchesPersistAndTheLanguageButtonReloadsTheGame()
        {
            using var game = new GameSession().StartAtMenu();
            // Toggles music, effects and push notifications, then opens the fan page. Muting
            // leaves the listener volume at 0.
            game.Run("click _settingOnOffButton", "click _bgmOnOffButton", "click _sfxOnOffButton", "click _pushOnOffButton", "click _fanPageButton");
            Assert.True(AudioManager.GetSharedInstance().IsBgmMute());
            Assert.True(AudioManager.GetSharedInstance().IsSfxMute());
            Assert.Equal(0f, AudioListener.volume);
            // An interstitial shown and closed leaves the effects muted.
            GoogleMobileAds.Api.InterstitialAd.MakeReadyForTest();
            AdMobManager.GetSharedInstance().SetOnInterstitialAd();
            game.Run("wait 0.2");
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(GameDataManager.GetIsPushNotificationOn());
            Assert.Contains("OpenURL: https://fanpage.example/game", game.Log.ToString());

            // The old manager is kept to compare after the language reload: it then compares equal
            // to null, while a new instance has taken its place.
            var manager = GameManager._sharedIntance;
            game.Run("click _languageButton0", "wait 1");
            Assert.True(manager == null);
            Assert.NotNull(GameManager._sharedIntance);
            Assert.Equal(0, GameDataManager.GetSelectedLanguageIndex());
            Assert.Contains("_masterTicketText: x 5", game.Screen());
        }

        [Fact]
        public void QuestWindowShowsItsSlotsSkipsAndRefreshesAClearedQuest()
        {
            // Opens the quest window with 7000 experience; the three slots show the quests checked
            // below.
            using var game = new GameSession().StartAtMenu(exp: 7000);
            game.Run("click _questButton");
            string screen = game.Screen();
            Assert.Contains("QuestSlot0/QuestProgressUI/ClearCountText: 0 / 5", screen);
            Assert.Contains("QuestSlot1/QuestProgressUI/QuestTitle: Fatality", screen);
            Assert.Contains("QuestSlot2/QuestProgressUI/QuestTitle: Goblin Slayer", screen);

            // Skipping replaces the quest in slot 2, and that slot's skip button disappears.
            game.Run("click QuestSkipButton2");
            Assert.Contains("QuestSlot2/QuestProgressUI/QuestTitle: Fatality Master", game.Screen());
            Assert.DoesNotContain("button Canvas/QuestUI/QuestSkipButton2", game.Screen());

            game.Run("click _okButton");
            // A slot saved as Clear is refreshed when the window reopens: it waits two hours and
            // its type becomes None.
            GameDataManager.SetQuestType(1, GameManager.QuestType.Clear);
            game.Run("click _questButton");
            // The frog hunt keeps its monster after the goblin quest came into another slot.
            Assert.Contains("QuestSlot0/QuestProgressUI/QuestTitle: Hunt Frog", game.Screen());
            Assert.Contains("QuestSlot1/WaitQuestUI/NextStartTimeText: 02:00:00", game.Screen());
            Assert.Equal(GameManager.QuestType.None, GameDataManager.GetQuestType(1));
        }

        [Fact]
        public void MasterKeyWindowOpensFromTheTicketButtonAndWhenNoTicketIsLeft()
        {
            using var game = new GameSession();
            // No tickets are saved before the start. Clicking time trial twice then opens the
            // purchase window, and the ticket count stays 0.
            GameDataManager.SetTimeTrialCount(0);
            game.StartAtMenu(exp: 1000);
            game.Run("click _masterTicketButton");
            Assert.Contains("MasterKeyInAppUI/_buyButton0/Text: $1.99", game.Screen());
            game.Run("click _closeButton");
            Assert.DoesNotContain("MasterKeyInAppUI/", game.Screen());

            game.Run("click _timeTrialModeButton", "click _timeTrialModeButton");
            Assert.Contains("MasterKeyInAppUI/_buyButton1/Text:", game.Screen());
            Assert.Equal(0, GameDataManager.GetTimeTrialCount());
        }

        [Fact]
        public void DailyOfferShowsOnceADayAfterTheStart()
        {
            // StartAtMenu is not used here, so the daily offer date is unset and the first start
            // shows the offer. "Don't show" saves today's date, so a restart the same day skips
            // it.
            using var game = new GameSession();
            GameDataManager.SetIsTutorialClear(true);
            game.Start().Run("wait 2");
            Assert.Contains("DailyFirstPurchaseUI/_contentsUIAnchor0/ChestText: Epic Chest x2", game.Screen());
            game.Run("click DontShowButton");
            Assert.DoesNotContain("DailyFirstPurchaseUI/", game.Screen());
            Assert.Equal(DateTime.Today, DateTime.Parse(PlayerPrefs.GetString("FirstPurchasePopupDate")));

            game.Start().Run("wait 2");
            Assert.DoesNotContain("DailyFirstPurchaseUI/", game.Screen());
        }

        [Fact]
        public void TimeTrialWaitsForLevelFiveAndGameCenterAsksToSignIn()
        {
            // 300 experience is below level 5, so time trial stays locked.
            using var game = new GameSession().StartAtMenu(exp: 300);
            game.Run("click _timeTrialModeButton");
            Assert.Contains("PopupUI/_scriptText: The time trial opens at level 5.", game.Screen());
            game.Run("click _okButton", "click _gameCenterButton");
            Assert.Contains("PopupUI/_scriptText: Sign in to Google Play Games", game.Screen());
        }

        [Fact]
        public void RankingComesFromTheServerAndTheSeasonRewardArrivesAsMail()
        {
            // Submits a rank, ends the season through the local server, then submits a second
            // distance. A restart then receives the season result; after another restart, the
            // ranking shows the 50.00m entry at first place.
            using var game = new GameSession().Start();
            game.Run("wait 2");
            AuthorizeManager.GetSharedInstance().AddTimeTrialRank(123.5f, 20f, 1, 2, 3);
            game.Run("wait 0.1");
            new HttpClient().GetStringAsync("http://127.0.0.1:" + game.Server.Port + "/admin/end-season").Wait();
            AuthorizeManager.GetSharedInstance().AddTimeTrialRank(50f, 20f, 1, 0, 0);
            GameDataManager.SetIsTutorialClear(true);
            PlayerPrefs.SetString("FirstPurchasePopupDate", DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"));
            game.Run("wait 0.1");
            // The reward shows from the start after the mail came.
            game.Start().Run("wait 2");
            Assert.Equal(1, PlayerPrefs.GetInt("TimeTrialSeasonResult"));
            game.Start().Run("wait 2");

            game.Run("click _timeTrialRankButton");
            string screen = game.Screen();
            Assert.Contains("_timeTrialRankButton/RankText: #1", screen);
            Assert.Contains("RankingItem0/DistanceText: 50.00m", screen);
            game.Run("back", "click _timeTrialRewardButton");
            Assert.Contains("button Canvas/TimeTrialRewardUI/_getRewardButton", game.Screen());
            int tickets = GameDataManager.GetTimeTrialCount();
            // Accepting the reward mail adds 30 tickets and clears the saved season result.
            game.Run("click _getRewardButton", "wait 0.1");
            Assert.Contains("( AcceptMail code=0 ) received! : {\"code\":0", game.Log.ToString());
            Assert.Equal(tickets + 30, GameDataManager.GetTimeTrialCount());
            Assert.Equal(0, PlayerPrefs.GetInt("TimeTrialSeasonResult"));
        }

        [Fact]
        public void BackKeyClosesTheTopWindowThenAsksToQuit()
        {
            // The first back press closes the open window. The second asks to quit, and confirming
            // sets the engine's quit request.
            using var game = new GameSession().StartAtMenu();
            game.Run("click _masterTicketButton", "back");
            Assert.DoesNotContain("MasterKeyInAppUI/", game.Screen());
            game.Run("back");
            Assert.Contains("PopupUI/_titleText: QUIT", game.Screen());
            game.Run("click _okButton");
            Assert.True(Engine.QuitRequested);
        }
    }
}
