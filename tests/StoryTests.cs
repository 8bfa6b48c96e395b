using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Story.Tests
{
    /// <summary>Issue 11: the older campaign prototype, in-level dialogue, the tutorial and the queen cinematic.</summary>
    public class StoryTests : EngineTest
    {
        GameInfoManager game;
        PlayerDescription host;

        public StoryTests()
        {
            HiveManager.Instance.Clear();
        }

        public override void Dispose()
        {
            HiveManager.Instance.Clear();
            base.Dispose();
        }

        /// <summary>The boot object (camera prefab with its state machine, dialogue panel, universal fade) and a host profile.</summary>
        void Boot()
        {
            GameObject camera = EngineHost.NewPrefab("Main Camera");
            camera.AddComponent<Camera>();
            foreach (System.Type t in new[] { typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration), typeof(UnityStandardAssets.ImageEffects.MotionBlur), typeof(UnityStandardAssets.ImageEffects.Fisheye), typeof(CameraSharedData) })
                camera.AddComponent(t);
            CameraIdle idle = camera.AddComponent<CameraIdle>();
            Transitions(idle);
            StateList(camera.AddComponent<StateMachine>(), idle, idle);
            GameObject boot = new GameObject("Boot");
            game = boot.AddComponent<GameInfoManager>();
            boot.AddComponent<MenuHighlight>();
            boot.AddComponent<SteamAchievements>();
            Set(game, "netController", Child(boot, "NetController").AddComponent<NetControllerImpl>());
            Set(game, "dialogueUI", boot.AddComponent<DialogueUI>());
            Set(game, "mainCameraPrefab", camera);
            GameObject fade = new GameObject("UniversalFade");
            fade.AddComponent<CanvasGroup>();
            Set(game, "universalFadeUI", fade.AddComponent<FadeUI>());
            game.GameSettings = new GameSettingsData();
            game.Initialize();
            host = new PlayerDescription(0, new NetPlayer(0, Rewired.ReInput.players.GetPlayer(0)));
            host.Profile = new ProfileData("Ann");
            game.SetPlayerDescription(host);
        }

        static GameObject Block(string name, Vector3 at, Vector2 size, string layer)
        {
            GameObject go = new GameObject(name);
            go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = at;
            go.AddComponent<BoxCollider2D>().size = size;
            return go;
        }

        /// <summary>The host's player as the prefab and InitLevel join it: movement, dialogue and pause states,
        /// a pulse rifle, a bomb launcher with three bombs, and the laser sight switched on.</summary>
        PlayerSharedData Player(Vector3 at)
        {
            GameObject go = Block("Player 1", at, new Vector2(1, 2), "Player");
            go.SetActive(false);
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            go.AddComponent<Phys2dCollision>();
            Phys2dSharedData phys = go.AddComponent<Phys2dSharedData>();
            phys.layerMask = LayerMask.GetMask("Ground");
            phys.initialHorizontalSpeed = 4;
            phys.maxHorizontalSpeed = 8;
            JetpackSharedData jet = go.AddComponent<JetpackSharedData>();
            Set(jet, "boosterLeft", Child(go, "BoosterLeft"));
            Set(jet, "boosterRight", Child(go, "BoosterRight"));
            Animator[] animators = { Child(go, "Legs").AddComponent<Animator>(), Child(go, "Torso").AddComponent<Animator>() };
            go.AddComponent<MasterAnimator>().animators = animators;
            go.AddComponent<Health>();
            go.AddComponent<CheckForModification>();
            UtilityManager utilities = go.AddComponent<UtilityManager>();
            utilities.utilityUIObject = Child(go, "UtilityUI");
            InputWeaponManager weapons = go.AddComponent<InputWeaponManager>();
            weapons.weaponAnimator = Child(go, "Weapon").AddComponent<Animator>();
            weapons.weaponParent = weapons.weaponAnimator.gameObject;
            weapons.torsoObject = Child(go, "TorsoAnchor");
            weapons.numOfShootSprites = 5;
            Set(weapons, "bodyAnimator", animators[1]);
            Set(weapons, "jetpackAnchorObject", Child(go, "JetpackAnchor"));
            Set(weapons, "laserSight", Child(go, "Laser").AddComponent<LineRenderer>());
            PlayerSharedData shared = go.AddComponent<PlayerSharedData>();
            StateMachine machine = go.AddComponent<StateMachine>();
            InputPhys2dMovement move = go.AddComponent<InputPhys2dMovement>();
            InputPhys2dFalling fall = go.AddComponent<InputPhys2dFalling>();
            PlayerDialogue talk = go.AddComponent<PlayerDialogue>();
            PlayerPausedGame paused = go.AddComponent<PlayerPausedGame>();
            Set(fall, "fallSpeed", 20f);
            Set(talk, "legAnimator", animators[0]);
            Transitions(move, "TellToFall", "InputPhys2dFalling", "Dialogue", "PlayerDialogue", "PausePlayer", "PlayerPausedGame");
            Transitions(fall, "HitFloor", "InputPhys2dMovement", "Dialogue", "PlayerDialogue", "PausePlayer", "PlayerPausedGame");
            Transitions(talk, "EndDialogue", "InputPhys2dFalling");
            Transitions(paused, "TellToFall", "InputPhys2dFalling");
            StateList(machine, fall, move, fall, talk, paused);

            host.palette = Child(go, "Palette").AddComponent<PlayerPalette>();
            go.SetActive(true);
            host.Player = go;
            host.PlayerSharedData = shared;
            shared.Initialize(host);
            host.CanInput = true;
            weapons.Initialize();
            GameObject rifle = new GameObject("PulseRifle");
            PulseRifle gun = rifle.AddComponent<PulseRifle>();
            gun.mainPivot = Child(rifle, "Pivot");
            gun.aimObjects = new GameObject[12];
            for (int i = 0; i < 12; i++) gun.aimObjects[i] = Child(rifle, "Aim" + i);
            weapons.SwapWeapons(rifle);
            weapons.SwapThrownWeapons(new GameObject("Thrown", typeof(LaunchThrownWeapon)));
            LaunchThrownWeaponProjectile bomb = EngineHost.NewPrefab("Bomb").AddComponent<LaunchThrownWeaponProjectile>();
            bomb.bombCount = 3;
            weapons.SwapThrownWeaponsAmmoType(null, bomb);
            weapons.EnableWeapon(true);
            utilities.SwitchUtility(new GameObject("LaserSight").AddComponent<LaserSight>());
            return shared;
        }

        /// <summary>The Hive scene's level object (inactive): state machine, shared data and IdleLevel, HiveManager joined to it.</summary>
        static IdleLevel Level(params string[] idleTransitions)
        {
            GameObject go = new GameObject("Level");
            go.SetActive(false);
            go.AddComponent<StateMachine>();
            go.AddComponent<InitLevelSharedData>();
            go.AddComponent<InitLevel>();
            IdleLevel idle = go.AddComponent<IdleLevel>();
            Transitions(idle, idleTransitions);
            return idle;
        }

        /// <summary>Lists the level's states (IdleLevel first), activates the level and joins HiveManager to it, as InitLevel does.</summary>
        static StateMachine Open(IdleLevel idle, params State[] others)
        {
            StateMachine machine = idle.GetComponent<StateMachine>();
            StateList(machine, idle, new List<State>(others) { idle }.ToArray());
            idle.gameObject.SetActive(true);
            HiveManager.Instance.Initialize(idle.GetComponent<InitLevel>(), null);
            return machine;
        }

        /// <summary>A trigger box placed with its level-data row (column "ValueA"), as the level loader fills it; inactive until the test lets the player in.</summary>
        static T Trigger<T>(Vector3 at, string values) where T : CustomValues
        {
            GameObject go = Block(typeof(T).Name, at, new Vector2(2, 2), "Default");
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            go.SetActive(false);
            T trigger = go.AddComponent<T>();
            Set(trigger, "triggerLayers", (LayerMask)LayerMask.GetMask("Player"));
            trigger.SetupAllValues();
            trigger.InitializeAllValues(values);
            trigger.SetupGameObject();
            return trigger;
        }

        [Fact]
        public void LevelDialoguePausesThePlayersUntilTheDialogueEndsOfflineAndOnline()
        {
            Boot();
            Block("Floor", new Vector3(0, -0.5f, 0), new Vector2(40, 1), "Ground");
            PlayerSharedData player = Player(new Vector3(0, 1.2f, 0));
            IdleLevel idle = Level("OpenDialogue", "LevelDialogue");
            LevelDialogue talk = idle.gameObject.AddComponent<LevelDialogue>();
            Transitions(talk, "Resume", "IdleLevel");
            StateMachine machine = Open(idle, talk);
            GameObject laser = player.WeaponManager.LaserSight.gameObject;
            Assert.True(EngineHost.RunUntil(() => player.StateMachine.CurrentState is InputPhys2dMovement, 60));
            Assert.True(laser.activeSelf);

            try
            {
                for (int leg = 0; leg < 2; leg++)
                {
                    // The second hint is met online, where the talking player is the one EngageNPC recorded.
                    draterex.net.NetCore.isOnline = leg == 1;
                    game.DialogueUI.EngagedPlayerDescription = leg == 1 ? host : null;
                    Trigger<InstructionalDialogue>(new Vector3(0, 1, 0), "ValueA:" + (3 + leg)).gameObject.SetActive(true);
                    Assert.True(EngineHost.RunUntil(() => machine.CurrentState == talk, 10));
                    Assert.Equal(3 + leg, Dialoguer.currentDialogue);
                    Assert.IsType<PlayerDialogue>(player.StateMachine.CurrentState);
                    Assert.False(host.CanInput || laser.activeSelf || player.WeaponManager.WeaponEnabled);
                    EngineHost.RunFrames(30);
                    Assert.Same(talk, machine.CurrentState);

                    if (leg == 0) Dialoguer.ContinueDialogue(); else Dialoguer.EndDialogue();
                    Assert.Same(idle, machine.CurrentState);
                    Assert.True(EngineHost.RunUntil(() => host.CanInput && player.StateMachine.CurrentState is InputPhys2dMovement, 60));
                    Assert.True(laser.activeSelf && player.WeaponManager.WeaponEnabled);
                }
            }
            finally { draterex.net.NetCore.isOnline = false; }
        }

        [Fact]
        public void TutorialModifierTakesJetpacksBombsAndShootingAwayAndATriggerGivesOneBack()
        {
            Boot();
            Block("Floor", new Vector3(0, -0.5f, 0), new Vector2(40, 1), "Ground");
            PlayerSharedData player = Player(new Vector3(0, 1.2f, 0));
            IdleLevel idle = Level();
            Open(idle);
            InitLevelSharedData data = HiveManager.Instance.LevelSharedData;
            LaunchThrownWeapon bombs = player.WeaponManager.CurrentThrownWeapon;

            // The tutorial floor's modifier, set up and cleaned up as the relic room does with every floor modifier.
            TutorialModifier modifier = new GameObject("TutorialModifier").AddComponent<TutorialModifier>();
            modifier.Initialize();
            Assert.False(data.JetpacksEnabled || player.WeaponManager.allowShooting);
            Assert.Equal(0, bombs.Ammo);

            Trigger<TutorialTrigger>(new Vector3(0, 1, 0), "ValueA:2").gameObject.SetActive(true);
            Assert.True(EngineHost.RunUntil(() => data.TutorialPhase == 2, 10));
            Assert.True(player.WeaponManager.allowShooting);
            Assert.False(data.JetpacksEnabled);

            modifier.Cleanup();
            Assert.True(data.JetpacksEnabled);
            Assert.Equal(3, bombs.Ammo);
        }

        static LocationMarker Marker(int identifier, float x, string values)
        {
            LocationMarker marker = new GameObject("Marker").AddComponent<LocationMarker>();
            marker.transform.position = new Vector3(x, 0, 0);
            Set(marker, "identifier", identifier);
            marker.SetupAllValues();
            marker.InitializeAllValues(values + "/intValue:2/stringValue:/boolValue:");
            marker.SetupGameObject();
            return marker;
        }

        [Fact]
        public void EasyCampaignQueenFloorRunsItsCinematicAroundTheQueenDialogue()
        {
            // The campaign map (level 1, easy) jumps into a queen hive; the hive scene starts afresh.
            Boot();
            HiveJump.Campaign.CampaignNode hive = new GameObject("Hive").AddComponent<HiveJump.Campaign.CampaignNode>();
            hive.nodeData.nodeId = 2;
            hive.nodeData.hasQueen = true;
            new GameObject("Campaign").AddComponent<HiveJump.Campaign.CampaignInfo>().JumpHive(hive);
            EngineHost.Reset();
            Boot();
            Block("Floor", new Vector3(0, -0.5f, 0), new Vector2(40, 1), "Ground");
            PlayerSharedData player = Player(new Vector3(0, 1.2f, 0));
            IdleLevel idle = Level();
            GameObject level = idle.gameObject;
            level.AddComponent<CinematicController>();
            GameObject ai = Child(level, "AIManager");
            ai.AddComponent<HiveThreat>();
            InitLevelSharedData data = level.GetComponent<InitLevelSharedData>();
            Set(data, "aiManager", ai.AddComponent<AIManager>());
            RebuildLevel rebuild = level.AddComponent<RebuildLevel>();
            LevelCinematic cinematic = level.AddComponent<LevelCinematic>();
            Transitions(rebuild, "Finished", "IdleLevel", "Cinematic", "LevelCinematic");
            Transitions(cinematic, "Resume", "IdleLevel");
            GameUIController ui = Child(level, "GameUI").AddComponent<GameUIController>();
            ui.bossUI = new GameObject("BossUI").AddComponent<BossUIController>();
            Set(ui.bossUI.gameObject.AddComponent<HealthUIController>(), "healthSlider", Child(ui.bossUI.gameObject, "Slider").AddComponent<Slider>());
            Set(ui.bossUI, "nameTextField", ui.bossUI.gameObject.AddComponent<Text>());
            Set(data, "gameUI", ui);
            Set(ai.GetComponent<AIManager>(), "enemyHealthPercentages", new float[] { 100 });
            StateMachine machine = Open(idle, rebuild, cinematic);
            // The queen floor as the level build leaves it: its music, the nuke tile and the queen raised by her spawner.
            AudioController.PlayTrack(AudioController.MusicTrackList.QueenFight);
            NukeController nuke = new GameObject("Nuke", typeof(Health), typeof(Animator)).AddComponent<NukeController>();
            nuke.Initialize();
            GameObject prefab = EngineHost.NewPrefab("Queen");
            prefab.AddComponent<Health>();
            prefab.AddComponent<MasterAnimator>().animators = new[] { prefab.AddComponent<Animator>() };
            System.Type kind = typeof(QueenController).GetNestedType("SpawningAttributes", System.Reflection.BindingFlags.NonPublic);
            System.Array spawning = System.Array.CreateInstance(kind, 1);
            spawning.SetValue(Set(System.Activator.CreateInstance(kind, true), "spawningCurve", new AnimationCurve(new Keyframe(0, 100))), 0);
            Set(prefab.AddComponent<QueenController>(), "spawningAttributes", spawning);
            prefab.AddComponent<QueenSharedData>();
            BossSpawner spawner = Set(new GameObject("QueenSpawner").AddComponent<BossSpawner>(), "prefab", prefab);
            QueenController queen = spawner.Spawn().GetComponent<QueenController>();
            ui.bossUI.DisplayUI = false; // shown once she activates
            data.CameraMarkers = new List<LocationMarker> { Marker(0, 0, "markerIndex:0/eventID:Camera_Move,Queen_0/floatValue:4"), Marker(0, 6, "markerIndex:1/eventID:Queen_1"), Marker(0, 6, "markerIndex:2/eventID:Queen_2"), Marker(0, 6, "markerIndex:3/eventID:Queen_3") };
            data.PlayerMarkers = new List<LocationMarker> { Marker(0, 0, "markerIndex:0/eventID:Player_Movement_Run/floatValue:3"), Marker(0, 4, "markerIndex:1/eventID:Player_Movement_Idle") };
            Transform camera = game.MainCamera.transform;
            Assert.True(EngineHost.RunUntil(() => player.StateMachine.CurrentState is InputPhys2dMovement, 60));

            // RebuildLevel has built the queen floor (the level run's part, not run here); its fade-in callback hands over.
            machine.ChangeLoadedState("RebuildLevel");
            data.CurrentLevelType = LEVEL_TYPE.Queen;
            typeof(RebuildLevel).GetMethod("StateExit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(rebuild, null);
            Assert.Same(cinematic, machine.CurrentState);
            Assert.True(HiveManager.Instance.CinematicInProgress && player.Health.isInvincible);
            Assert.IsType<PlayerPausedGame>(player.StateMachine.CurrentState);
            Assert.Equal((int)DialoguerDialogues.CampaignEasyQueenNoBackpack, Dialoguer.currentDialogue);
            EngineHost.RunFrames(30);
            Assert.Equal(0f, camera.position.x);
            Assert.Equal(0f, player.transform.position.x);

            Dialoguer.ContinueDialogue();
            // Both move on along their markers and stop on arrival (within 0.1); the camera's arrival drops the nuke in.
            Assert.True(EngineHost.RunUntil(() => camera.position.x > 5.8f && player.transform.position.x > 3.8f, 180));
            EngineHost.RunFrames(30);
            Assert.InRange(camera.position.x, 5.9f, 6f);
            Assert.InRange(player.transform.position.x, 3.9f, 4f);
            Assert.True(nuke.CanBeActivated && nuke.Health.isInvincible);

            // The drop-in clip's end passes Queen_2 (no Delphi) to Queen_3, whose intro clip's end activates the queen and resumes play.
            nuke.FinishDroppingIn();
            Assert.Same(cinematic, machine.CurrentState);
            queen.FinishActivation();
            Assert.Same(idle, machine.CurrentState);
            Assert.True(ui.bossUI.Displayed);
            Assert.False(HiveManager.Instance.CinematicInProgress || data.PlayersPaused || player.Health.isInvincible);
            Assert.True(EngineHost.RunUntil(() => host.CanInput && player.StateMachine.CurrentState is InputPhys2dMovement, 60));
        }

        static CampaignTerritoryNode Territory(string key, CampaignTerritoryNode.FACTION faction, int level)
        {
            GameObject go = new GameObject(key);
            go.AddComponent<Image>();
            CampaignTerritoryNode node = go.AddComponent<CampaignTerritoryNode>();
            node.data.key = key;
            node.data.faction = faction;
            node.data.level = level;
            return node;
        }

        [Fact]
        public void OldCampaignIsMadeOnSelectEnemyDamagesThenTakesTheBorderNodeAndTheEndShowsTheLoss()
        {
            Boot();
            CampaignSelect select = new GameObject("CampaignSelect").AddComponent<CampaignSelect>();
            select.LoadCampaign("Frontier");
            select.LoadCampaign("Other");
            Assert.Equal("Frontier", host.Profile.oldCampaignData.key);
            Assert.Equal(DIFFICULTY.easy, host.Profile.oldCampaignData.difficulty);

            GameObject managerObject = new GameObject("CampaignManager");
            managerObject.SetActive(false);
            CampaignManager manager = managerObject.AddComponent<CampaignManager>();
            manager.friendlyBasesNS = manager.enemyBasesNS = manager.unoccupiedBasesNS = new Sprite[3];
            managerObject.SetActive(true);
            CampaignTerritoryNode hive = Territory("Hive", CampaignTerritoryNode.FACTION.Alien, 2);
            CampaignTerritoryNode fort = Territory("Fort", CampaignTerritoryNode.FACTION.Human, 2);
            hive.adjacentNodes = new[] { fort.gameObject };
            fort.adjacentNodes = new[] { hive.gameObject };
            CampaignUI ui = new GameObject("CampaignUI").AddComponent<CampaignUI>();
            ui.detailPaneObjects = new GameObject[3];
            ui.territoryNodes = new[] { hive.gameObject, fort.gameObject };
            ui.alertBox = new GameObject("Alert");
            ui.alertText = ui.alertBox.AddComponent<Text>();
            ui.moneyText = new GameObject("Money").AddComponent<Text>();

            GameObject go = new GameObject("CampaignStates");
            go.SetActive(false);
            StateMachine machine = go.AddComponent<StateMachine>();
            CampaignInitialization init = go.AddComponent<CampaignInitialization>();
            init.campaignUI = ui.gameObject;
            init.cursor = new GameObject("Cursor");
            CampaignEnemyTurn enemy = go.AddComponent<CampaignEnemyTurn>();
            enemy.alertDisplayTime = 0.1f;
            enemy.winChance = -1000;
            CampaignEnd end = go.AddComponent<CampaignEnd>();
            end.alertWinText = "Won";
            end.alertLoseText = "Lost";
            end.alertDisplayTime = 0.1f;
            // The map's player turn is left out: each "Finished" hands the next turn to the enemy again.
            Transitions(init, "Finished", "CampaignEnemyTurn");
            Transitions(enemy, "Finished", "CampaignEnemyTurn", "Lose", "CampaignEnd");
            Transitions(end);
            StateList(machine, init, init, enemy, end);
            go.SetActive(true);

            // The first attack fails its roll and only damages the fort; the fresh campaign saved its nodes.
            Assert.True(EngineHost.RunUntil(() => fort.data.level == 1, 120));
            Assert.Equal(2, host.Profile.oldCampaignData.nodes.Count);
            Assert.Equal(CampaignTerritoryNode.FACTION.Human, fort.data.faction);
            enemy.winChance = 1000;
            Assert.True(EngineHost.RunUntil(() => machine.CurrentState == end, 120));
            Assert.Equal(CampaignTerritoryNode.FACTION.Alien, fort.data.faction);
            Assert.Equal("Lost", ui.alertText.text);
            Assert.True(ui.alertBox.activeSelf);
            Assert.Null(host.Profile.oldCampaignData);
            Assert.True(EngineHost.RunUntil(() => !ui.alertBox.activeSelf, 60));
            Assert.True(game.IsLoading);
        }
    }
}
