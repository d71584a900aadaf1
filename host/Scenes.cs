/*
 * Builds three scenes in code rather than from scene files. Register hands each builder to Engine
 * under its scene name. Each builder creates root objects with their components, then fills the
 * public fields of those components with newly made child objects. Root and Child create and
 * parent objects, and Children fills array fields. Field, Hidden and Wire look fields up by name
 * through reflection and store the new child, or its component, in them. Child adds every
 * component while the object is still active and only then applies the requested active state, so
 * panels built inactive are hidden after setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace JumpWarriorHost
{
    /// <summary>The game's scenes: the root objects and the components each scene holds; the engine stand-in fills the rest.</summary>
    public static class Scenes
    {
        /// <summary>
        /// Only the builder delegates are handed over here; no object exists until Engine runs a
        /// builder for its name.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("CIScene", BuildCIScene);
            Engine.RegisterScene("GameScene", BuildGameScene);
            Engine.RegisterScene("TestWeb", BuildTestWeb);
        }

        static GameObject Root(string name, params Type[] components)
        {
            var go = new GameObject(name);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// SetParent with false keeps the local position, rotation and scale as created instead of
        /// preserving world placement, so every child starts at its parent's origin.
        /// </summary>
        static GameObject Child(GameObject parent, string name, bool active, params Type[] components)
        {
            var go = Root(name, components);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        // A serialized array the scene sets to its own length.
        static T[] Children<T>(GameObject parent, string name, int count) where T : class
        {
            // Children are named by appending the index, so a count of 4 with "ChestAnchor" gives
            // ChestAnchor0 to ChestAnchor3; a count of 0 returns an empty array and creates
            // nothing.
            var result = new T[count];
            for (int i = 0; i < count; i++)
            {
                var child = Child(parent, name + i, true);
                // GameObject is not a component, so for it the child itself is stored; any other T
                // is added as a component and the cast returns that component.
                result[i] = typeof(T) == typeof(GameObject) ? child as T : child.AddComponent(typeof(T)) as T;
            }
            return result;
        }

        // Serialized fields of the owner that the scene holds under the given parent.
        static void Field(Component owner, GameObject parent, params string[] fields)
        {
            foreach (var name in fields)
            {
                // GetField with no binding flags finds only public fields, so a private or
                // misspelled name leaves info null and the next line throws.
                var info = owner.GetType().GetField(name);
                // A GameObject field gets a bare child; any other field type must be a component
                // type, which is added to a child named after the field and then written back
                // through reflection.
                var child = Child(parent, name, true, info.FieldType == typeof(GameObject) ? new Type[0] : new[] { info.FieldType });
                info.SetValue(owner, info.FieldType == typeof(GameObject) ? child : child.GetComponent(info.FieldType));
            }
        }

        // Serialized fields that start hidden.
        static void Hidden(Component owner, params string[] fields)
        {
            Field(owner, owner.gameObject, fields);
            // Find searches direct children by name, which matches because Field parented each new
            // child to the owner under the field's own name.
            foreach (var name in fields) owner.transform.Find(name).gameObject.SetActive(false);
        }

        // A button the scene wires to a method in the inspector.
        static Button Wire(Component owner, string field, UnityEngine.Events.UnityAction action)
        {
            var button = Child(owner.gameObject, field, true, typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(action);
            // Unlike Field, a name with no public field is tolerated: the null-conditional skips
            // the assignment and the button keeps its listener, which the EquipmentTab names below
            // rely on.
            owner.GetType().GetField(field)?.SetValue(owner, button);
            return button;
        }

        // The blacksmith's equipment tabs, sorting and equip buttons.
        static void BuildBlacksmith(GameObject blacksmithUI)
        {
            var blacksmith = blacksmithUI.GetComponent<BlacksmithUIController>();
            blacksmith._equipmentUITab = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                // Copying the loop index gives each listener its own value 0 to 4; capturing i
                // directly would make every tab pass 5, the value i holds once the loop ends.
                int type = i;
                blacksmith._equipmentUITab[i] = Wire(blacksmith, "EquipmentTab" + i, () => blacksmith.EquipmentButtonEvent(type)).gameObject;
            }
            Wire(blacksmith, "_sortingButton", blacksmith.SortingButtonEvent);
            Wire(blacksmith, "_equipButton", blacksmith.EquipButtonEvent);
        }

        // The market's chest anchors: 12, 6, 1 and 1 chests in a row in front of its chest camera, so that a tap
        // at the screen's centre picks the nearest chest still shown.
        static void BuildMarket(GameObject marketUI)
        {
            var market = marketUI.GetComponent<MarketUIController>();
            // The chest room is away from the play area.
            marketUI.transform.localPosition = new Vector3(0, 1000, 0);
            // Select buttons and anchors are built with the same count, so index a names one
            // button and one row.
            market._chestSelectButton = Children<Button>(marketUI, "ChestSelectButton", 4);
            market._chestAnchor = Children<GameObject>(marketUI, "ChestAnchor", 4);
            int[] chestCount = { 12, 6, 1, 1 };
            for (int a = 0; a < 4; a++)
                for (int i = 0; i < chestCount[a]; i++)
                {
                    var chest = Child(market._chestAnchor[a], "Chest" + i, true, typeof(BoxCollider));
                    // Chests step 0.5 along z from 5, so a row of 12 runs from z 5 to z 10.5 in
                    // front of its anchor.
                    chest.transform.localPosition = new Vector3(0, 0, 5 + i * 0.5f);
                    // A depth of 0.4 against a spacing of 0.5 leaves a 0.1 gap, so neighbouring
                    // chest colliders never overlap.
                    chest.GetComponent<BoxCollider>().size = new Vector3(1, 1, 0.4f);
                    Child(chest, "ChestModel", true, typeof(Animation));
                }
        }

        static void BuildCIScene()
        {
            Root("CISceneUIController", typeof(CISceneUIController));
            Root("PlugInManager", typeof(PlugInManager));
        }

        static void BuildTestWeb()
        {
            Root("TestWeb", typeof(TestWeb));
        }

        static void BuildGameScene()
        {
            // The portal tile is set when the player lands on one: the scene leaves it empty.
            Hidden(Root("GameManager", typeof(GameManager)).GetComponent<GameManager>(), "_bossPortalTile");
            Root("AndroidBackButtonManager", typeof(AndroidBackButtonManager));
            Root("Background", typeof(BackgroundManager), typeof(EnvironmentManager));

            var camera = Root("Main Camera", typeof(Camera), typeof(CameraController));
            // The MainCamera tag is what Camera.main looks up, so code reaching the camera that
            // way finds this one.
            camera.tag = "MainCamera";

            var player = Root("Player", typeof(Rigidbody), typeof(BoxCollider), typeof(Animation), typeof(PlayerParameterController),
                typeof(PlayerCostumeController), typeof(PlayerController), typeof(PlayerCollisionController));
            player.tag = "Player";
            var body = player.GetComponent<BoxCollider>();
            // Centre 1 and height 2 make the box span y 0 to 2, putting the object's origin at the
            // feet.
            body.center = new Vector3(0, 1, 0);
            body.size = new Vector3(1, 2, 1);

            // The fall-death floor that follows the camera.
            var floor = Root("Floor", typeof(Rigidbody), typeof(BoxCollider), typeof(FloorController));
            floor.GetComponent<Rigidbody>().isKinematic = true;
            var floorCollider = floor.GetComponent<BoxCollider>();
            floorCollider.isTrigger = true;
            // The trigger spans y -19 to -17 relative to the floor object, 80 wide and 400 deep.
            floorCollider.center = new Vector3(0, -18, 0);
            floorCollider.size = new Vector3(80, 2, 400);

            Root("BossStage", typeof(BossStageController));
            // The Minotaur's kinematic body carries the trigger of its charge.
            var boss = Root("Minotaur", typeof(Rigidbody), typeof(BossController)).GetComponent<BossController>();
            boss.GetComponent<Rigidbody>().isKinematic = true;
            var attack = Child(boss.gameObject, "_attackCollider", true, typeof(BoxCollider)).GetComponent<BoxCollider>();
            boss._attackCollider = attack;
            attack.isTrigger = true;
            // With centre z 1 and depth 1, the charge trigger reaches from 0.5 to 1.5 in front of
            // the Minotaur's origin, 1.5 wide.
            attack.center = new Vector3(0, 0, 1);
            attack.size = new Vector3(1.5f, 1, 1);
            // The boss is hidden once fully wired; PlayerController.EntranceInstantDungeon
            // activates it when the boss stage begins.
            boss.gameObject.SetActive(false);

            var canvas = Root("Canvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(GameUIController));
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 1280);
            var gameUI = canvas.GetComponent<GameUIController>();
            // The main menu: what the menu panel holds is hidden with it when play starts.
            var menu = Child(canvas, "MenuUIPanel", true);
            gameUI._menuUIPanel = menu;
            gameUI._menuTabButton = Children<Button>(menu, "MenuTabButton", 3);
            foreach (var field in new[] { "_adventureModeButton", "_timeTrialModeButton",
                "_instantDungeonModeButton", "_timeTrialRankButton", "_timeTrialRewardButton", "_achievementButton", "_rankButton",
                "_gameCenterButton", "_questButton", "_speechBubble", "_speechBubbleText" })
            {
                // Unlike Field, this loop always adds info.FieldType as a component, with no
                // GameObject case, so each of these fields must be a component type.
                var info = typeof(GameUIController).GetField(field);
                info.SetValue(gameUI, Child(menu, field, true, info.FieldType).GetComponent(info.FieldType));
            }
            Hidden(Child(menu, "SettingUI", true, typeof(Image), typeof(SettingUIController)).GetComponent<SettingUIController>(), "_settingOffButton");
            Child(canvas, "DailyFirstPurchaseUI", true, typeof(DailyFirstPurchaseUIController));
            Child(canvas, "QuestProgressUI", true, typeof(QuestProgressUIController));
            var play = Child(canvas, "PlayUI", true, typeof(PlayUIController)).GetComponent<PlayUIController>();
            play._normalUpperUIImage = Child(play.gameObject, "NormalUpperUI", true);
            play._timeTrialUpperUIImage = Child(play.gameObject, "TimeTrialUpperUI", true);
            Hidden(play, "_attackTutorialUI", "_adBuffButton");
            // Each pause button sits under its own upper bar, so showing only one bar shows only
            // the matching pause button.
            play._pauseButton = Child(play._normalUpperUIImage, "_pauseButton", true, typeof(Button)).GetComponent<Button>();
            play._timeTrialPauseButton = Child(play._timeTrialUpperUIImage, "_timeTrialPauseButton", true, typeof(Button)).GetComponent<Button>();
            // BlacksmithUI and MarketUI are created inactive, and their builders then add buttons
            // and chest anchors under them while they stay hidden.
            BuildBlacksmith(Child(canvas, "BlacksmithUI", false, typeof(BlacksmithUIController)));
            BuildMarket(Child(canvas, "MarketUI", false, typeof(MarketUIController)));
            var stat = Child(canvas, "CharacterStatUI", false, typeof(CharacterStatUICtrl)).GetComponent<CharacterStatUICtrl>();
            stat._statText = Children<Text>(stat.gameObject, "StatText", 7);
            var quest = Child(canvas, "QuestUI", false, typeof(QuestUIController)).GetComponent<QuestUIController>();
            quest._questSlotUIObj = Children<GameObject>(quest.gameObject, "QuestSlot", 4);
            quest._questSkipButton = Children<Button>(quest.gameObject, "QuestSkipButton", 3);
            foreach (var skip in quest._questSkipButton) skip.gameObject.SetActive(false);
            Child(canvas, "LevelUpUI", false, typeof(LevelUpUIController));
            Hidden(Child(canvas, "OpenChestUI", false, typeof(OpenChestUIController)).GetComponent<OpenChestUIController>(), "_gachaEquipmentInfoUI");
            Child(canvas, "ReviveUI", false, typeof(ReviveUIController));
            Child(canvas, "TimeTrialRankUI", false, typeof(TimeTrialRankUIController));
            Hidden(Child(canvas, "TimeTrialRewardUI", false, typeof(TimeTrialRewardUIController)).GetComponent<TimeTrialRewardUIController>(), "_getRewardButton");
            Child(canvas, "MasterKeyInAppUI", false, typeof(MasterKeyInAppUIController));
            Child(canvas, "GameOverUI", false, typeof(GameOverUIController));
            var record = Child(canvas, "MyRecordUI", false, typeof(MyRecordUIController)).GetComponent<MyRecordUIController>();
            record._timeTrialGemUI = Children<GameObject>(record.gameObject, "TimeTrialGemUI", 5);
            var slot = Child(canvas, "TimeTrialSlotUI", false, typeof(TimeTrialSlotUIController)).GetComponent<TimeTrialSlotUIController>();
            slot._slotUICtrl = Children<SlotUIController>(slot.gameObject, "SlotUI", 3);
            // The windows that follow a spin start hidden.
            slot._moreSpinUI = Child(slot.gameObject, "_moreSpinUI", false);
            // Field parents these buttons under the already hidden _moreSpinUI, so they stay
            // hidden with it although created active.
            Field(slot, slot._moreSpinUI, "_ignoreButton", "_adButton");
            slot._rewardBackButton = Child(slot.gameObject, "_rewardBackButton", false, typeof(Button)).GetComponent<Button>();
            // The reward image and text live under the back button's object, so they show and hide
            // with it.
            Field(slot, slot._rewardBackButton.gameObject, "_rewardImage", "_rewardText");
            slot._braceletRewardUI = Child(slot.gameObject, "_braceletRewardUI", false);
            Field(slot, slot._braceletRewardUI, "_ticketText", "_mainButton", "_restartButton");
            Child(canvas, "SlotRewardInfoUI", false, typeof(SlotRewardInfoUIController));
            var dungeonSelect = Child(canvas, "InstantDungeonSelectUI", false, typeof(InstantDungeonSelectUIController)).GetComponent<InstantDungeonSelectUIController>();
            dungeonSelect._tapToStartButton = Children<Button>(dungeonSelect.gameObject, "TapToStartButton", 2);
            Child(canvas, "PopupUI", false, typeof(PopupUIController));
            Child(canvas, "LoadingUI", false, typeof(LoadingUIController));
        }
    }
}
