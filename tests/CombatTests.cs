/*
 * Builds a level's parts in code and drives them frame by frame. The parts are the boot manager,
 * the player prefab and its HUD, the weapon and utility suppliers, enemy and boss prefabs, and the
 * AI manager. Buttons and axes are pressed on input player 0 through Pad. Boot must run first: it
 * creates the game manager and the level object with its shared data and UI, initializes
 * HiveManager with that level, and hooks the log so errors and exceptions are collected.
 * FullPlayer extends Player, and Arm, Equip, Backpack and Hive work on what Boot and FullPlayer
 * made. Most tests end by requiring the collected errors to be empty.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

/// <summary>The player, weapons, utilities, damage, enemies, bosses and loot as the level runs them.</summary>
public class CombatTests : EngineTest
{
    GameInfoManager game;
    InitLevelSharedData level;
    GameUIController gameUI;
    /// <summary>
    /// Holds the text and stack of every error or exception logged after Boot adds its log handler.
    /// </summary>
    readonly List<string> errors = new List<string>();

    /// <summary>The boot object (GameInfoManager, its NetControllerImpl child, camera prefab) and the level objects HiveManager hands out.</summary>
    void Boot()
    {
        // The camera prefab carries the image-effect and follow components and is handed to the
        // manager as its main camera prefab.
        GameObject camera = EngineHost.NewPrefab("Main Camera");
        camera.AddComponent<Camera>();
        foreach (Type t in new[] { typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration), typeof(UnityStandardAssets.ImageEffects.MotionBlur), typeof(UnityStandardAssets.ImageEffects.Fisheye), typeof(CameraSharedData), typeof(FollowAveragingTargets) })
            camera.AddComponent(t);
        GameObject boot = new GameObject("GameInfoManager");
        // The boot object stays inactive until its manager has the net controller, camera prefab
        // and dialogue UI, so it wakes with them already set. Initialize and one frame then finish
        // its setup.
        boot.SetActive(false);
        game = boot.AddComponent<GameInfoManager>();
        boot.AddComponent<MenuHighlight>();
        boot.AddComponent<SteamAchievements>();
        GameObject net = new GameObject("NetController");
        net.transform.SetParent(boot.transform, false);
        Set(game, "netController", net.AddComponent<NetControllerImpl>());
        Set(game, "mainCameraPrefab", camera);
        Set(game, "dialogueUI", boot.AddComponent<DialogueUI>());
        boot.SetActive(true);
        game.Initialize();
        game.GameSettings = new GameSettingsData();
        EngineHost.RunFrame();

        GameObject levelObject = new GameObject("Level");
        // The level's state machine is disabled so it does not run on its own. The backpack test
        // wires states onto it and starts it with InitializeStateMachine.
        levelObject.AddComponent<StateMachine>().enabled = false;
        level = levelObject.AddComponent<InitLevelSharedData>();
        NameGenerator names = levelObject.AddComponent<NameGenerator>();
        // Each name list path is Names/ followed by the kind; InitializeNamesList loads them.
        foreach (string sex in new[] { "female", "male", "unisex", "robot" })
            Set(names, sex + "NamesPath", "Names/" + sex);
        names.InitializeNamesList();
        Set(level, "nameGenerator", names);
        levelObject.AddComponent<LootDropper>();
        gameUI = Child(levelObject, "GameUI").AddComponent<GameUIController>();
        Set(gameUI, "backpackHealthUI", HealthBar("BackpackHealth"));
        gameUI.bossUI = HealthBar("BossUI").gameObject.AddComponent<BossUIController>();
        Set(gameUI.bossUI, "nameTextField", gameUI.bossUI.gameObject.AddComponent<Text>());
        Set(level, "gameUI", gameUI);
        // The hive manager is cleared and given a fresh InitLevel with no backpack. Backpack later
        // initializes it again with the same InitLevel and the new pack.
        HiveManager.Instance.Clear();
        HiveManager.Instance.Initialize(levelObject.AddComponent<InitLevel>(), null);
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text + " " + stack); };
    }

    /// <summary>
    /// Creates a health UI with a slider. It serves as the backpack bar and, with a
    /// BossUIController added, as the boss bar whose slider the boss test reads.
    /// </summary>
    static HealthUIController HealthBar(string name)
    {
        HealthUIController bar = new GameObject(name).AddComponent<HealthUIController>();
        Set(bar, "healthSlider", Child(bar.gameObject, "Slider").AddComponent<Slider>());
        return bar;
    }

    /// <summary>The player prefab's movement part: collider, physics data, jetpack, animators and the movement states.</summary>
    PlayerDescription Player(Vector3 at)
    {
        GameObject go = new GameObject("Player 1");
        // Assembled while inactive. Its physics data collides with Ground only, starting at speed
        // 4 and capped at 8.
        go.SetActive(false);
        go.layer = LayerMask.NameToLayer("Player");
        go.transform.position = at;
        // The body is a 1 by 2 box. On the tests' floor, whose top is at y 0, the player's centre
        // rests at y 1, which the tests assert.
        go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        go.AddComponent<Phys2dCollision>();
        Phys2dSharedData phys = go.AddComponent<Phys2dSharedData>();
        phys.layerMask = LayerMask.GetMask("Ground");
        phys.initialHorizontalSpeed = 4;
        phys.maxHorizontalSpeed = 8;
        JetpackSharedData jet = go.AddComponent<JetpackSharedData>();
        Set(jet, "boosterLeft", Child(go, "BoosterLeft"));
        Set(jet, "boosterRight", Child(go, "BoosterRight"));
        MasterAnimator anim = go.AddComponent<MasterAnimator>();
        anim.animators = new[] { Child(go, "Legs").AddComponent<Animator>(), Child(go, "Torso").AddComponent<Animator>() };
        anim.optionalAnimators = new[] { Child(go, "Jetpack").AddComponent<Animator>() };
        PlayerSharedData shared = go.AddComponent<PlayerSharedData>();

        StateMachine machine = go.AddComponent<StateMachine>();
        InputPhys2dMovement move = go.AddComponent<InputPhys2dMovement>();
        InputPhys2dJumping jump = go.AddComponent<InputPhys2dJumping>();
        InputPhys2dFalling fall = go.AddComponent<InputPhys2dFalling>();
        InputJetpackMovement jetpack = go.AddComponent<InputJetpackMovement>();
        PlayerDeathState death = go.AddComponent<PlayerDeathState>();
        Set(death, "playerLegAnimator", anim.animators[0]);
        Set(death, "playerTorsoAnimator", anim.animators[1]);
        Set(death, "playerRenderers", new[] { go.AddComponent<SpriteRenderer>() });
        anim.animators[0].AddTransition("Death", "Death");
        Set(fall, "fallSpeed", 20f);
        Set(jetpack, "momentumLoss", 20f);
        // Ground movement falls on TellToFall and jumps on PressedJumpKey. A jump becomes jetpack
        // flight on DoubleJump, as does pressing jump while falling. Flight ends in a fall on
        // Finished or on the ground on HitFloor. Every state but death goes to PlayerDeathState on
        // Died, and Revive drops the player back into the fall state.
        Transitions(move, "TellToFall", "InputPhys2dFalling", "PressedJumpKey", "InputPhys2dJumping", "Died", "PlayerDeathState");
        Transitions(jump, "TellToFall", "InputPhys2dFalling", "DoubleJump", "InputJetpackMovement", "Died", "PlayerDeathState");
        Transitions(fall, "HitFloor", "InputPhys2dMovement", "PressedJumpKey", "InputJetpackMovement", "Died", "PlayerDeathState");
        Transitions(jetpack, "Finished", "InputPhys2dFalling", "HitFloor", "InputPhys2dMovement", "Died", "PlayerDeathState");
        Transitions(death, "Revive", "InputPhys2dFalling");
        StateList(machine, fall, move, jump, fall, jetpack, death);

        // The description uses the first net player. It is registered with the manager before the
        // object is activated, and bound to the object, shared data and input only after
        // activation.
        PlayerDescription pd = new PlayerDescription(0, NetPlayer.Players[0]);
        pd.Profile = new ProfileData("Ann");
        game.SetPlayerDescription(pd);
        go.SetActive(true);
        pd.Player = go;
        pd.PlayerSharedData = shared;
        shared.Initialize(pd);
        pd.CanInput = true;
        return pd;
    }

    /// <summary>The rest of the player prefab (health, stats, weapons, utility, goo) and its HUD, joined as InitLevel's InitializePlayerUI does.</summary>
    PlayerDescription FullPlayer(Vector3 at)
    {
        PlayerDescription pd = Player(at);
        GameObject go = pd.Player;
        go.tag = "Player";
        pd.palette = Child(go, "Palette").AddComponent<PlayerPalette>();
        go.AddComponent<Health>();
        go.AddComponent<PlayerStats>();
        go.AddComponent<GooManager>();
        go.AddComponent<UtilityManager>();
        // The weapon manager stays disabled until Arm has given it a weapon. Its weapon object
        // doubles as the weapon parent, and the torso animator (index 1) serves as its body
        // animator.
        InputWeaponManager weapons = go.AddComponent<InputWeaponManager>();
        weapons.enabled = false;
        weapons.weaponAnimator = Child(go, "Weapon").AddComponent<Animator>();
        weapons.weaponParent = weapons.weaponAnimator.gameObject;
        weapons.torsoObject = Child(go, "TorsoAnchor");
        weapons.numOfShootSprites = 5;
        Set(weapons, "bodyAnimator", pd.PlayerSharedData.MasterAnimator.animators[1]);
        Set(weapons, "jetpackAnchorObject", Child(go, "JetpackAnchor"));
        Set(weapons, "laserSight", Child(go, "Laser").AddComponent<LineRenderer>());
        go.AddComponent<GibController>();
        go.AddComponent<CollectableController>();
        Set(go.AddComponent<PlayerBackpack>(), "backpackAttachPoint", Child(go, "BackpackAttach").transform);
        Set(go.AddComponent<ReturnToBackpack>(), "spriteToCheck", go.GetComponent<SpriteRenderer>());
        // The death state is given a beam-in prefab with its own sprite, light, clip and a speed
        // of 10.
        GameObject beam = EngineHost.NewPrefab("BeamIn");
        BeamIn beamIn = beam.AddComponent<BeamIn>();
        Set(beamIn, "sr", beam.AddComponent<SpriteRenderer>());
        Set(beamIn, "beamLight", beam.AddComponent<Light>());
        Set(beamIn, "teleportAnimation", new AnimationClip());
        Set(beamIn, "speed", 10f);
        Set(go.GetComponent<PlayerDeathState>(), "beamInObject", beam);
        // Shared data is initialized a second time, now that health, stats, goo, weapons and
        // utility exist on the object.
        pd.PlayerSharedData.Initialize(pd);

        // The HUD is built inactive from named Image, Text and Slider children plus one optional
        // Utility element. It is initialized for this player and passed to the backpack and the
        // death state.
        GameObject ui = new GameObject("PlayerUI");
        ui.SetActive(false);
        ui.AddComponent<Animator>();
        PlayerUIController hud = ui.AddComponent<PlayerUIController>();
        foreach (string f in new[] { "icon", "healthBar", "healthBarFrame", "overshieldBar", "backgroundFade", "backpackIcon" })
            Set(hud, f, Child(ui, f).AddComponent<Image>());
        foreach (string f in new[] { "nameTextField", "gooTextField", "bombTextField", "incomingTextField", "incomingCountdown", "reinforcementTextField" })
            Set(hud, f, Child(ui, f).AddComponent<Text>());
        foreach (string f in new[] { "healthSlider", "shieldSlider", "overheatSlider", "utilitySlider" })
            Set(hud, f, Child(ui, f).AddComponent<Slider>());
        Set(hud, "OptionalElements", new[] { Child(ui, "Utility") });
        hud.Initialize(pd, true);
        go.GetComponent<PlayerBackpack>().Initialize(hud);
        go.GetComponent<PlayerDeathState>().playerUI = hud;
        return pd;
    }

    /// <summary>InitLevel.InitializeWeapon's steps: the pattern from the supplier, its bullet pool, the thrown weapon and its bomb pool.</summary>
    static void Arm(PlayerDescription pd, WeaponSupplier supplier)
    {
        // Follows the level's order. The manager is initialized before any weapon is swapped in,
        // the rifle copy gets its bullet pool before it is swapped, and the thrown weapon gets the
        // HUD before it is. The standard bomb pool and data come last, then the manager is enabled
        // and its weapon switched on.
        InputWeaponManager weapons = pd.PlayerSharedData.WeaponManager;
        weapons.Initialize();
        GameObject pattern = UnityEngine.Object.Instantiate(supplier.GetPatternPrefab(WeaponSupplier.eWeaponTypes.PulseRifleLevel1));
        pattern.GetComponent<Weapon>().SetBulletType(supplier.GetBulletPool(WeaponSupplier.eWeaponTypes.PulseRifleLevel1));
        GameObject thrown = UnityEngine.Object.Instantiate(supplier.GetPatternPrefab(WeaponSupplier.eWeaponTypes.Thrown));
        thrown.GetComponent<LaunchThrownWeapon>().Initialize(weapons.PlayerUI, 0, 0);
        weapons.SwapWeapons(pattern);
        weapons.SwapThrownWeapons(thrown);
        weapons.SwapThrownWeaponsAmmoType(supplier.GetBombPool(WeaponSupplier.eBombTypes.Standard), supplier.GetBombData("Standard"));
        weapons.enabled = true;
        weapons.EnableWeapon(true);
    }

    /// <summary>The level's weapon supplier with the pulse rifle, the standard bomb and their explosions, as its tables would hold them.</summary>
    static WeaponSupplier Supplier(out Explosion bombBlast)
    {
        // Five shots sit in the pool and Ground stops them. After ten frames of fire, the shoot
        // test finds fewer than five left in the pool.
        GameObject bullet = EngineHost.NewPrefab("PulseBullet");
        bullet.AddComponent<Rigidbody2DExtended>().CollisionLayers = LayerMask.GetMask("Ground");
        PulseRifleProjectile shot = bullet.AddComponent<PulseRifleProjectile>();
        shot.poolSize = 5;
        Set(shot, "timeToDestroy", 5f);
        Set(shot, "effectLength", 5f);
        Set(shot, "mySprite", bullet.AddComponent<SpriteRenderer>());
        Set(shot, "collisionParticle", bullet.AddComponent<ParticleSystem>());

        // The rifle has twelve aim objects, accuracy 0 and overheating switched on. After release,
        // the shoot test expects the heat to recover to at most 20, the overheat recovery amount
        // set here.
        GameObject rifle = EngineHost.NewPrefab("PulseRifle");
        PulseRifle gun = rifle.AddComponent<PulseRifle>();
        gun.mainPivot = Child(rifle, "Pivot");
        gun.aimObjects = new GameObject[12];
        for (int i = 0; i < 12; i++) gun.aimObjects[i] = Child(rifle, "Aim" + i);
        Set(gun, "muzzleFlashObjects", new GameObject[0]);
        Set(gun, "fireRate", 0.1f);
        Set(gun, "force", 600f);
        Set(gun, "accuracy", 0f);
        Set(gun, "explodeModulo", 1000);
        gun.doesOverheat = true;
        gun.overheatRate = 600;
        gun.recoveryRate = 100;
        gun.overheatRecoveryAmount = 20;

        // The bomb blast deals 40 within radius 3 to the Default layer. In the shoot test the near
        // target at x 3 drops from 100 to 60, and the far one at x 12 keeps 100.
        GameObject blast = EngineHost.NewPrefab("BombBlast");
        bombBlast = blast.AddComponent<Explosion>();
        bombBlast.poolSize = 2;
        Set(bombBlast, "timeToDestroy", 1f);
        Set(bombBlast, "bombRadius", 3f);
        Set(bombBlast, "damage", 40);
        Set(bombBlast, "damageLayers", (LayerMask)LayerMask.GetMask("Default"));
        GameObject bomb = EngineHost.NewPrefab("Bomb");
        bomb.AddComponent<Rigidbody2DExtended>().CollisionLayers = LayerMask.GetMask("Ground");
        LaunchThrownWeaponProjectile grenade = bomb.AddComponent<LaunchThrownWeaponProjectile>();
        grenade.poolSize = 2;
        Set(grenade, "timeToDestroy", 10f);
        Set(grenade, "fuseTime", 1f);
        Set(grenade, "explosion", bombBlast);
        Set(grenade, "mySprite", bomb.AddComponent<SpriteRenderer>());
        GameObject thrower = EngineHost.NewPrefab("Thrown");
        thrower.AddComponent<LaunchThrownWeapon>().linearForce = 60;

        // The supplier is filled while inactive, so it wakes with its tables set. These hold the
        // rifle and thrower patterns, the rifle's bullet, the standard bomb, and the blast under
        // the Pulse explosion key.
        GameObject go = new GameObject("WeaponSupplier");
        go.SetActive(false);
        WeaponSupplier supplier = go.AddComponent<WeaponSupplier>();
        WeaponTypeHashTable patterns = new WeaponTypeHashTable(), bullets = new WeaponTypeHashTable();
        patterns.keyList.Add(WeaponSupplier.eWeaponTypes.PulseRifleLevel1); patterns.valueList.Add(rifle);
        patterns.keyList.Add(WeaponSupplier.eWeaponTypes.Thrown); patterns.valueList.Add(thrower);
        bullets.keyList.Add(WeaponSupplier.eWeaponTypes.PulseRifleLevel1); bullets.valueList.Add(bullet);
        BombTypeHashTable bombs = new BombTypeHashTable();
        bombs.keyList.Add(WeaponSupplier.eBombTypes.Standard); bombs.valueList.Add(grenade);
        ExplosionTypeHashTable blasts = new ExplosionTypeHashTable();
        blasts.keyList.Add(WeaponSupplier.eExplosionTypes.Pulse); blasts.valueList.Add(bombBlast);
        Set(supplier, "allPatterns", patterns);
        Set(supplier, "allBulletTypes", bullets);
        Set(supplier, "allBombTypes", bombs);
        Set(supplier, "allExplosionTypes", blasts);
        go.SetActive(true);
        return supplier;
    }

    /// <summary>An enemy body: collider on its layer, Health and a state machine that only waits for "Died".</summary>
    static Health Target(string name, Vector3 at, int hp, string layer = "Default")
    {
        // Block places a 1 by 1 box centred on the point. The body is tagged Enemy and given the
        // requested max health and an empty sprite renderer list.
        GameObject go = Block(name, at.x, at.y, 1, 1, layer);
        go.tag = "Enemy";
        Health health = go.AddComponent<Health>();
        health.maxHealth = hp;
        health.spriteRenderers = new SpriteRenderer[0];
        return health;
    }

    /// <summary>The level's utility supplier holding the turret and its deployable, whose pools it builds.</summary>
    static UtilitySupplier Utilities()
    {
        // Four turret shots are pooled, each dealing 10 to Default; Default or Ground stops them.
        GameObject shot = EngineHost.NewPrefab("TurretShot");
        shot.AddComponent<Rigidbody2DExtended>().CollisionLayers = LayerMask.GetMask("Default", "Ground");
        DeployableTurretProjectile bullet = shot.AddComponent<DeployableTurretProjectile>();
        bullet.poolSize = 4;
        bullet.defaultDamage = 10;
        Set(bullet, "damageLayers", (LayerMask)LayerMask.GetMask("Default"));
        Set(bullet, "timeToDestroy", 5f);
        Set(bullet, "mySprite", shot.AddComponent<SpriteRenderer>());
        Set(bullet, "collisionParticle", shot.AddComponent<ParticleSystem>());

        // The deployable sits on the Ignore layer with a 1 by 1 box, so on a floor whose top is at
        // y 0 it settles at y 0.5. Its pool holds one, which the turret test sees empty on each
        // deploy and refill once the turret is gone.
        GameObject deployable = EngineHost.NewPrefab("DeployableTurret");
        deployable.layer = LayerMask.NameToLayer("Ignore");
        deployable.AddComponent<BoxCollider2D>().size = Vector2.one;
        deployable.AddComponent<Phys2dCollision>();
        Animator anim = deployable.AddComponent<Animator>();
        anim.AddTransition("Activate", "Activate");
        anim.AddTransition("Deactivate", "Deactivate");
        anim.SetStateInfo("Deactivate", 0.5f, "Deactivation");
        deployable.AddComponent<MasterAnimator>().animators = new[] { anim };
        DeployableTurret turret = deployable.AddComponent<DeployableTurret>();
        turret.poolSize = 1;
        turret.ammoType = shot;
        turret.projectileOrigin = deployable.transform;
        // The turret scans every 0.1 within 8 units for Default targets, with Ground as its
        // blocking layers. The test's target stands 4 units from the deploy point.
        turret.scanRange = 8;
        turret.scanRate = 0.1f;
        turret.targetLayers = LayerMask.GetMask("Default");
        turret.blockingLayers = LayerMask.GetMask("Ground");
        Set(turret, "groundedLayers", (LayerMask)LayerMask.GetMask("Ground"));
        Set(turret, "fireRate", 0.2f);

        // The item has an active ability with cooldown 2, and its deployable has a lifespan of 3.
        // The turret test expects the cooldown to end before the deployable returns to its pool.
        GameObject item = EngineHost.NewPrefab("Turret");
        Turret utility = item.AddComponent<Turret>();
        utility.hasActiveAbility = true;
        utility.cooldown = 2;
        Set(utility, "deployableLifespan", 3f);

        GameObject go = new GameObject("UtilitySupplier");
        go.SetActive(false);
        UtilitySupplier supplier = go.AddComponent<UtilitySupplier>();
        UtilityTypeHashTable items = new UtilityTypeHashTable();
        items.keyList.Add(UtilitySupplier.eUtilityTypes.Turret); items.valueList.Add(utility);
        UtilityDeployableTypeHashTable deployables = new UtilityDeployableTypeHashTable();
        deployables.keyList.Add(UtilitySupplier.eUtilityDeployableTypes.Turret); deployables.valueList.Add(turret);
        Set(supplier, "allUtilityTypes", items);
        Set(supplier, "allDeployableTypes", deployables);
        go.SetActive(true);
        return supplier;
    }

    /// <summary>InitLevel.InitializeUtility's steps, then the utility switched on as the level start does.</summary>
    static UtilityManager Equip(PlayerDescription pd, UtilitySupplier supplier)
    {
        // The deployable pool is looked up by the item's name. A copy of the item, not the
        // supplier's own, becomes the current utility before it is enabled.
        UtilityManager manager = pd.PlayerSharedData.UtilityManager;
        manager.Initialize(pd);
        Utility item = supplier.GetUtilityItem(UtilitySupplier.eUtilityTypes.Turret);
        manager.deployablePool = supplier.GetDeployablePool(item.name);
        manager.SwitchUtility(UnityEngine.Object.Instantiate(item));
        manager.EnableUtility(true);
        return manager;
    }

    /// <summary>The backpack prefab: body on its layer, health, physics, light and its idle and death states.</summary>
    BackpackController Backpack(Vector3 at)
    {
        // Built inactive on the Backpack layer, with idle and death states, and linked to the
        // level's shared data. It is then handed to the hive manager together with the existing
        // InitLevel.
        GameObject go = Block("Backpack", at.x, at.y, 1, 1, "Backpack");
        go.SetActive(false);
        go.AddComponent<Health>().spriteRenderers = new SpriteRenderer[0];
        go.AddComponent<CheckForModification>();
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2DExtended>().CollisionLayers = LayerMask.GetMask("Ground");
        BackpackController pack = go.AddComponent<BackpackController>();
        Set(pack, "backpackLight", Child(go, "Light").AddComponent<Light>());
        Set(pack, "spriteToCheck", go.AddComponent<SpriteRenderer>());
        Set(pack, "contextUI", Child(go, "Context"));
        StateMachine machine = go.AddComponent<StateMachine>();
        BackpackIdle idle = go.AddComponent<BackpackIdle>();
        BackpackDeath death = go.AddComponent<BackpackDeath>();
        Transitions(idle, "Died", "BackpackDeath");
        Transitions(death);
        StateList(machine, idle, idle, death);
        go.SetActive(true);
        pack.Initialize(level);
        HiveManager.Instance.Initialize(HiveManager.Instance.InitLevel, pack);
        return pack;
    }

    static readonly LayerMask ground = LayerMask.GetMask("Ground");

    /// <summary>The soldier enemy: a leader prefab walking paths (idle, tracking) and a bug prefab whose claw hurts players.</summary>
    static Enemy Soldier()
    {
        // The bug's sprite material becomes InitLevel's only lighting material.
        GameObject bug = EngineHost.NewPrefab("SoldierBug");
        Animator look = Child(bug, "Sprite").AddComponent<Animator>();
        SpriteRenderer sprite = look.gameObject.AddComponent<SpriteRenderer>();
        sprite.sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Soldier" };
        Set(HiveManager.Instance.InitLevel, "lightingMaterials", new UnityEngine.Object[] { sprite.sharedMaterial });
        // The claw sits 0.8 to the bug's left, with a 1.5 by 1.5 box that damages the Player
        // layer. The bug waits idle, attacks on Attack and returns on IdleLevel, with 0.5 between
        // attacks and 0.2 per attack.
        GameObject claw = Child(bug, "Claw");
        claw.transform.localPosition = new Vector3(-0.8f, 0, 0);
        claw.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        OnCollision hit = claw.AddComponent<OnCollision>();
        Set(hit, "layerMask", (LayerMask)LayerMask.GetMask("Player"));
        Set(Get(hit, "damageAttributes"), "doesDamage", true);
        bug.AddComponent<Bug>();
        StateMachine bugMachine = bug.AddComponent<StateMachine>();
        BugIdle idle = bug.AddComponent<BugIdle>();
        GroundAttack attack = bug.AddComponent<GroundAttack>();
        Set(attack, "attackCollisionObject", claw);
        Set(attack, "timeBetweenAttacks", 0.5f);
        Set(attack, "lengthOfAttack", 0.2f);
        Transitions(idle, "Attack", "GroundAttack");
        Transitions(attack, "IdleLevel", "BugIdle");
        StateList(bugMachine, idle, idle, attack);

        GameObject leader = EngineHost.NewPrefab("SoldierLeader");
        leader.layer = LayerMask.NameToLayer("Leader");
        leader.AddComponent<BoxCollider2D>();
        // Set returns its target, so the path runner's three fields are set in one chain.
        Set(Set(Set(leader.AddComponent<PlatformerPathRunner>(), "checkAgainst", ground), "jumpDistanceCheck", 4f), "updateThreshold", 0.1f);
        // The leader attacks within 1.5, leads one bug and looks for Player-layer targets within
        // 30. It idles until Tracking and goes back on Idle.
        SoldierLeaderData data = leader.AddComponent<SoldierLeaderData>();
        Set(data, "enemyType", ENEMY_TYPE.Soldier);
        Set(data, "enemyRank", ENEMY_RANK.Regular);
        Set(data, "attackDistance", 1.5f);
        Set(data, "defaultBugCount", 1);
        Set(data, "checkAgainst", ground);
        Set(data, "targetLayers", (LayerMask)LayerMask.GetMask("Player"));
        Set(data, "vicinityRadius", 30f);
        StateMachine leaderMachine = leader.AddComponent<StateMachine>();
        LeaderIdle wait = leader.AddComponent<LeaderIdle>();
        TrackTargetPlatformer track = leader.AddComponent<TrackTargetPlatformer>();
        Set(track, "groundSpeed", 4f);
        Transitions(wait, "Tracking", "TrackTargetPlatformer");
        Transitions(track, "Idle", "LeaderIdle");
        StateList(leaderMachine, wait, wait, track);

        // One leader and one bug per pool, so a leader that is removed is the same object the
        // spawner sends out again in the spawner test.
        Enemy enemy = new Enemy();
        Set(enemy, "type", ENEMY_TYPE.Soldier);
        Set(enemy, "rank", ENEMY_RANK.Regular);
        Set(enemy, "isStateBased", true);
        Set(enemy, "leaderPrefab", leader);
        Set(enemy, "leaderPoolSize", 1);
        Set(enemy, "bugPrefab", bug);
        Set(enemy, "bugPoolSize", 1);
        return enemy;
    }

    /// <summary>A floor of tagged tiles, the AI manager with the soldier enemy, then InitLevel's SetupAI: the path environment from the tiles and AIManager.Setup.</summary>
    AIManager Hive(List<GameObject> nodes, List<GameObject> stationary)
    {
        // Twenty-four Ground-tagged tiles at x 0 to 23 along y -5 form the floor. Their top is at
        // y -4.5, so a player centred at y -3.5 stands on it. The level is described as one
        // module, 24 by 6 tiles of width 1.
        GameObject tiles = new GameObject("Tiles");
        for (int x = 0; x < 24; x++)
        {
            GameObject tile = Block("Tile", x, -5, 1, 1);
            tile.tag = "Ground";
            tile.transform.SetParent(tiles.transform, true);
        }
        level.thisLevel = tiles;
        level.widthOfTile = 1;
        level.numOfTilesWide = 24;
        level.numOfTilesHigh = 6;
        level.numOfModulesWide = level.numOfModulesHigh = 1;
        level.DestructibleTiles = new List<GameObject>();
        level.NodeTiles = nodes;
        level.StationaryEnemies = stationary;
        // The AI manager is filled while inactive with only the soldier enemy, health percentages
        // of 50, counts of 1 and divisors of 1. The 50 is why the boss test sees a max health of
        // 400 become 200.
        GameObject go = new GameObject("AIManager");
        go.SetActive(false);
        AIManager ai = go.AddComponent<AIManager>();
        go.AddComponent<HiveThreat>();
        Set(ai, "enemies", new[] { Soldier() });
        Set(ai, "enemyHealthPercentages", new float[] { 50, 50, 50, 50 });
        Set(ai, "enemyCounts", new[] { 1, 1, 1, 1 });
        Set(ai, "depthDifficultyDivisors", new float[] { 1, 1, 1, 1, 1 });
        Set(ai, "spawnTimeDivisor", 100f);
        Set(ai, "spawnerRange", new Vector2(0, 50));
        go.SetActive(true);
        Set(level, "aiManager", ai);
        // Then comes InitLevel's order. InitLevel gets the shared data, the manager is
        // initialized, the path environment is generated from the tiles, and Setup places what the
        // level holds: bosses, spawners and stationary enemies.
        InitLevel init = HiveManager.Instance.InitLevel;
        Set(init, "sharedData", level);
        ai.Initialize();
        ai.SetPathEnvironment(init.GeneratePathEnvironment());
        ai.Setup(init);
        return ai;
    }

    /// <summary>
    /// Input player 0, through which the tests press buttons and move axes.
    /// </summary>
    static Rewired.Player Pad { get { return ReInput.players.GetPlayer(0); } }

    [Fact]
    public void MoveRunsJumpsFliesAndStopsAtWalls()
    {
        Boot();
        // The floor's top is at y 0. The wall spans x 5.5 to 6.5, so a player 1 wide stops with
        // its centre at x 5.
        Block("Floor", 0, -0.5f, 40, 1);
        Block("Wall", 6, 3, 1, 6);
        PlayerDescription pd = Player(new Vector3(0, 1.2f, 0));
        Transform player = pd.Player.transform;
        StateMachine machine = pd.PlayerSharedData.StateMachine;

        // Starting at y 1.2, the player falls, lands and settles with its centre at y 1.
        EngineHost.RunUntil(() => machine.CurrentState is InputPhys2dMovement, 60);
        Assert.Equal(1f, player.position.y, 2);

        Pad.SetButton("Jump", true);
        EngineHost.RunFrames(10);
        Assert.IsType<InputPhys2dJumping>(machine.CurrentState);
        Assert.True(player.position.y > 2f);
        Pad.SetButton("Jump", false);
        Assert.True(EngineHost.RunUntil(() => machine.CurrentState is InputPhys2dMovement, 300));
        Assert.Equal(1f, player.position.y, 2);

        // Jump, let go, press again: the jetpack lifts while fuel lasts, then the player falls back.
        Pad.SetButton("Jump", true);
        EngineHost.RunFrames(3);
        Pad.SetButton("Jump", false);
        EngineHost.RunFrames(2);
        // The second press while airborne is the double jump that starts jetpack flight.
        Pad.SetButton("Jump", true);
        Assert.True(EngineHost.RunUntil(() => machine.CurrentState is InputJetpackMovement, 60));
        float start = player.position.y;
        EngineHost.RunFrames(60);
        Assert.True(player.position.y > start + 2f);
        // Flight lasts until jetpack time runs out, after which the player falls back to the
        // floor.
        Assert.True(EngineHost.RunUntil(() => pd.PlayerSharedData.JetpackSharedData.JetpackTime <= 0, 120));
        Assert.True(EngineHost.RunUntil(() => machine.CurrentState is InputPhys2dMovement, 600));
        Assert.Equal(1f, player.position.y, 2);
        Pad.SetButton("Jump", false);

        // Holding right carries the player past x 1 within 20 frames, and it then stays against
        // the wall at x 5.
        Pad.SetAxis("Move Horizontal", 1);
        EngineHost.RunFrames(20);
        Assert.True(player.position.x > 1f);
        EngineHost.RunFrames(120);
        Assert.InRange(player.position.x, 4.9f, 5.1f);
    }

    [Fact]
    public void ShootLaunchesPooledShotsOverheatsCoolsAndGrenadesHurtTheirRadius()
    {
        Boot();
        Block("Floor", 0, -0.5f, 40, 1);
        PlayerDescription pd = FullPlayer(new Vector3(0, 1, 0));
        WeaponSupplier supplier = Supplier(out Explosion blast);
        Arm(pd, supplier);
        Weapon rifle = pd.PlayerSharedData.WeaponManager.CurrentWeapon;
        ObjectPool shots = supplier.GetBulletPool(WeaponSupplier.eWeaponTypes.PulseRifleLevel1);
        EngineHost.RunFrame();

        // Aiming right with fire held for ten frames takes shots from the five-shot pool. One is
        // found past x 1 at the player's height of 1.
        Pad.SetAxis("Aim Horizontal", 1);
        Pad.SetButton("Fire", true);
        EngineHost.RunFrames(10);
        Assert.True(shots.GetPooledObjects().Count < 5);
        PulseRifleProjectile shot = UnityEngine.Object.FindObjectOfType<PulseRifleProjectile>();
        Assert.True(shot.transform.position.x > 1f);
        Assert.Equal(1f, shot.transform.position.y, 1);
        // Held fire overheats the rifle within 120 frames; once released, it cools within 180 to a
        // heat of 20 or less.
        Assert.True(EngineHost.RunUntil(() => rifle.Overheated, 120));
        Pad.SetButton("Fire", false);
        Assert.True(EngineHost.RunUntil(() => !rifle.Overheated, 180));
        Assert.True(rifle.CurrentHeat <= 20f);

        // near stands 3 units to the right of the player and far 12. One throw uses one bomb, and
        // the blast takes 40 from near only.
        Health near = Target("Near", new Vector3(3, 1, 0), 100), far = Target("Far", new Vector3(12, 1, 0), 100);
        EngineHost.RunFrame();
        int bombs = pd.PlayerSharedData.WeaponManager.GetBombAmmo();
        Pad.SetButton("Throw", true);
        EngineHost.RunFrame();
        Pad.SetButton("Throw", false);
        EngineHost.RunFrame();
        Assert.Equal(bombs - 1, pd.PlayerSharedData.WeaponManager.GetBombAmmo());
        Assert.True(EngineHost.RunUntil(() => near.health < 100, 120));
        Assert.Equal(60, near.health);
        Assert.Equal(100, far.health);

        // A missile with the default effect length and launch delay lives on to its thrust, which takes it to the target.
        GameObject rocket = EngineHost.NewPrefab("Missile");
        rocket.AddComponent<Rigidbody2DExtended>().CollisionLayers = LayerMask.GetMask("Default", "Ground");
        MissileLauncherProjectile missile = rocket.AddComponent<MissileLauncherProjectile>();
        missile.defaultDamage = 30;
        Set(missile, "damageLayers", (LayerMask)LayerMask.GetMask("Default"));
        Set(missile, "timeToDestroy", 5f);
        Set(missile, "force", 600);
        // A one-missile pool holds the copy that is launched from x 1 towards near, which begins
        // this step at 60 health.
        ObjectPool missiles = new GameObject("Missiles").AddComponent<ObjectPool>();
        missiles.Initialize(rocket, 1);
        missile = missiles.GetObjectComponent<MissileLauncherProjectile>();
        missile.transform.position = new Vector3(1, 1, 0);
        missile.SetDirection(FixedVector2.right);
        missile.Launch(30f, Vector3.right, pd.Player, pd.Player.transform.position);
        Assert.True(EngineHost.RunUntil(() => near.health < 60, 45));
    }

    /// <summary>
    /// A bare state whose only transition key is Died, used as the running state of the enemy body
    /// and of the level.
    /// </summary>
    class Alive : State
    {
        public override List<string> SetupTransitionKeys() { return new List<string> { "Died" }; }
    }

    /// <summary>
    /// Failed differs from Alive only in type, so the level machine's MissionFailed transition can
    /// name it as a state of its own.
    /// </summary>
    class Failed : Alive { }

    [Fact]
    public void DamageAppliesReductionsWeakSpotAndShieldThenDeathCountsTheKillAndDropsLoot()
    {
        Boot();
        PlayerDescription pd = FullPlayer(new Vector3(-5, 1, 0));
        // Three goo pickups are pooled and registered in the loot table. The dying enemy drops
        // two, leaving one in the pool.
        GameObject goo = EngineHost.NewPrefab("Goo");
        goo.AddComponent<Rigidbody2DExtended>();
        goo.AddComponent<PooledTimedDestroy>().poolSize = 3;
        Set(goo.GetComponent<PooledTimedDestroy>(), "timeToDestroy", 100f);
        LootManager loot = new GameObject("LootManager").AddComponent<LootManager>();
        loot.gameObject.AddComponent<LootDropper>();
        StringHashTable table = new StringHashTable();
        table.keyList.Add("Goo"); table.valueList.Add(goo);
        Set(loot, "lootTable", table);
        loot.Initialize();

        Health enemy = Target("Bug", new Vector3(0, 1, 0), 100);
        GameObject body = enemy.gameObject;
        body.SetActive(false);
        body.AddComponent<MasterAnimator>().animators = new[] { body.AddComponent<Animator>() };
        StateMachine machine = body.AddComponent<StateMachine>();
        Alive alive = body.AddComponent<Alive>();
        DeathState death = body.AddComponent<DeathState>();
        LootAttribute drop = new LootAttribute();
        Set(drop, "prefab", goo); Set(drop, "amount", 2);
        Set(death, "dropsLoot", true); Set(death, "loot", drop);
        Transitions(alive, "Died", "DeathState");
        Transitions(death);
        StateList(machine, alive, alive, death);
        // Fire reduction 25 on a 100-health body. A plain 10-point fire hit leaves 92, and a
        // 5-point fire hit with the last flag set leaves 72.
        enemy.usesReductions = true;
        enemy.fireReduction = 25;
        body.SetActive(true);
        EngineHost.RunFrame();

        enemy.DoDamage(10, pd.Player, Health.DamageTYPE.fire);
        Assert.Equal(92, enemy.health);
        enemy.DoDamage(5, pd.Player, Health.DamageTYPE.fire, true);
        Assert.Equal(72, enemy.health);
        // A 30 shield takes all of a 50-point flagged hit here: health stays 72 and the shield
        // ends empty.
        enemy.InitializeShield(30);
        enemy.DoDamage(50, pd.Player, Health.DamageTYPE.fire, true);
        Assert.Equal(72, enemy.health);
        Assert.Equal(0f, enemy.ShieldCapacity);

        // A 200-point hit kills. The machine moves to DeathState, the player gets one kill, and
        // two of the three goo copies are spawned, leaving one pooled.
        enemy.DoDamage(200, pd.Player, Health.DamageTYPE.phys);
        Assert.Same(death, machine.CurrentState);
        Assert.True(enemy.isDead);
        Assert.Equal(1, pd.Player.GetComponent<PlayerStats>().TotalKills);
        Assert.Single(HiveManager.Instance.GetPool(goo).GetPooledObjects());
    }

    [Fact]
    public void DeadPlayerBeamsInAtTheBackpackAndADeadBackpackFailsTheMission()
    {
        Boot();
        Block("Floor", 0, -0.5f, 40, 1);
        PlayerDescription pd = FullPlayer(new Vector3(0, 1, 0));
        Arm(pd, Supplier(out _));
        Equip(pd, Utilities());
        BackpackController pack = Backpack(Vector3.zero);
        // The player starts carrying the pack. The level machine gets a running state whose
        // MissionFailed leads to Failed, and it is started by hand because Boot left it disabled.
        PlayerBackpack carry = pd.PlayerSharedData.PlayerBackpack;
        carry.PickupBackpack(true);
        StateMachine levelMachine = level.GetComponent<StateMachine>();
        Alive running = level.gameObject.AddComponent<Alive>();
        Failed failed = level.gameObject.AddComponent<Failed>();
        Transitions(running, "MissionFailed", "Failed");
        Transitions(failed);
        StateList(levelMachine, running, running, failed);
        levelMachine.InitializeStateMachine();
        // A respawn timer of 2 lets the first death end in a respawn within 600 frames.
        HiveManager.Instance.RespawnTimer = 2;
        EngineHost.RunFrames(5);

        // Dropped at x 0, the pack stays put while the player walks past x 3. On respawn the
        // player is back at the pack's x, at full health and carrying it again.
        carry.DropBackpack();
        Pad.SetAxis("Move Horizontal", 1);
        EngineHost.RunFrames(60);
        Pad.SetAxis("Move Horizontal", 0);
        Health health = pd.PlayerSharedData.Health;
        Assert.True(pd.Player.transform.position.x > 3f);
        health.DoDamage(1000, null);
        Assert.IsType<PlayerDeathState>(pd.PlayerSharedData.StateMachine.CurrentState);
        EngineHost.RunFrames(60);
        Assert.True(health.isDead);
        Assert.True(EngineHost.RunUntil(() => !health.isDead, 600));
        Assert.Equal(pack.transform.position.x, pd.Player.transform.position.x, 1);
        Assert.Equal(health.maxHealth, health.health);
        Assert.True(carry.HasBackpack);

        carry.DropBackpack();
        // With the respawn timer at 60, the player and then the pack are killed. The level is
        // expected to reach Failed with the pack dead and the player object inactive.
        HiveManager.Instance.RespawnTimer = 60;
        EngineHost.RunFrames(90);
        health.DoDamage(1000, null);
        pack.health.DoDamage(1000, null);
        Assert.True(EngineHost.RunUntil(() => levelMachine.CurrentState == failed, 600));
        Assert.True(pack.IsDead);
        Assert.False(pd.Player.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void TurretUtilityDeploysFromItsPoolShootsAndCoolsDown()
    {
        Boot();
        Block("Floor", 0, -0.5f, 40, 1);
        PlayerDescription pd = FullPlayer(new Vector3(0, 1, 0));
        UtilityManager manager = Equip(pd, Utilities());
        Utility turret = manager.CurrentUtility;
        Health enemy = Target("Bug", new Vector3(4, 1, 0), 100);
        ObjectPool pool = manager.deployablePool;
        EngineHost.RunFrame();

        // A press and release deploys the turret: the utility goes on cooldown and the
        // one-deployable pool is empty. The turret rests at y 0.5, a 1 by 1 box on a floor top at
        // 0, and then hits the target 4 units away.
        Pad.SetButton("Activate Utility", true);
        EngineHost.RunFrame();
        Pad.SetButton("Activate Utility", false);
        EngineHost.RunFrame();
        Assert.True(turret.OnCooldown);
        Assert.Empty(pool.GetPooledObjects());
        DeployableTurret deployed = UnityEngine.Object.FindObjectOfType<DeployableTurret>();
        Assert.Equal(0.5f, deployed.transform.position.y, 1);
        Assert.True(EngineHost.RunUntil(() => enemy.health < 100, 180));

        // Pressing again during the cooldown deploys nothing more. The cooldown of 2 ends first;
        // after the lifespan of 3 the turret returns and the pool holds one again.
        Pad.SetButton("Activate Utility", true);
        EngineHost.RunFrame();
        Pad.SetButton("Activate Utility", false);
        EngineHost.RunFrame();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DeployableTurret>());
        Assert.True(EngineHost.RunUntil(() => !turret.OnCooldown, 150));
        Assert.True(EngineHost.RunUntil(() => pool.GetPooledObjects().Count == 1, 120));

        // Deployed again from its pool, the turret plays its sound again.
        Pad.SetButton("Activate Utility", true);
        EngineHost.RunFrame();
        Pad.SetButton("Activate Utility", false);
        EngineHost.RunFrame();
        Assert.Empty(pool.GetPooledObjects());
        // With a pool of one, the object deployed again is the same one found earlier, so its
        // sound instance is read from it.
        Assert.True(((FMOD.Studio.EventInstance)Get(deployed, "utilityEventSound")).playing);

        // Armor Hardening switched on as the level start does raises max health once.
        Health health = pd.PlayerSharedData.Health;
        int maxHealth = health.maxHealth;
        // Switching in Armor Hardening with a modifier of 50 and enabling it raises max health by
        // exactly 50.
        ArmorHardening armor = new GameObject("ArmorHardening").AddComponent<ArmorHardening>();
        armor.healthModifier = 50;
        manager.SwitchUtility(armor);
        manager.EnableUtility(true);
        Assert.Equal(maxHealth + 50, health.maxHealth);
        Assert.Empty(errors);
    }

    [Fact]
    public void SpawnersLeaderPathsToThePlayerAndItsBugsAttack()
    {
        Boot();
        // The player stands at x 14 on the tile floor at y -3.5. The spawner node at (2, -4)
        // carries the path runners and sends soldiers after a base time of 0.5.
        PlayerDescription pd = FullPlayer(new Vector3(14, -3.5f, 0));
        GameObject node = new GameObject("Spawner");
        node.transform.position = new Vector3(2, -4, 0);
        Set(node.AddComponent<PathRunner>(), "checkAgainst", ground);
        Set(Set(node.AddComponent<PlatformerPathRunner>(), "checkAgainst", ground), "jumpDistanceCheck", 4f);
        BugSpawner spawner = node.AddComponent<BugSpawner>();
        spawner.EnemyType = ENEMY_TYPE.Soldier;
        Set(spawner, "baseTime", 0.5f);
        AIManager ai = Hive(new List<GameObject> { node }, null);
        ai.EnableSpawningAggressiveAI(true);

        Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<SoldierLeaderData>() != null, 120));
        SoldierLeaderData leader = UnityEngine.Object.FindObjectOfType<SoldierLeaderData>();
        // The leader targets the player and leads one bug, its default count. It walks until
        // attacking, which happens between x 11.5 and 14, and its bug's claw then hurts the
        // player.
        Assert.Same(pd.Player, leader.Target);
        Assert.Single(leader.Bugs);
        Assert.True(EngineHost.RunUntil(() => leader.IsAttacking, 600));
        Assert.InRange(leader.transform.position.x, 11.5f, 14f);
        Assert.IsType<GroundAttack>(leader.Bugs[0].StateMachine.CurrentState);
        Assert.True(EngineHost.RunUntil(() => pd.PlayerSharedData.Health.health < 100, 120));

        // Once the leader is gone (as the Despawn state removes it), the spawner, which has no
        // Animator, sends the next one.
        ai.RemovePathLeader(leader);
        // With one leader in the pool, the same object goes inactive and comes back active, again
        // with one bug.
        Assert.False(leader.Active);
        Assert.True(EngineHost.RunUntil(() => leader.Active, 120));
        Assert.Single(leader.Bugs);
        Assert.Empty(errors);
    }

    [Fact]
    public void StationaryLurkerAttacksOnlyWithinRange()
    {
        Boot();
        PlayerDescription pd = FullPlayer(new Vector3(20, -3.5f, 0));
        Health health = pd.PlayerSharedData.Health;
        // The lurker is a 1 by 1 block at (4, -4), assembled inactive. It searches every 0.2
        // within radius 4 for the Player layer.
        GameObject go = Block("Lurker", 4, -4, 1, 1);
        go.SetActive(false);
        go.AddComponent<Health>().spriteRenderers = new SpriteRenderer[0];
        StationaryEnemySharedData data = go.AddComponent<StationaryEnemySharedData>();
        Animator anim = go.AddComponent<Animator>();
        anim.AddTransition("Attack", "Attack");
        Set(data, "animator", anim);
        Set(data, "searchRadius", 4f);
        Set(data, "searchRate", 0.2f);
        Set(data, "targetLayers", (LayerMask)LayerMask.GetMask("Player"));
        StateMachine machine = go.AddComponent<StateMachine>();
        StationaryEnemyInit init = go.AddComponent<StationaryEnemyInit>();
        StationaryEnemyIdle idle = go.AddComponent<StationaryEnemyIdle>();
        TrapdoorAttack attack = go.AddComponent<TrapdoorAttack>();
        // The trigger and damage boxes are both 3 by 3 and sit on their own children.
        foreach (string part in new[] { "triggerCollider", "damageCollider" })
        {
            BoxCollider2D box = Child(go, part).AddComponent<BoxCollider2D>();
            box.size = new Vector2(3, 3);
            Set(attack, part, box);
        }
        Set(attack, "damageLayers", (LayerMask)LayerMask.GetMask("Player"));
        attack.Damage = 15;
        attack.AttackRate = 0.2f;
        // init leads to idle on FinishedInit, idle to the trapdoor attack on WithinRange, and the
        // attack back to idle on OutOfRange.
        Transitions(init, "FinishedInit", "StationaryEnemyIdle");
        Transitions(idle, "WithinRange", "TrapdoorAttack");
        Transitions(attack, "OutOfRange", "StationaryEnemyIdle");
        StateList(machine, init, init, idle, attack);
        go.SetActive(true);
        // Passed to Hive as a stationary enemy, the lurker comes out of Setup with a max health of
        // 50.
        Hive(new List<GameObject>(), new List<GameObject> { go });
        Assert.Equal(50, go.GetComponent<Health>().maxHealth);

        // At x 20 the player is 16 away, beyond radius 4, so sixty frames leave the lurker idle.
        // At x 6 it is 2 away and the attack animation starts.
        EngineHost.RunFrames(60);
        Assert.Same(idle, machine.CurrentState);
        pd.Player.transform.position = new Vector3(6, -3.5f, 0);
        Assert.True(EngineHost.RunUntil(() => anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"), 60));
        Assert.Same(attack, machine.CurrentState);
        // The damage check and the end of the attack are called directly; one 15-point hit leaves
        // the player at 85.
        attack.CheckForCollision();
        attack.EndAttack();
        Assert.Equal(85, health.health);

        pd.Player.transform.position = new Vector3(20, -3.5f, 0);
        Assert.True(EngineHost.RunUntil(() => machine.CurrentState == idle, 60));
        Assert.Empty(errors);
    }

    /// <summary>
    /// Builds a boss action with the given name and a timing of 0.25.
    /// </summary>
    static BossAction Act(string action)
    {
        BossAction act = new BossAction();
        Set(act, "action", action);
        Set(act, "timing", 0.25f);
        return act;
    }

    [Fact]
    public void BossSpawnerRaisesTheHarvesterWithScaledHealthAndItsActionsFollowTheList()
    {
        Boot();
        FullPlayer(new Vector3(14, -3.5f, 0));
        // A 400-health Harvester with one pattern of TailShot, Vomit and Ingest, placed by a boss
        // spawner tile at (10, -3) in a Boss-type level.
        GameObject boss = EngineHost.NewPrefab("Harvester");
        boss.AddComponent<Health>().maxHealth = 400;
        boss.AddComponent<MasterAnimator>().animators = new[] { boss.AddComponent<Animator>() };
        BossActionPattern pattern = new BossActionPattern();
        Set(pattern, "actions", new[] { Act("TailShot"), Act("Vomit"), Act("Ingest") });
        Set(boss.AddComponent<HarvesterSharedData>(), "patterns", new[] { pattern });
        StateMachine machine = boss.AddComponent<StateMachine>();
        HarvesterIdle idle = boss.AddComponent<HarvesterIdle>();
        Transitions(idle);
        StateList(machine, idle, idle);
        GameObject tile = new GameObject("BossSpawner");
        tile.transform.position = new Vector3(10, -3, 0);
        Set(tile.AddComponent<BossSpawner>(), "prefab", boss);
        level.BossSpawnerTiles = new List<GameObject> { tile };
        level.CurrentLevelType = LEVEL_TYPE.Boss;

        // Setup spawns the boss at the tile, and the 50 percent setting halves its 400 to 200. The
        // boss UI shows the Harvester name, and 50 damage leaves the bar at 150 over 200, which is
        // 0.75.
        GameObject spawned = Hive(new List<GameObject>(), null).AllBosses[0];
        Health health = spawned.GetComponent<Health>();
        Assert.Equal(new Vector3(10, -3, 0), spawned.transform.position);
        Assert.Equal(200, health.maxHealth);
        Assert.Equal(200, health.health);
        Assert.Equal("Harvester", ((Text)Get(gameUI.bossUI, "nameTextField")).text);
        health.DoDamage(50, null);
        Assert.Equal(0.75f, gameUI.bossUI.GetComponent<HealthUIController>().HealthSlider.value);

        HarvesterSharedData data = spawned.GetComponent<HarvesterSharedData>();
        List<string> fired = new List<string>();
        // Each change of the current action is recorded, up to four changes or 300 frames. The
        // pattern runs in list order and starts over with TailShot.
        for (int i = 0; i < 300 && fired.Count < 4; i++)
        {
            BossAction last = data.CurrentAction;
            EngineHost.RunFrame();
            if (data.CurrentAction != last) fired.Add(data.CurrentAction.Action);
        }
        Assert.Equal(new[] { "TailShot", "Vomit", "Ingest", "TailShot" }, fired);
        Assert.Empty(errors);
    }

    [Fact]
    public void WalkingOverGooHealingAndBombPickupsAddsGooHealthAndAmmo()
    {
        Boot();
        Block("Floor", 0, -0.5f, 40, 1);
        PlayerDescription pd = FullPlayer(new Vector3(0, 1, 0));
        Arm(pd, Supplier(out _));
        LootManager loot = level.gameObject.AddComponent<LootManager>();
        StringHashTable table = new StringHashTable();
        List<GameObject> prefabs = new List<GameObject>();
        // One pooled prefab each for Goo, HealingPickup and BombPickup, on the Pickup layer with a
        // pool size of 1, keyed by type name in the loot table.
        foreach (Type kind in new[] { typeof(Goo), typeof(HealingPickup), typeof(BombPickup) })
        {
            GameObject prefab = EngineHost.NewPrefab(kind.Name);
            prefab.layer = LayerMask.NameToLayer("Pickup");
            prefab.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            prefab.AddComponent<Rigidbody2DExtended>();
            PooledTimedDestroy pooled = prefab.AddComponent<PooledTimedDestroy>();
            pooled.poolSize = 1;
            Set(pooled, "timeToDestroy", 100f);
            Set(prefab.AddComponent(kind), "poolableComponent", pooled);
            table.keyList.Add(kind.Name); table.valueList.Add(prefab);
            prefabs.Add(prefab);
        }
        // Goo gives 5 and healing gives 2 goo and 30 health; the bomb pickup keeps its own
        // amounts.
        Set(prefabs[0].GetComponent<Goo>(), "amount", 5);
        Set(Set(prefabs[1].GetComponent<HealingPickup>(), "gooAmount", 2), "healthAmount", 30);
        Set(loot, "lootTable", table);
        loot.Initialize();
        // The three pickups are placed on the floor at x 2, 4 and 6, in that order.
        for (int i = 0; i < 3; i++)
            HiveManager.Instance.GetPool(prefabs[i]).SpawnObject().transform.position = new Vector3(2 + 2 * i, 0.3f, 0);
        // A 50-point hit and a bomb count of 1 set up what the pickups restore.
        Health health = pd.PlayerSharedData.Health;
        health.DoDamage(50, null);
        pd.PlayerSharedData.WeaponManager.SetBombAmmo(1);
        EngineHost.RunFrame();

        Pad.SetAxis("Move Horizontal", 1);
        // Walking past x 7 collects all three. Goo ends at 5 + 2 = 7, with only the Goo pickup's 5
        // in the profile stats. Health ends at 80, thirty back after the 50-point hit, and bombs
        // at 1 + 1 = 2. Every pickup is back in its pool.
        Assert.True(EngineHost.RunUntil(() => pd.Player.transform.position.x > 7f, 300));
        Assert.Equal(7, pd.PlayerSharedData.GooManager.goo);
        Assert.Equal(5, pd.Profile.Stats.Goo);
        Assert.Equal(80, health.health);
        Assert.Equal(2, pd.PlayerSharedData.WeaponManager.GetBombAmmo());
        Assert.All(prefabs, p => Assert.Single(HiveManager.Instance.GetPool(p).GetPooledObjects()));
        Assert.Empty(errors);
    }
}
