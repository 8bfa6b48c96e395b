/*
 * Assembles boot objects, players, levels, triggers and a queen by hand to run the story features.
 * These are trigger-started level dialogue offline and online, the tutorial modifier and its
 * trigger, the queen floor's cinematic and fight, and the older campaign map's enemy turns. Boot
 * creates the game object, the host description and any joined players; Player, Level, Open,
 * Trigger and QueenPrefab each build one piece, and QueenFloor joins them and passes from
 * RebuildLevel to the cinematic. HiveManager.Instance is cleared when each test object is made and
 * when it is disposed, so a level joined by one test does not reach another. The queen floor's
 * objects are kept in fields that QueenFloor fills and the queen tests then read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Story.Tests
{
    /// <summary>The older campaign prototype, in-level dialogue, the tutorial and the queen cinematic.</summary>
    public class StoryTests : EngineTest
    {
        GameInfoManager game;
        PlayerDescription host;

        public StoryTests()
        {
            // Starts from an empty HiveManager, whose instance outlives each test object.
            HiveManager.Instance.Clear();
        }

        public override void Dispose()
        {
            // Cleared before the engine's own teardown in base.Dispose.
            HiveManager.Instance.Clear();
            base.Dispose();
        }

        /// <summary>The boot object (camera prefab with its state machine, dialogue panel, universal fade), a host profile
        /// and those of the players who joined.</summary>
        void Boot(int players = 1)
        {
            // The camera is a prefab handed to the game as mainCameraPrefab, carrying its effects,
            // shake, follow and a state machine holding only CameraIdle.
            GameObject camera = EngineHost.NewPrefab("Main Camera");
            camera.AddComponent<Camera>();
            foreach (System.Type t in new[] { typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration), typeof(UnityStandardAssets.ImageEffects.MotionBlur), typeof(UnityStandardAssets.ImageEffects.Fisheye), typeof(CameraSharedData), typeof(Shake), typeof(FollowAveragingTargets) })
                camera.AddComponent(t);
            CameraIdle idle = camera.AddComponent<CameraIdle>();
            Transitions(idle);
            StateList(camera.AddComponent<StateMachine>(), idle, idle);
            GameObject boot = new GameObject("Boot");
            game = boot.AddComponent<GameInfoManager>();
            boot.AddComponent<MenuHighlight>();
            boot.AddComponent<SteamAchievements>();
            NetControllerImpl net = Child(boot, "NetController").AddComponent<NetControllerImpl>();
            net.started = draterex.input.Button.count > 0; // the input library starts once per process, as in a run
            Set(game, "netController", net);
            Set(game, "dialogueUI", boot.AddComponent<DialogueUI>());
            Set(game, "mainCameraPrefab", camera);
            GameObject fade = new GameObject("UniversalFade");
            fade.AddComponent<CanvasGroup>();
            Set(game, "universalFadeUI", fade.AddComponent<FadeUI>());
            // Settings are set before game.Initialize runs.
            game.GameSettings = new GameSettingsData();
            game.Initialize();
            // Player 0 is the host, Ann, on Rewired player 0. Each further player i gets Rewired
            // player i and the profile Bo, so Boot(2) makes players 0 and 1.
            host = new PlayerDescription(0, new NetPlayer(0, Rewired.ReInput.players.GetPlayer(0)));
            host.Profile = new ProfileData("Ann");
            game.SetPlayerDescription(host);
            for (int i = 1; i < players; i++)
                game.SetPlayerDescription(new PlayerDescription(i, new NetPlayer(i, Rewired.ReInput.players.GetPlayer(i))) { Profile = new ProfileData("Bo") });
        }

        /// <summary>
        /// An object on the named layer with a box collider of the given size, centred at the
        /// position; used for floors, player bodies and trigger boxes.
        /// </summary>
        static GameObject Block(string name, Vector3 at, Vector2 size, string layer)
        {
            GameObject go = new GameObject(name);
            go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = at;
            go.AddComponent<BoxCollider2D>().size = size;
            return go;
        }

        /// <summary>A player (the host's unless another is given) as the prefab and InitLevel join it: movement, dialogue
        /// and pause states, stats, a pulse rifle, a bomb launcher with three bombs, and the laser sight switched on.</summary>
        PlayerSharedData Player(Vector3 at, PlayerDescription pd = null)
        {
            // Defaults to the host's description.
            pd = pd ?? host;
            GameObject go = Block("Player " + (pd.playerNumber + 1), at, new Vector2(1, 2), "Player");
            go.tag = "Player";
            go.SetActive(false);
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            go.AddComponent<Phys2dCollision>();
            Phys2dSharedData phys = go.AddComponent<Phys2dSharedData>();
            // Collision is checked against the Ground layer only.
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
            // Movement and falling both go to dialogue on Dialogue and to the pause state on
            // PausePlayer. Dialogue and pause both exit to falling, which reaches movement again
            // on HitFloor; that is why the tests wait for InputPhys2dMovement after each resume.
            Transitions(move, "TellToFall", "InputPhys2dFalling", "Dialogue", "PlayerDialogue", "PausePlayer", "PlayerPausedGame");
            Transitions(fall, "HitFloor", "InputPhys2dMovement", "Dialogue", "PlayerDialogue", "PausePlayer", "PlayerPausedGame");
            Transitions(talk, "EndDialogue", "InputPhys2dFalling");
            Transitions(paused, "TellToFall", "InputPhys2dFalling");
            PlayerDeathState death = go.AddComponent<PlayerDeathState>();
            go.AddComponent<GibController>();
            Transitions(death);
            // Falling is the starting state. Worked numbers: the floor is 1 high and centred at y
            // -0.5, so its top is at 0. The 2-high player centred at y 1.2 has its bottom at 0.2,
            // so it starts just above the floor and lands.
            StateList(machine, fall, move, fall, talk, paused, death);

            go.AddComponent<PlayerStats>();
            go.AddComponent<GooManager>();
            go.AddComponent<PlayerBackpack>();
            Set(go.AddComponent<ReturnToBackpack>(), "spriteToCheck", go.AddComponent<SpriteRenderer>());
            pd.palette = Child(go, "Palette").AddComponent<PlayerPalette>();
            // Activated only after every component is added. The description is then linked,
            // shared data initialized and input allowed, all before the weapons are initialized
            // and swapped.
            go.SetActive(true);
            pd.Player = go;
            pd.PlayerSharedData = shared;
            shared.Initialize(pd);
            pd.CanInput = true;
            weapons.Initialize();
            GameObject rifle = new GameObject("PulseRifle");
            PulseRifle gun = rifle.AddComponent<PulseRifle>();
            gun.mainPivot = Child(rifle, "Pivot");
            // The rifle gets its twelve aim objects before it is swapped in.
            gun.aimObjects = new GameObject[12];
            for (int i = 0; i < 12; i++) gun.aimObjects[i] = Child(rifle, "Aim" + i);
            weapons.SwapWeapons(rifle);
            weapons.SwapThrownWeapons(new GameObject("Thrown", typeof(LaunchThrownWeapon)));
            LaunchThrownWeaponProjectile bomb = EngineHost.NewPrefab("Bomb").AddComponent<LaunchThrownWeaponProjectile>();
            // Three bombs: the tutorial test expects this count back after its modifier is cleaned
            // up.
            bomb.bombCount = 3;
            weapons.SwapThrownWeaponsAmmoType(null, bomb);
            weapons.EnableWeapon(true);
            // The laser sight utility; the dialogue test expects its object to be off while
            // talking and on again afterwards.
            utilities.SwitchUtility(new GameObject("LaserSight").AddComponent<LaserSight>());
            return shared;
        }

        /// <summary>The Hive scene's level object (inactive): state machine, shared data and IdleLevel, HiveManager joined to it.</summary>
        static IdleLevel Level(params string[] idleTransitions)
        {
            // Built inactive; Open later lists the states and activates the object.
            GameObject go = new GameObject("Level");
            go.SetActive(false);
            go.AddComponent<StateMachine>();
            go.AddComponent<InitLevelSharedData>();
            go.AddComponent<InitLevel>();
            IdleLevel idle = go.AddComponent<IdleLevel>();
            // Each pair of strings is a message key followed by the state it leads to.
            Transitions(idle, idleTransitions);
            return idle;
        }

        /// <summary>Lists the level's states (IdleLevel first), activates the level and joins HiveManager to it, as InitLevel does.</summary>
        static StateMachine Open(IdleLevel idle, params State[] others)
        {
            StateMachine machine = idle.GetComponent<StateMachine>();
            // Idle is the starting state and is also listed after the other states.
            StateList(machine, idle, new List<State>(others) { idle }.ToArray());
            idle.gameObject.SetActive(true);
            // HiveManager is joined only after the level is active.
            HiveManager.Instance.Initialize(idle.GetComponent<InitLevel>(), null);
            return machine;
        }

        /// <summary>A trigger box placed with its level-data row (column "ValueA"), as the level loader fills it; inactive until the test lets the player in.</summary>
        static T Trigger<T>(Vector3 at, string values) where T : CustomValues
        {
            // A 2 by 2 trigger on the Default layer that reacts to the Player layer only.
            GameObject go = Block(typeof(T).Name, at, new Vector2(2, 2), "Default");
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            // Kept inactive so it cannot fire before its values are loaded and the test switches
            // it on.
            go.SetActive(false);
            T trigger = go.AddComponent<T>();
            Set(trigger, "triggerLayers", (LayerMask)LayerMask.GetMask("Player"));
            trigger.SetupAllValues();
            // The row string, such as "ValueA:3", is parsed into the trigger's values.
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
            // On the idle level, OpenDialogue leads to LevelDialogue.
            IdleLevel idle = Level("OpenDialogue", "LevelDialogue");
            LevelDialogue talk = idle.gameObject.AddComponent<LevelDialogue>();
            Transitions(talk, "Resume", "IdleLevel");
            StateMachine machine = Open(idle, talk);
            GameObject laser = player.WeaponManager.LaserSight.gameObject;
            // Up to 60 frames for the player to land and reach movement; the laser sight is on by
            // then.
            Assert.True(EngineHost.RunUntil(() => player.StateMachine.CurrentState is InputPhys2dMovement, 60));
            Assert.True(laser.activeSelf);

            // NetCore.isOnline is static, so the finally block puts it back offline even if an
            // assertion fails.
            try
            {
                for (int leg = 0; leg < 2; leg++)
                {
                    // The second hint is met online, where the talking player is the one EngageNPC recorded.
                    draterex.net.NetCore.isOnline = leg == 1;
                    game.DialogueUI.EngagedPlayerDescription = leg == 1 ? host : null;
                    // The trigger at (0, 1) overlaps the player standing at x 0, so activating it
                    // starts dialogue with ValueA 3 on the first leg and 4 on the second. The test
                    // expects that number as the current dialogue.
                    Trigger<InstructionalDialogue>(new Vector3(0, 1, 0), "ValueA:" + (3 + leg)).gameObject.SetActive(true);
                    Assert.True(EngineHost.RunUntil(() => machine.CurrentState == talk, 10));
                    Assert.Equal(3 + leg, Dialoguer.currentDialogue);
                    Assert.IsType<PlayerDialogue>(player.StateMachine.CurrentState);
                    // While talking, the host loses input, and the laser sight and weapon are
                    // switched off.
                    Assert.False(host.CanInput || laser.activeSelf || player.WeaponManager.WeaponEnabled);
                    // Thirty more frames leave the dialogue running; only the Dialoguer call below
                    // ends it.
                    EngineHost.RunFrames(30);
                    Assert.Same(talk, machine.CurrentState);

                    // Offline the dialogue is continued and online it is ended. Either way, the
                    // level is back in IdleLevel without another frame being run.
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
            // The thrown weapon is read before the modifier, so its ammo can be compared before
            // and after.
            LaunchThrownWeapon bombs = player.WeaponManager.CurrentThrownWeapon;

            // The tutorial floor's modifier, set up and cleaned up as the relic room does with every floor modifier.
            TutorialModifier modifier = new GameObject("TutorialModifier").AddComponent<TutorialModifier>();
            modifier.Initialize();
            // Initializing the modifier takes away jetpacks, shooting and all bombs.
            Assert.False(data.JetpacksEnabled || player.WeaponManager.allowShooting);
            Assert.Equal(0, bombs.Ammo);

            // A tutorial trigger with ValueA 2 moves the phase to 2, which gives shooting back but
            // leaves jetpacks off.
            Trigger<TutorialTrigger>(new Vector3(0, 1, 0), "ValueA:2").gameObject.SetActive(true);
            Assert.True(EngineHost.RunUntil(() => data.TutorialPhase == 2, 10));
            Assert.True(player.WeaponManager.allowShooting);
            Assert.False(data.JetpacksEnabled);

            // Cleanup restores jetpacks and the three bombs the player was built with.
            modifier.Cleanup();
            Assert.True(data.JetpacksEnabled);
            Assert.Equal(3, bombs.Ammo);
        }

        static LocationMarker Marker(int identifier, float x, string values)
        {
            // A marker at the given x on y 0; every row also gets intValue 2 and empty string and
            // bool values.
            LocationMarker marker = new GameObject("Marker").AddComponent<LocationMarker>();
            marker.transform.position = new Vector3(x, 0, 0);
            Set(marker, "identifier", identifier);
            marker.SetupAllValues();
            marker.InitializeAllValues(values + "/intValue:2/stringValue:/boolValue:");
            marker.SetupGameObject();
            return marker;
        }

        /// <summary>
        /// Filled by QueenFloor and read by the queen tests.
        /// </summary>
        IdleLevel idle;
        StateMachine machine;
        LevelCinematic cinematic;
        InitLevelSharedData data;
        GameUIController ui;
        NukeController nuke;
        QueenController queen;
        /// <summary>
        /// QueenFloor appends to this list, so it is cleared before a second floor is built in the
        /// same test.
        /// </summary>
        readonly List<PlayerSharedData> players = new List<PlayerSharedData>();

        static HealthEvent AtPercent(float percent, params UnityEngine.Events.UnityAction[] calls)
        {
            // A health event at the given percent whose UnityEvent calls each given action as a
            // persistent listener.
            HealthEvent at = Set(Set(new HealthEvent(), "percent", percent), "action", new UnityEngine.Events.UnityEvent());
            foreach (UnityEngine.Events.UnityAction call in calls) at.Action.AddPersistentListener(call);
            return at;
        }

        /// <summary>One of the queen's parts as her prefab holds it: its actions (message, timing, state) under a state
        /// machine that leaves the idle state for each action and comes back when it is finished.</summary>
        static QueenExtension Extension(QueenController queen, string key, params (string action, float timing, System.Type state)[] actions)
        {
            // Worked example for the claws: the part is a child named Claw whose idle state goes
            // to QueenClawRake on Rake and to QueenClawShield on Shield. Each action state returns
            // to QueenExtensionIdle on Finished, and the animation prefix produces clip events
            // such as Claw-RakeStart.
            GameObject go = Child(queen.gameObject, key);
            QueenExtensionIdle idle = go.AddComponent<QueenExtensionIdle>();
            List<State> states = new List<State> { idle };
            List<string> toActions = new List<string>();
            QueenAction[] list = new QueenAction[actions.Length];
            for (int i = 0; i < actions.Length; i++)
            {
                states.Add((State)go.AddComponent(actions[i].state));
                Transitions(states[i + 1], "Finished", "QueenExtensionIdle");
                toActions.AddRange(new[] { actions[i].action, actions[i].state.Name });
                list[i] = Set(Set(new QueenAction(), "action", actions[i].action), "timing", actions[i].timing);
            }
            // Idle's transitions pair each action message with its state's type name.
            Transitions(idle, toActions.ToArray());
            StateMachine machine = go.AddComponent<StateMachine>();
            StateList(machine, idle, states.ToArray());
            QueenExtension extension = go.AddComponent<QueenExtension>();
            Set(Set(Set(Set(extension, "key", key), "actions", list), "stateMachine", machine), "animationPrefix", key + "-");
            return extension;
        }

        static T Box<T>(GameObject parent, string name, string layer, float x = 0, float y = 0) where T : Component
        {
            GameObject go = Child(parent, name);
            go.transform.localPosition = new Vector3(x, y, 0);
            go.layer = LayerMask.NameToLayer(layer);
            go.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            // Returns a T already on the object, such as the collider just added, or else adds
            // one, as for Health.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>The queen's prefab: her health (frenzy at half, capture at none, counted for every player), her claws
        /// (armour that breaks, rake, shield), head (gaze, beam, telepathy once frenzied) and body (egg volley with
        /// weak points, tentacles), each run by its own state machine.</summary>
        static GameObject QueenPrefab()
        {
            GameObject prefab = EngineHost.NewPrefab("Queen");
            prefab.layer = LayerMask.NameToLayer("Leader");
            Health health = prefab.AddComponent<Health>();
            // Worked numbers for the fight: she has 20000 health. Breaking the 400-point claw
            // armour takes her to 15000, and a 5000 bomb on the pouch takes her to 10000, which
            // triggers the 50 percent frenzy event. A further 10000 brings her to 0, which
            // triggers the capture event.
            health.maxHealth = 20000;
            Set(Set(health, "deathStatType", PlayerStats.StatType.queenHardKill), "sharedDeathStat", true);
            prefab.AddComponent<MasterAnimator>().animators = new[] { prefab.AddComponent<Animator>() };
            QueenController queen = prefab.AddComponent<QueenController>();
            // SpawningAttributes is a private nested type, so four instances are made by
            // reflection, each with a flat spawning curve at 100.
            System.Type kind = typeof(QueenController).GetNestedType("SpawningAttributes", System.Reflection.BindingFlags.NonPublic);
            System.Array spawning = System.Array.CreateInstance(kind, 4);
            for (int i = 0; i < 4; i++)
                spawning.SetValue(Set(System.Activator.CreateInstance(kind, true), "spawningCurve", new AnimationCurve(new Keyframe(0, 100))), i);
            Set(Set(queen, "spawningAttributes", spawning), "actionTimeDivisor", 2f);
            health.usesEvents = true;
            health.events = new[] { AtPercent(50, queen.BecomeFrenzied, queen.StartPhase2Music), AtPercent(0, queen.BecomeCaptured) };

            QueenExtension claws = Extension(queen, "Claw", ("Rake", 1f, typeof(QueenClawRake)), ("Shield", 1f, typeof(QueenClawShield)));
            Set(claws.GetComponent<QueenClawRake>(), "clawCollider", Box<OnCollision>(claws.gameObject, "Claw", "Leader", -3, 0));
            QueenClawShield shield = claws.GetComponent<QueenClawShield>();
            Set(Set(Set(shield, "shieldFull", Child(claws.gameObject, "ShieldFull")), "shieldBroken", Child(claws.gameObject, "ShieldBroken")), "queenMainHealth", health);
            // The claw armour has 400 health; when it reaches 0, its event breaks the claw shield.
            Health armour = Box<Health>(claws.gameObject, "Armour", "Leader", -3, 2);
            armour.maxHealth = 400;
            armour.usesEvents = true;
            armour.events = new[] { AtPercent(0, shield.BecomeBroken) };

            QueenExtension head = Extension(queen, "Head", ("Gaze", 1f, typeof(QueenHeadGaze)), ("Beam", 1f, typeof(QueenHeadBeam)), ("Telepathy", 0f, typeof(QueenHeadTelepathy)));
            // Telepathy, the head's third action, starts unusable; the fight test expects it to be
            // the head's next action once the queen is frenzied.
            Set(head.Actions[2], "usable", false);
            // The gaze's 2 by 2 box sits at the head's origin and hurts only the Player layer, 5
            // per hit.
            Set(Set(Set(head.GetComponent<QueenHeadGaze>(), "gazeCollider", Box<BoxCollider2D>(head.gameObject, "Gaze", "Default")), "targetLayers", (LayerMask)LayerMask.GetMask("Player")), "damage", 5);
            QueenHeadBeam.Beam beam = new QueenHeadBeam.Beam();
            Set(Set(Set(beam, "origin", Child(head.gameObject, "BeamOrigin").transform), "end", Child(head.gameObject, "BeamEnd").transform), "collider", Box<BoxCollider2D>(head.gameObject, "Beam", "Default"));
            Set(Set(Set(head.GetComponent<QueenHeadBeam>(), "beam", beam), "damageLayers", (LayerMask)LayerMask.GetMask("Player")), "damage", 5);
            Set(head.GetComponent<QueenHeadTelepathy>(), "effectsLength", 1f);

            QueenExtension body = Extension(queen, "Body", ("EggVolley", 1f, typeof(QueenBodyEggVolley)), ("Tentacles", 1f, typeof(QueenBodyTentacles)));
            // The volley's variant is set to 3.
            Set(body.Actions[0], "variant", 3);
            GameObject egg = EngineHost.NewPrefab("Egg");
            egg.AddComponent<Rigidbody2DExtended>();
            egg.AddComponent<ShooterProjectile>().poolSize = 2;
            System.Type pouchKind = typeof(QueenBodyEggVolley).GetNestedType("EggPouch", System.Reflection.BindingFlags.NonPublic);
            System.Array pouches = System.Array.CreateInstance(pouchKind, 1);
            // The egg pouch is a Weakpoint-tagged box at (3, 2) on the Leader layer. It holds an
            // egg prefab pooled two at a time and fired at rate 0.5.
            GameObject weakpoint = Box<BoxCollider2D>(body.gameObject, "EggPouch", "Leader", 3, 2).gameObject;
            weakpoint.tag = "Weakpoint";
            pouches.SetValue(Set(Set(Set(Set(System.Activator.CreateInstance(pouchKind, true), "container", weakpoint.transform), "weakpoint", weakpoint), "prefab", egg), "fireRate", 0.5f), 0);
            Set(body.GetComponent<QueenBodyEggVolley>(), "eggPouches", pouches);
            GameObject tentacle = EngineHost.NewPrefab("Tentacle");
            tentacle.AddComponent<Animator>();
            // Tentacles are pooled two at a time and strike on the Ground layer.
            Set(tentacle.AddComponent<Tentacle>(), "damageCollider", tentacle.AddComponent<BoxCollider2D>()).poolSize = 2;
            Set(Set(Set(body.GetComponent<QueenBodyTentacles>(), "tentaclePrefab", tentacle), "groundLayers", (LayerMask)LayerMask.GetMask("Ground")), "attackRate", 0.5f);
            Set(body.GetComponent<QueenBodyTentacles>(), "attackLength", 1f);

            Set(queen, "extensions", new[] { claws, head, body });
            // The head hitbox at (0, 4) is the queen's only collider; the fight test expects it to
            // be disabled once she has fallen.
            Set(queen, "colliders", new Collider2D[] { Box<BoxCollider2D>(head.gameObject, "HeadHitbox", "Leader", 0, 4) });
            Set(prefab.AddComponent<QueenSharedData>(), "clawsArmor", new[] { armour });
            return prefab;
        }

        /// <summary>The queen floor as the level build leaves it, its players on their first markers: the Hive scene's level
        /// (cinematic, end of mission, AI manager, game UI, stats), the queen music, the nuke tile, the queen raised by
        /// her spawner and the cinematic's markers; RebuildLevel's fade-in callback then hands over to the cinematic.</summary>
        void QueenFloor(int count)
        {
            // Boot runs first, so the player descriptions that Player looks up by number exist.
            Boot(count);
            Block("Floor", new Vector3(0, -0.5f, 0), new Vector2(40, 1), "Ground");
            // Players stand at x 0, 1 and so on, 1.2 up, and fall onto the floor.
            for (int i = 0; i < count; i++) players.Add(Player(new Vector3(i, 1.2f, 0), game.GetPlayerDescriptionByPlayerNumber(i)));
            // On the idle level, HiveCompleted leads to EndOfMission.
            idle = Level("HiveCompleted", "EndOfMission");
            GameObject level = idle.gameObject;
            level.AddComponent<CinematicController>();
            StatsManager stats = Set(level.AddComponent<StatsManager>(), "queenEasyValue", 100);
            GameObject ai = Child(level, "AIManager");
            ai.AddComponent<HiveThreat>();
            ai.AddComponent<WavesSharedData>();
            PausedWave paused = ai.AddComponent<PausedWave>();
            // The AI manager's own machine holds only the PausedWave state.
            Transitions(paused);
            StateList(ai.AddComponent<StateMachine>(), paused, paused);
            data = level.GetComponent<InitLevelSharedData>();
            Set(data, "aiManager", ai.AddComponent<AIManager>());
            RebuildLevel rebuild = level.AddComponent<RebuildLevel>();
            cinematic = level.AddComponent<LevelCinematic>();
            EndOfMission end = Fill(level.AddComponent<EndOfMission>());
            // RebuildLevel goes to IdleLevel on Finished or to LevelCinematic on Cinematic. The
            // cinematic resumes to IdleLevel, and EndOfMission has no exits.
            Transitions(rebuild, "Finished", "IdleLevel", "Cinematic", "LevelCinematic");
            Transitions(cinematic, "Resume", "IdleLevel");
            Transitions(end);
            ui = Fill(Child(level, "GameUI").AddComponent<GameUIController>());
            Set(ui.bossUI.gameObject.AddComponent<HealthUIController>(), "healthSlider", Child(ui.bossUI.gameObject, "Slider").AddComponent<Slider>());
            Set(data, "gameUI", ui);
            Animator alert = ui.AlertUI.GetComponent<Animator>(); // the alert's clips: its fade-out, tagged "Fade"
            alert.AddTransition("Fade Out", "Fade Out");
            alert.SetStateInfo("Fade Out", 0.5f, "Fade");
            // Four enemy health percentages, all 100.
            Set(ai.GetComponent<AIManager>(), "enemyHealthPercentages", new float[] { 100, 100, 100, 100 });
            // The level opens in IdleLevel, with RebuildLevel, the cinematic and EndOfMission also
            // listed.
            machine = Open(idle, rebuild, cinematic, end);
            // InitLevel's steps for the level's UI, stats and AI.
            ui.Setup();
            stats.Initialize();
            ui.evaluationUI.Initialize(end);
            ai.GetComponent<AIManager>().Initialize();
            data.DebrisSpawnerTiles = new List<DebrisSpawner>();
            data.numOfModulesWide = data.numOfModulesHigh = 1;
            data.numOfTilesWide = 7;
            data.numOfTilesHigh = 4;
            data.widthOfTile = 1.6f;
            data.TransitionRoom = new InitLevelSharedData.TransitionRoomContainer(new LevelGenerator());
            // Up to 60 frames for every player to land.
            Assert.True(EngineHost.RunUntil(() => players.TrueForAll(p => p.StateMachine.CurrentState is InputPhys2dMovement), 60));
            AudioController.PlayTrack(AudioController.MusicTrackList.QueenFight);
            // The nuke counts down for 5, has a pool of four explosions, and calls Destroyed when
            // its health reaches 0.
            nuke = Set(new GameObject("Nuke", typeof(Health), typeof(Animator)).AddComponent<NukeController>(), "countdownLength", 5);
            GameObject blast = EngineHost.NewPrefab("NukeExplosion");
            Set(blast.AddComponent<Explosion>(), "timeToDestroy", 1f).poolSize = 4;
            new GameObject("NukeExplosions").AddComponent<ObjectPool>().Initialize<Explosion>(blast, 4);
            Set(nuke, "explosionPrefabs", new[] { blast });
            nuke.GetComponent<Health>().usesEvents = true;
            nuke.GetComponent<Health>().events = new[] { AtPercent(0, nuke.Destroyed) };
            nuke.Initialize();
            BossSpawner spawner = Set(new GameObject("QueenSpawner").AddComponent<BossSpawner>(), "prefab", QueenPrefab());
            // The queen is spawned at x 10, to the right of the players.
            spawner.transform.position = new Vector3(10, 0, 0);
            queen = spawner.Spawn().GetComponent<QueenController>();
            ui.bossUI.DisplayUI = false; // shown once she activates
            // Worked markers: camera marker 0 at x 0 carries Camera_Move and Queen_0, and markers
            // 1 to 4 sit at x 6. Each player i has marker 0 at x i and marker 1 at x 4 + i, so the
            // host ends near 4 and the camera near 6.
            data.CameraMarkers = new List<LocationMarker> { Marker(0, 0, "markerIndex:0/eventID:Camera_Move,Queen_0/floatValue:4"), Marker(0, 6, "markerIndex:1/eventID:Queen_1"), Marker(0, 6, "markerIndex:2/eventID:Queen_2"), Marker(0, 6, "markerIndex:3/eventID:Queen_3"), Marker(0, 6, "markerIndex:4/eventID:Queen_4") };
            data.PlayerMarkers = new List<LocationMarker>();
            for (int i = 0; i < count; i++)
                data.PlayerMarkers.AddRange(new[] { Marker(i, i, "markerIndex:0/eventID:Player_Movement_Run/floatValue:3"), Marker(i, 4 + i, "markerIndex:1/eventID:Player_Movement_Idle") });

            // RebuildLevel has built the queen floor (the level run's part, not run here); its fade-in callback hands over.
            machine.ChangeLoadedState("RebuildLevel");
            data.CurrentLevelType = LEVEL_TYPE.Queen;
            // RebuildLevel is first made the loaded state and the level marked as Queen. Its
            // private StateExit is then called by reflection, and that call must leave the machine
            // in the cinematic.
            typeof(RebuildLevel).GetMethod("StateExit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(rebuild, null);
            Assert.Same(cinematic, machine.CurrentState);
        }

        [Fact]
        public void EasyCampaignQueenFloorRunsItsCinematicAroundTheQueenDialogue()
        {
            // The campaign map (level 1, easy) jumps into a queen hive; the hive scene starts afresh.
            Boot();
            HiveJump.Campaign.CampaignNode hive = new GameObject("Hive").AddComponent<HiveJump.Campaign.CampaignNode>();
            // The jump into a queen node happens before EngineHost.Reset; the later check expects
            // the easy no-backpack queen dialogue on the floor that follows.
            hive.nodeData.nodeId = 2;
            hive.nodeData.hasQueen = true;
            new GameObject("Campaign").AddComponent<HiveJump.Campaign.CampaignInfo>().JumpHive(hive);
            EngineHost.Reset();
            QueenFloor(1);
            PlayerSharedData player = players[0];
            Transform camera = game.MainCamera.transform;
            // While the queen dialogue runs, the cinematic holds the player invincible in the
            // pause state.
            Assert.True(HiveManager.Instance.CinematicInProgress && player.Health.isInvincible);
            Assert.IsType<PlayerPausedGame>(player.StateMachine.CurrentState);
            Assert.Equal((int)DialoguerDialogues.CampaignEasyQueenNoBackpack, Dialoguer.currentDialogue);
            // Thirty frames change nothing: camera and player stay at x 0 until the dialogue
            // continues.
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
            // The queen's activation ends the cinematic: the level is idle, the boss UI is shown
            // and no one is invincible.
            queen.FinishActivation();
            Assert.Same(idle, machine.CurrentState);
            Assert.True(ui.bossUI.Displayed);
            Assert.False(HiveManager.Instance.CinematicInProgress || data.PlayersPaused || player.Health.isInvincible);
            Assert.True(EngineHost.RunUntil(() => host.CanInput && player.StateMachine.CurrentState is InputPhys2dMovement, 60));
        }

        /// <summary>Waits for each part's timed action to start, then its clip's attack event.</summary>
        void StartActions(params QueenExtension[] parts)
        {
            // Up to 240 frames for every part to start an action. Each part then gets its Start
            // event, such as Claw-RakeStart, followed by 30 frames.
            Assert.True(EngineHost.RunUntil(() => System.Array.TrueForAll(parts, p => p.ActionInProgress), 240));
            foreach (QueenExtension part in parts) queen.AnimationEvent(part.Key + "-" + part.CurrentAction.Action + "Start");
            EngineHost.RunFrames(30);
        }

        /// <summary>The clips' stop events and ends: each part goes back to idle and times its next action.</summary>
        void EndActions(params QueenExtension[] parts)
        {
            foreach (QueenExtension part in parts)
            {
                // The Stop event, such as Head-GazeStop, is sent before FinishAction returns the
                // part to idle.
                queen.AnimationEvent(part.Key + "-" + part.CurrentAction.Action + "Stop");
                queen.FinishAction(part.Key);
            }
        }

        /// <summary>A player's bomb going off on a part of the queen.</summary>
        static void Bomb(PlayerSharedData player, Component part, int damage)
        {
            // An explosion of radius 0.5 owned by the player at the part's position, hurting only
            // the Leader layer.
            Explosion bomb = Set(Set(Set(new GameObject("Bomb").AddComponent<Explosion>(), "bombRadius", 0.5f), "damage", damage), "damageLayers", (LayerMask)LayerMask.GetMask("Leader"));
            Set(bomb, "timeToDestroy", 1f);
            bomb.Setup(player.gameObject, part.transform.position);
            bomb.Detonate(false);
            // Two frames for the damage to land before the caller reads health.
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void QueenFightEndsByDetonationOrByCaptureAndEachReachesTheEndOfMission()
        {
            List<string> errors = new List<string>();
            // Installed once, before the loop, so errors from both legs are collected.
            Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text + " " + stack); };
            for (int leg = 0; leg < 2; leg++)
            {
                if (leg == 1)
                {
                    // The second leg starts over: the engine is reset, HiveManager cleared and the
                    // players list emptied before QueenFloor refills it.
                    EngineHost.Reset();
                    HiveManager.Instance.Clear();
                    players.Clear();
                }
                QueenFloor(2);
                Health health = queen.GetComponent<Health>();
                QueenExtension claw = queen.GetExtension("Claw"), head = queen.GetExtension("Head"), body = queen.GetExtension("Body");
                // Outside the campaign (an arcade queen hive) the cinematic runs on without the dialogue to the nuke's drop-in
                // and the queen's intro.
                Assert.True(EngineHost.RunUntil(() => nuke.CanBeActivated, 300));
                nuke.FinishDroppingIn();
                queen.FinishActivation();
                Assert.Same(idle, machine.CurrentState);
                // Each part runs its timed actions through its state machine, one at a time, back to idle at each clip's end.
                StartActions(claw, head, body);
                // Each part's current state is named Queen plus key plus action, such as
                // QueenClawRake.
                Assert.All(new[] { claw, head, body }, p => Assert.Equal("Queen" + p.Key + p.CurrentAction.Action, p.GetComponent<StateMachine>().CurrentStateName));
                EndActions(claw, head, body);
                Assert.All(new[] { claw, head, body }, p => Assert.IsType<QueenExtensionIdle>(p.GetComponent<StateMachine>().CurrentState));

                if (leg == 0)
                {
                    // A player's Accept at the nuke starts it; its warning, then its countdown, runs out while the queen fights on.
                    nuke.Activate();
                    StartActions(claw, head, body);
                    EndActions(claw, head, body);
                    // Up to 600 frames for the countdown to run out while the queen keeps acting.
                    Assert.True(EngineHost.RunUntil(() => nuke.ShouldDetonate, 60 * 10));
                    // The camera goes on to its Queen_4 marker: the nuke is to detonate, so the queen dies, the players beam out,
                    // and each player and the mission count her killed.
                    Assert.False(HiveManager.Instance.QueenCaptured);
                    // Once the nuke is due to detonate, the queen is invincible with health left.
                    // Her kill is already counted for both players and for the mission.
                    Assert.True(health.isInvincible && health.health > 0);
                    Assert.All(players, p => Assert.Equal(1, p.PlayerDescription.Profile.Stats.QueenKills));
                    Assert.Equal("1", data.StatsManager.QueensKilled);
                    Assert.False(data.StatsManager.QueenCaptured);
                    nuke.Detonate(); // the detonation clip's event; its explosions end the level
                }
                else
                {
                    // The nuke is started, then destroyed by the swarm.
                    nuke.Activate();
                    // Killing the nuke's health after activation means it will not detonate.
                    nuke.Health.Kill();
                    Assert.True(nuke.Health.isDead && !nuke.ShouldDetonate);
                    // While the body's volley holds its egg pouch open, the players' bombs break the claw's armour (which
                    // hurts the queen) and go off on the pouch's weak point: at half health she is frenzied.
                    if (body.CurrentAction.Action != "EggVolley")
                    {
                        // If the body is not in its egg volley, one body round is run first, so
                        // the round below opens the pouch that the second bomb targets.
                        StartActions(body);
                        EndActions(body);
                    }
                    StartActions(claw, head, body);
                    GameObject pouch = body.transform.Find("EggPouch").gameObject;
                    Assert.True(pouch.activeSelf);
                    Health armour = claw.transform.Find("Armour").GetComponent<Health>();
                    // Damage equal to the armour's 400 breaks it, taking the queen from 20000 to
                    // 15000.
                    Bomb(players[0], armour, armour.maxHealth);
                    Assert.Equal(0, armour.health);
                    Assert.Equal(15000, health.health);
                    // 5000 on the pouch's weak point leaves her at 10000, half her health, which
                    // frenzies her.
                    Bomb(players[1], pouch.transform, 5000);
                    Assert.Equal(10000, health.health);
                    EndActions(claw, head, body);
                    Assert.False(pouch.activeSelf);
                    // Frenzied, the head's next action is the telepathy it unlocked: the players' controls turn over for a while.
                    StartActions(head);
                    Assert.Equal("Telepathy", head.CurrentAction.Action);
                    Assert.All(players, p => Assert.True(p.PlayerDescription.InputDevice.inverted));
                    EndActions(head);
                    Assert.True(EngineHost.RunUntil(() => !players[0].PlayerDescription.InputDevice.inverted, 120));
                    // The last bombs bring her down: she falls captured, the camera goes on to its Queen_4 marker and the beam-out
                    // counts down; each player and the mission count her captured.
                    Bomb(players[0], head.transform.Find("HeadHitbox"), 10000);
                    Assert.Equal(0, health.health);
                    Assert.True(HiveManager.Instance.QueenCaptured);
                    Assert.All(players, p => Assert.Equal(1, p.PlayerDescription.Profile.Stats.QueenCaptures));
                    Assert.Equal("1", data.StatsManager.QueensKilled);
                    Assert.True(data.StatsManager.QueenCaptured);
                }
                Assert.False(head.transform.Find("HeadHitbox").GetComponent<Collider2D>().enabled); // she has fallen
                // Up to 1200 frames for the end of mission and its evaluation screen.
                Assert.True(EngineHost.RunUntil(() => machine.CurrentState is EndOfMission && ui.evaluationUI.Displayed, 60 * 20));
                Assert.True(data.StatsManager.won && HiveManager.Instance.JumpSuccess);
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void QueenGazeHurtsOnlyThePlayerInItsNarrowCone()
        {
            QueenFloor(2);
            QueenExtension head = queen.GetExtension("Head");
            Assert.True(EngineHost.RunUntil(() => nuke.CanBeActivated, 300));
            nuke.FinishDroppingIn();
            queen.FinishActivation();
            while (true)
            {
                // Non-gaze actions are ended one by one until the head starts its gaze, with each
                // wait lasting up to 240 frames.
                Assert.True(EngineHost.RunUntil(() => head.ActionInProgress, 240));
                if (head.CurrentAction.Action == "Gaze") break;
                EndActions(head);
            }
            // The gaze looks straight up from the head: the first player stands in its line, the second beside it, well
            // outside the narrow cone but inside the gaze's box.
            head.transform.Find("Gaze").eulerAngles = new Vector3(0, 0, 180);
            // With the queen at x 10, the gaze box spans x 9 to 11, so both players at x 10 and x
            // 10.8 are inside it, and only the first is expected to lose health.
            players[0].transform.position = new Vector3(10, 1, 0);
            players[1].transform.position = new Vector3(10.8f, 1, 0);
            int[] before = { players[0].Health.health, players[1].Health.health };
            queen.AnimationEvent("Head-GazeStart");
            EngineHost.RunFrames(30);
            Assert.True(players[0].Health.health < before[0]);
            Assert.Equal(before[1], players[1].Health.health);
        }

        static CampaignTerritoryNode Territory(string key, CampaignTerritoryNode.FACTION faction, int level)
        {
            // A map node with an Image, holding its key, faction and level.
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
            // Only the first load takes effect: the profile keeps Frontier on easy.
            select.LoadCampaign("Frontier");
            select.LoadCampaign("Other");
            Assert.Equal("Frontier", host.Profile.oldCampaignData.key);
            Assert.Equal(DIFFICULTY.easy, host.Profile.oldCampaignData.difficulty);

            GameObject managerObject = new GameObject("CampaignManager");
            managerObject.SetActive(false);
            CampaignManager manager = managerObject.AddComponent<CampaignManager>();
            // All three sprite sets share one three-slot array, set before the manager is
            // activated.
            manager.friendlyBasesNS = manager.enemyBasesNS = manager.unoccupiedBasesNS = new Sprite[3];
            managerObject.SetActive(true);
            CampaignTerritoryNode hive = Territory("Hive", CampaignTerritoryNode.FACTION.Alien, 2);
            CampaignTerritoryNode fort = Territory("Fort", CampaignTerritoryNode.FACTION.Human, 2);
            // The two nodes border each other, so the enemy hive can attack the fort.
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
            // With winChance -1000 the test expects the attack to fail and only lower the fort's
            // level from 2 to 1; setting it to 1000 later makes the attack take the fort.
            enemy.winChance = -1000;
            CampaignEnd end = go.AddComponent<CampaignEnd>();
            end.alertWinText = "Won";
            end.alertLoseText = "Lost";
            end.alertDisplayTime = 0.1f;
            // The map's player turn is left out: each "Finished" hands the next turn to the enemy again.
            Transitions(init, "Finished", "CampaignEnemyTurn");
            Transitions(enemy, "Finished", "CampaignEnemyTurn", "Lose", "CampaignEnd");
            Transitions(end);
            // Initialization is the starting state.
            StateList(machine, init, init, enemy, end);
            go.SetActive(true);

            // The first attack fails its roll and only damages the fort; the fresh campaign saved its nodes.
            Assert.True(EngineHost.RunUntil(() => fort.data.level == 1, 120));
            // The fresh campaign's two nodes are saved in the profile.
            Assert.Equal(2, host.Profile.oldCampaignData.nodes.Count);
            Assert.Equal(CampaignTerritoryNode.FACTION.Human, fort.data.faction);
            enemy.winChance = 1000;
            Assert.True(EngineHost.RunUntil(() => machine.CurrentState == end, 120));
            Assert.Equal(CampaignTerritoryNode.FACTION.Alien, fort.data.faction);
            // A loss shows the lose text and clears the old campaign data; the alert is then
            // expected to hide within 60 frames, and loading to start.
            Assert.Equal("Lost", ui.alertText.text);
            Assert.True(ui.alertBox.activeSelf);
            Assert.Null(host.Profile.oldCampaignData);
            Assert.True(EngineHost.RunUntil(() => !ui.alertBox.activeSelf, 60));
            Assert.True(game.IsLoading);
        }
    }
}
