/*
 * Builds in code the objects that the game's scenes and prefabs would hold: the boot object, the
 * Loadout lobby with four player stations, and the challenge menu. It then drives them with
 * simulated controller input, a frame at a time. Boot must run before Lobby or ChallengeMenu,
 * because it creates the GameInfoManager and hooks AddContainer onto scene loads, and Dispose
 * unhooks it again. Wire fills empty serialized references by reflection, and Press and Choose are
 * the input layer every scenario uses. For the online test, the assembly is loaded again into its
 * own load context as a second peer, and RunBoth alternates frames between the two.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using draterex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Lobby, store, customization, challenges and names, run through the game's own scripts.</summary>
public class LoadoutTests : EngineTest
{
    // ---- scene building ----
    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        // The object is created active, then parented with worldPositionStays false so its local
        // transform stays at identity under the parent.
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Passing active false lets callers add and configure components before Unity runs their
        // Awake and OnEnable, which happens only when the object is switched on.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        // The component sits on a fresh object named by name, so tests can find it under its
        // parent.
        return Go(name, parent).AddComponent<T>();
    }

    /// <summary>A button as the UI prefabs hold it: an Image, the Button and a Text label.</summary>
    static Button Btn(string name, GameObject parent)
    {
        // The label is a child object named "Text", while the Image and the Button share the
        // button's own object.
        GameObject go = Go(name, parent);
        go.AddComponent<Image>();
        Add<Text>("Text", go);
        return go.AddComponent<Button>();
    }

    /// <summary>Gives the empty object references of a serialized object new child objects, as the prefab's wiring would.</summary>
    static T Wire<T>(T target, GameObject parent, params string[] only)
    {
        // Walks from the most derived type up to MonoBehaviour or object; DeclaredOnly means each
        // field is visited once, on the type that declares it.
        for (Type t = target.GetType(); t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type type = f.FieldType;
                // Only serialized fields are touched (public or marked SerializeField), and only
                // those named in only when any are given. Arrays, structs, enums and strings are
                // skipped, so such fields need explicit Set calls.
                if ((only.Length > 0 && !only.Contains(f.Name)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || type.IsArray || type.IsValueType || type == typeof(string)) continue;
                // own marks types from the game assembly, found through LoadoutSharedData; only
                // those are recursed into.
                bool own = type.Assembly == typeof(LoadoutSharedData).Assembly;
                object value = f.GetValue(target);
                // Null GameObject and Button fields get new children of parent named after the
                // field, and a Button gets the full Image, Button and label set from Btn.
                if (value == null && type == typeof(GameObject)) value = Go(f.Name, parent);
                else if (value == null && type == typeof(Button)) value = Btn(f.Name, parent);
                else if (value == null && typeof(Component).IsAssignableFrom(type)) value = Go(f.Name, parent).AddComponent(type);
                else if (own && !typeof(UnityEngine.Object).IsAssignableFrom(type)) value = Wire(value ?? Activator.CreateInstance(type), parent);
                // A game component created just now (the field was still null) is wired in turn,
                // with its own object as parent; components that were already set are left as they
                // are.
                if (own && value is Component c && f.GetValue(target) == null) Wire(c, c.gameObject);
                f.SetValue(target, value);
            }
        // Returning the target lets calls be nested, as in Wire(Add<PromptContainer>(...), lobby).
        return target;
    }

    static Challenge NewChallenge(string key, string path, Challenge.DURATION duration, Challenge.TYPE type)
    {
        Challenge c = new Challenge();
        // Set writes the private fields by name, so the challenge carries the key, server path,
        // duration and type that LoadChallengeMode and GameInfoManager read.
        Set(c, "key", key); Set(c, "serverPath", path); Set(c, "duration", duration); Set(c, "type", type);
        return c;
    }

    /// <summary>Every loaded scene gets the SceneContainer GameInfoManager looks for, as scene data would hold.</summary>
    static void AddContainer(Scene scene, LoadSceneMode mode)
    {
        // The root starts inactive so the SceneContainer already has its sceneName and objects
        // container when it wakes on SetActive(true).
        GameObject root = Go(scene.name + " Root", null, false);
        SceneContainer container = root.AddComponent<SceneContainer>();
        Set(container, "sceneName", scene.name);
        Set(container, "objectsContainer", Go("Objects", root));
        root.SetActive(true);
    }

    /// <summary>The boot object: GameInfoManager with its camera, fade and a child NetControllerImpl.</summary>
    public static GameInfoManager Boot(params Challenge[] challenges)
    {
        // The camera prefab is handed to GameInfoManager as mainCameraPrefab.
        GameObject camera = EngineHost.NewPrefab("Main Camera");
        camera.AddComponent<Camera>();
        // Boot stays inactive until every reference below is set, so GameInfoManager and the Steam
        // components wake fully wired.
        GameObject boot = Go("Boot", null, false);
        GameInfoManager info = boot.AddComponent<GameInfoManager>();
        boot.AddComponent<MenuHighlight>();
        GameObject fade = Go("Fade", boot);
        fade.AddComponent<CanvasGroup>();
        Set(info, "universalFadeUI", fade.AddComponent<FadeUI>());
        Set(info, "netController", Add<NetControllerImpl>("Net", boot));
        Set(info, "mainCameraPrefab", camera);
        // With no arguments, params gives an empty challenge array.
        Set(info, "challenges", challenges);
        Set(info, "languages", new[] { "English" });
        Set(info, "dialogueUI", Add<DialogueUI>("Dialogue", boot));
        boot.AddComponent<SteamManager>();
        boot.AddComponent<SteamLeaderboards>();
        boot.AddComponent<SteamGameManager>();
        boot.AddComponent<SteamAchievements>();
        boot.SetActive(true);
        // Later scene loads get a container through this hook; the scene already loaded is given
        // one by hand on the next line, because sceneLoaded does not fire for it.
        SceneManager.sceneLoaded += AddContainer;
        AddContainer(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        // The order matters: containers exist before Initialize, Steam is initialized after
        // GameInfoManager, and the profile data is loaded last; one frame then lets Start methods
        // run.
        info.Initialize();
        Singleton<SteamGameManager>.Instance.Initialize();
        SaveLoadUtilities.LoadData(DATA_TYPE.profile);
        EngineHost.RunFrame();
        return info;
    }

    public override void Dispose()
    {
        // sceneLoaded is a static event and AddContainer is static, so without this every later
        // test's scene loads would also get containers from this hook.
        SceneManager.sceneLoaded -= AddContainer;
        base.Dispose();
    }

    static PlayerDescription Join(GameInfoManager info, int number, string profile)
    {
        // number is used both as the player number and as the index into NetPlayer.Players, so
        // player n reads device n.
        PlayerDescription player = new PlayerDescription(number, NetPlayer.Players[number]);
        player.Profile = new ProfileData(profile);
        info.SetPlayerDescription(player);
        return player;
    }

    // ---- the Loadout scene ----
    static Sprite NewSprite(string name)
    {
        // A blank 100 by 100 texture with a centred pivot. The name is what the tests compare, as
        // with host.icon.name == "Star".
        Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        // Components are added by type, so one call can build a prefab from several types.
        GameObject go = EngineHost.NewPrefab(name);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static GameObject RectGo(string name, GameObject parent, params Type[] components)
    {
        GameObject go = Go(name, parent);
        // Adding a RectTransform replaces the object's Transform, which the pickers' sections need
        // as UI rectangles.
        go.AddComponent<RectTransform>();
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static Image[] Icons(GameObject parent)
    {
        // Three option images, each with a child "Lock" object, as each picker row holds them.
        return Enumerable.Range(0, 3).Select(i => { Image icon = Add<Image>("Option", parent); Go("Lock", icon.gameObject); return icon; }).ToArray();
    }

    static T[] MenuButtons<T>(GameObject main, params string[] names) where T : struct
    {
        // Each name becomes a Button under main and a MenuButton struct that points at it.
        return names.Select(n =>
        {
            Button b = Btn(n, main);
            // The struct is boxed into an object so that each Set lands on the same box; setting
            // fields on a T local through reflection would change a copy each time. Unboxing then
            // yields the filled struct.
            object button = new T();
            Set(button, "name", n); Set(button, "background", b.image); Set(button, "menuButton", b); Set(button, "selectedBorder", Go("Border", b.gameObject));
            return (T)button;
        }).ToArray();
    }

    /// <summary>A store or customization dialog: main menu buttons, three picker sections found by name, the locked state.</summary>
    static GameObject Dialog<TMode, TPick>(string name, GameObject station, OmniUIController omni, string[] sections, string[] buttons)
        where TMode : State where TPick : State
    {
        // The dialog starts inactive under the station, so its states wake only when the omni UI
        // shows it.
        GameObject d = Go(name, station, false);
        d.AddComponent<Animator>();
        StateMachine machine = d.AddComponent<StateMachine>();
        GameObject main = Go("MainMenu", d);
        main.AddComponent<CanvasGroup>();
        TMode mode = d.AddComponent<TMode>();
        Set(mode, "omniUI", omni); Set(mode, "menuDialog", main); Set(mode, "dialogCanvasGroup", d.AddComponent<CanvasGroup>());
        GameObject picker = Go("Picker", d);
        picker.AddComponent<CanvasGroup>();
        foreach (string section in sections)
        {
            // Each section gets two arrows, an UnlockPanel with a Cost text, name and detail texts
            // and an input prompt. Its "<section>Select" animator sits beside it under the picker.
            GameObject sec = RectGo(section, picker, typeof(CanvasGroup), typeof(Animator));
            Btn("Left Arrow", sec); Btn("Right Arrow", sec);
            Add<Animator>(section + "Select", picker);
            GameObject unlock = Go("UnlockPanel", sec);
            unlock.AddComponent<Animator>(); Add<Text>("Cost", unlock);
            Add<Text>("Equipment Name", sec); Add<Text>("Equipment Detail", sec); Go("Equipment Input Prompt", sec);
        }
        TPick pick = d.AddComponent<TPick>();
        Set(pick, "omniUI", omni);
        // Set returns its target, so the locked state is created, wired and named in one line.
        BaseModeLocked locked = Set(d.AddComponent<BaseModeLocked>(), "omniUI", omni);
        // The mode menu leads to the picker through ModeSelect and to the locked state through
        // Lock; GoBack and Unlock both return to the mode menu.
        Transitions(mode, "ModeSelect", typeof(TPick).Name, "Lock", "BaseModeLocked");
        Transitions(pick, "GoBack", typeof(TMode).Name);
        Transitions(locked, "Unlock", typeof(TMode).Name);
        StateList(machine, mode, mode, pick, locked);
        // The customization dialog gets colour, insignia and skin icon rows plus lock texts; the
        // store gets weapon, bomb and utility rows and an upgrade panel built from an object with
        // an Animator and a Cost text.
        if (mode is JumperModeSelect)
        {
            Set(mode, "menuButtons", MenuButtons<JumperModeSelect.MenuButton>(main, buttons));
            Set(pick, "customizationDialog", picker);
            Set(pick, "colorIcons", Icons(picker)); Set(pick, "insigniaIcons", Icons(picker)); Set(pick, "skinIcons", Icons(picker));
            Set(pick, "lockTextField", Add<Text>("Locked", picker)); Set(pick, "lockDescriptionField", Add<Text>("Locked Detail", picker));
        }
        else
        {
            Set(mode, "menuButtons", MenuButtons<StoreModeSelect.MenuButton>(main, buttons));
            Set(pick, "equipDialog", picker);
            Set(pick, "weaponIcons", Icons(picker)); Set(pick, "bombIcons", Icons(picker)); Set(pick, "utilityIcons", Icons(picker));
            GameObject upgrade = Go("Upgrade", picker);
            upgrade.AddComponent<Animator>(); Add<Text>("Cost", upgrade);
            Set(pick, "upgradePanel", new StoreEquipmentSelect.Panel(upgrade));
        }
        return d;
    }

    /// <summary>One jumper station: its state machine, omni UI with both dialogs, and its profile editor.</summary>
    static GameObject StationPrefab(LoadoutSharedData shared)
    {
        // The station is built once as a prefab and then instantiated four times by BuildLobby.
        GameObject st = EngineHost.NewPrefab("Station");
        StateMachine machine = st.AddComponent<StateMachine>();
        LoadoutUIController ui = st.AddComponent<LoadoutUIController>();
        LoadoutJoin join = st.AddComponent<LoadoutJoin>();
        join.joinTextBlock = Add<Text>("Press to join", st);
        LoadoutProfileSelect profile = st.AddComponent<LoadoutProfileSelect>();
        LoadoutJumperSelect jumper = Set(st.AddComponent<LoadoutJumperSelect>(), "loadoutSharedData", shared);
        LoadoutEquipmentSelect equipment = st.AddComponent<LoadoutEquipmentSelect>();
        LoadoutReady ready = st.AddComponent<LoadoutReady>();
        // Finished moves join, profile, jumper and equipment one step forward; Back steps one back
        // and Reset returns to join. Ready has no Finished, so it ends the chain.
        Transitions(join, "Finished", "LoadoutProfileSelect");
        Transitions(profile, "Finished", "LoadoutJumperSelect", "Back", "LoadoutJoin", "Reset", "LoadoutJoin");
        Transitions(jumper, "Finished", "LoadoutEquipmentSelect", "Back", "LoadoutProfileSelect", "Reset", "LoadoutJoin");
        Transitions(equipment, "Finished", "LoadoutReady", "Back", "LoadoutJumperSelect", "Reset", "LoadoutJoin");
        Transitions(ready, "Back", "LoadoutEquipmentSelect", "Reset", "LoadoutJoin");
        StateList(machine, join, join, profile, jumper, equipment, ready);

        OmniUIController omni = st.AddComponent<OmniUIController>();
        omni.background = Add<Image>("Background", st);
        omni.banner = Add<Image>("Banner", st);
        omni.banner.gameObject.AddComponent<Animator>();
        omni.icon = Add<Image>("Icon", st);
        omni.iconAnimator = omni.icon.gameObject.AddComponent<Animator>();
        omni.profileNameField = Add<Text>("Name", st);
        omni.bankTextField = Add<Text>("Bank", st);
        // Both dialogs have four menu buttons with Ready fourth, which is why the tests use
        // Choose(3, …) to move a station on. Index 0 of omni.dialogs is the customization dialog,
        // and index 1 is the store.
        GameObject customization = Dialog<JumperModeSelect, JumperCustomizationSelect>("Customization", st, omni, new[] { "Color", "Icon", "Skin" }, new[] { "Color Select", "Icon Select", "Skin Select", "Ready" });
        Set(customization.GetComponent<JumperCustomizationSelect>(), "loadoutUI", ui);
        omni.dialogs = new[] { customization, Dialog<StoreModeSelect, StoreEquipmentSelect>("Store", st, omni, new[] { "Weapon", "Bomb", "Utility" }, new[] { "Weapon Select", "Bomb Select", "Utility Select", "Ready" }) };

        // The profile editor runs its own state machine: idle opens the select list, and the list
        // closes back to idle.
        GameObject editor = Go("Profile Editor", st);
        StateMachine editorMachine = editor.AddComponent<StateMachine>();
        Set(ui, "profileEditorData", editor.AddComponent<ProfileEditorData>());
        GameObject select = Go("Select", editor, false);
        ProfileEditorIdle idle = editor.AddComponent<ProfileEditorIdle>();
        idle.selectScreen = select;
        idle.createScreen = Go("Create", editor, false);
        ProfileEditorSelect list = editor.AddComponent<ProfileEditorSelect>();
        Set(list, "selectScreen", select);
        // Three profile listings, each a button with a child Delete animator; the Up and Down
        // arrows and the delete prompt sit on the same select screen.
        Set(list, "profileFields", Enumerable.Range(0, 3).Select(i => { Button b = Btn("Listing", select); Add<Animator>("Delete", b.gameObject); return b.gameObject; }).ToArray());
        Set(list, "arrowUp", Btn("Up", select)); Set(list, "arrowDown", Btn("Down", select)); Set(list, "deletePrompt", Go("Delete Prompt", select));
        Transitions(idle, "Open", "ProfileEditorSelect");
        Transitions(list, "Close", "ProfileEditorIdle");
        StateList(editorMachine, idle, idle, list);
        return st;
    }

    static GameObject JumperPrefab()
    {
        // The collider, physics, health and goo components are the ones the jumper prefab carries;
        // the tests later read the GooManager to set a discount.
        GameObject j = Prefab("Jumper", typeof(BoxCollider2D), typeof(Phys2dCollision), typeof(Phys2dSharedData), typeof(Health), typeof(GooManager));
        PlayerPaletteController palette = j.AddComponent<PlayerPaletteController>();
        // Legs is a child of the jumper, and the torso hangs under a TorsoAnchor inside the legs,
        // so the torso follows the legs.
        GameObject legs = Go("Jumper_Legs", j), torso = Go("Jumper_Torso", Go("TorsoAnchor", legs));
        palette.legsSpriteRenderer = legs.AddComponent<SpriteRenderer>();
        palette.legsAnimator = legs.AddComponent<Animator>();
        palette.torsoSpriteRenderer = torso.AddComponent<SpriteRenderer>();
        palette.torsoAnimator = torso.AddComponent<Animator>();
        palette.playerIcon = Add<SpriteRenderer>("Indicator Icon", j);
        palette.hoverRenderer = Add<ParticleSystemRenderer>("Hover", j);
        palette.hoverRenderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        // The MasterAnimator is given the legs and torso animators together.
        j.AddComponent<MasterAnimator>().animators = new[] { palette.legsAnimator, palette.torsoAnimator };
        InputWeaponManager weapons = j.AddComponent<InputWeaponManager>();
        weapons.torsoObject = torso;
        weapons.weaponAnimator = Add<Animator>("Weapon", torso);
        // The weapon manager starts disabled, with its torso and weapon animator already set.
        weapons.enabled = false;
        j.AddComponent<PlayerSharedData>();
        return j;
    }

    static EquipmentData Item(string name, EQUIPMENT_TYPE type, bool owned, params int[] costThenDemoCost)
    {
        EquipmentData e = new EquipmentData { equipmentName = name, displayName = name, statKey = name.ToLower(), details = new[] { name }, equipmentType = type, icons = new EquipmentIcon() };
        Set(e, "defaultUnlock", owned);
        // The extra numbers are read in pairs, one level per pair. Laser's 150, 60, 200, 20 gives
        // level 1 at cost 150 and demo cost 60, and level 2 at 200 and 20; a trailing odd number
        // is dropped by the integer division.
        e.equipmentLevelData = Enumerable.Range(0, costThenDemoCost.Length / 2).Select(i => new EquipmentLevelData { level = i + 1, rank = i + 1, cost = costThenDemoCost[2 * i], demoCost = costThenDemoCost[2 * i + 1] }).ToArray();
        return e;
    }

    static PlayerPalette Palette(GameObject parent, string name, Color color)
    {
        PlayerPalette p = Add<PlayerPalette>(name, parent);
        // Multiplying a Color scales all four components, alpha included. The primary colour is
        // what a profile stores, as slash-separated components: Classic_Red is saved as "1/0/0/1".
        p.primaryColor = color; p.highlightColor = color * 1.2f; p.lowlightColor = color * 0.5f;
        p.colorIcon = NewSprite(name);
        return p;
    }

    static Skin NewSkin(string name, uint dlc, params PlayerPalette[] palettes)
    {
        Skin skin = new Skin { name = name, statKey = name.ToLower(), icon = NewSprite(name), palettes = palettes };
        LockEquipmentData lockData = new LockEquipmentData();
        // A non-zero dlc marks the skin locked under that app id; in the lobby that is only Robot.
        Set(lockData, "locked", dlc > 0); Set(lockData, "appId", dlc);
        Set(skin, "lockData", lockData);
        return skin;
    }

    static SkinSupplier.Insignia NewInsignia(string key)
    {
        SkinSupplier.Insignia insignia = new SkinSupplier.Insignia();
        // playerIcon's sprite is named after the key, which is how the tests check insignias by
        // name; loadoutIcon gets " Large" appended.
        Set(insignia, "key", key); Set(insignia, "playerIcon", NewSprite(key)); Set(insignia, "loadoutIcon", NewSprite(key + " Large"));
        // Each insignia gets its own lock data with default field values.
        Set(insignia, "lockData", new LockEquipmentData());
        return insignia;
    }

    static ChatController Chat(GameObject parent)
    {
        ChatController chat = Add<ChatController>("Chat", parent);
        ScrollRect messages = Add<ScrollRect>("Messages", chat.gameObject);
        messages.content = Add<RectTransform>("Content", messages.gameObject);
        // The tuple list sets four chat fields in one loop: the scroll view, the input field, a
        // Text message prefab and a cap of 20 messages.
        foreach (var f in new (string, object)[] { ("messagesContainer", messages), ("chatInputField", Add<InputField>("Input", chat.gameObject)), ("messagePrefab", Prefab("Message", typeof(Text))), ("maxMessageCount", 20) })
            Set(chat, f.Item1, f.Item2);
        return chat;
    }

    static Menu NewMenu(string name, GameObject parent)
    {
        Menu menu = Add<Menu>(name, parent);
        // The menu's container starts inactive, and the menu has one button.
        Set(menu, "container", Go("Container", menu.gameObject, false));
        Set(menu, "buttons", new[] { Btn("Button", menu.gameObject) });
        return menu;
    }

    /// <summary>The Loadout scene as its scene data holds it: the lobby state machine, suppliers, scene UI and four stations.</summary>
    public static LoadoutSharedData Lobby()
    {
        // An additive load finishes on the next frame, so a frame runs before the scene is made
        // active; objects created afterwards land in the Loadout scene. The sceneLoaded hook has
        // already given it a container.
        SceneManager.LoadScene("Loadout", LoadSceneMode.Additive);
        EngineHost.RunFrame();
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Loadout"));
        LoadoutSharedData shared = BuildLobby(null);
        // Twenty more frames let the lobby's initial state and the stations settle before the test
        // presses anything.
        EngineHost.RunFrames(20);
        return shared;
    }

    static LoadoutSharedData BuildLobby(GameObject parent)
    {
        // Inactive until the end of the build, so every lobby component wakes with its suppliers,
        // UI and stations set. A null parent puts it at the scene root, and the peer passes its
        // scene container instead.
        GameObject lobby = Go("Lobby", parent, false);
        StateMachine machine = lobby.AddComponent<StateMachine>();
        LoadoutSharedData shared = lobby.AddComponent<LoadoutSharedData>();
        LoadoutInitialize init = lobby.AddComponent<LoadoutInitialize>();
        LoadoutLocal local = lobby.AddComponent<LoadoutLocal>();
        LoadoutOnline online = lobby.AddComponent<LoadoutOnline>();
        // The initial state can go local or online, and local and online can switch to each other.
        Transitions(init, "Local", "LoadoutLocal", "Online", "LoadoutOnline");
        Transitions(local, "Online", "LoadoutOnline");
        Transitions(online, "Local", "LoadoutLocal");
        StateList(machine, init, init, local, online);

        WeaponSupplier weapons = Add<WeaponSupplier>("Weapons", lobby);
        // Rifle and Grenade are owned from the start; Laser and Cluster must be bought. Rifle has
        // three levels, Laser two, and the bombs one each.
        weapons.equipmentData = new System.Collections.Generic.List<EquipmentData> {
            Item("Rifle", EQUIPMENT_TYPE.weapon, true, 0, 0, 100, 40, 200, 80), Item("Laser", EQUIPMENT_TYPE.weapon, false, 150, 60, 200, 20),
            Item("Grenade", EQUIPMENT_TYPE.bomb, true, 0, 0), Item("Cluster", EQUIPMENT_TYPE.bomb, false, 80, 30) };
        UtilitySupplier utilities = Add<UtilitySupplier>("Utilities", lobby);
        utilities.equipmentData = new System.Collections.Generic.List<EquipmentData> { Item("Shield", EQUIPMENT_TYPE.utility, true, 0, 0), Item("Jetpack", EQUIPMENT_TYPE.utility, false, 120, 50) };
        SkinSupplier skins = Add<SkinSupplier>("Skins", lobby);
        GameObject palettes = Go("Palettes", lobby);
        // Classic has two palettes, Robot is DLC-locked with two, and Tall has three. The
        // customization test uses this to cover wrapping and skins with different palette counts.
        skins.skins = new[] {
            NewSkin("Classic", 0, Palette(palettes, "Classic_Red", new Color(1, 0, 0, 1)), Palette(palettes, "Classic_Blue", new Color(0, 0, 1, 1))),
            NewSkin("Robot", 999, Palette(palettes, "Robot_Grey", new Color(0.5f, 0.5f, 0.5f, 1)), Palette(palettes, "Robot_Gold", new Color(1, 0.8f, 0, 1))),
            NewSkin("Tall", 0, Palette(palettes, "Tall_Red", new Color(1, 0, 0, 1)), Palette(palettes, "Tall_Green", new Color(0, 1, 0, 1)), Palette(palettes, "Tall_White", Color.white)) };
        // The defaults are Classic_Red and the Star insignia; the host's locked Robot look falls
        // back to them.
        skins.defaultPalette = skins.skins[0].palettes[0];
        Set(skins, "insignias", new[] { NewInsignia("Star"), NewInsignia("Skull") });
        skins.defaultIcon = skins.Insignias[0].PlayerIcon;
        NameGenerator names = Add<NameGenerator>("Names", lobby);
        // The paths are under Resources, matching the Names/robot.txt file the names test reads.
        foreach (string sex in new[] { "female", "male", "unisex", "robot" })
            Set(names, sex + "NamesPath", "Names/" + sex);

        LoadoutSceneUI sceneUI = Add<LoadoutSceneUI>("Scene UI", lobby);
        CountdownTimerUI countdown = Add<CountdownTimerUI>("Countdown", sceneUI.gameObject);
        Set(countdown, "countdownTextField", Add<Text>("Text", countdown.gameObject));
        // The countdown starts at 3 and stays hidden until the lobby shows it.
        Set(countdown, "startingCountdown", 3);
        countdown.gameObject.SetActive(false);
        Set(sceneUI, "countdownTimerUI", countdown);
        Set(sceneUI, "leaveMenu", NewMenu("Leave", sceneUI.gameObject));
        Set(sceneUI, "modeSwitchMenu", NewMenu("Mode Switch", sceneUI.gameObject));
        Set(sceneUI, "kickMenu", NewMenu("Kick", sceneUI.gameObject));
        // Only these six fields are wired; the menus and countdown above were set by hand.
        Wire(sceneUI, sceneUI.gameObject, "cover", "fadeUI", "onlineVisibilityButton", "modeSwitchButton", "matchmakerButton", "leaderboardsToggleButton");
        // The chat sits in the online contents, which stay hidden until the lobby goes online.
        LoadoutSceneOnlineUI onlineUI = Add<LoadoutSceneOnlineUI>("Online UI", sceneUI.gameObject);
        // The contents start inactive, and the chat below is put inside them.
        GameObject contents = Go("Contents", onlineUI.gameObject, false);
        Set(onlineUI, "contents", contents.AddComponent<FadeUI>());
        Wire(onlineUI, onlineUI.gameObject);
        Set(onlineUI, "playerStatusUI", Enumerable.Range(0, 4).Select(i =>
        {
            // Each of the four slots is wired under its own "Slot n" object, and its container
            // button also gets a ConnectionQualityUI with an Image.
            var status = Wire(new LoadoutSceneOnlineUI.PlayerStatusUI(), Go("Slot " + i, onlineUI.gameObject));
            Add<ConnectionQualityUI>("Quality", status.ContainerButton.gameObject).gameObject.AddComponent<Image>();
            return status;
        }).ToArray());
        Set(sceneUI, "onlineUI", onlineUI);
        Set(sceneUI, "chatUI", Chat(contents));
        Add<UnityEngine.EventSystems.EventSystem>("Event System", lobby);

        // One tile prefab serves as both border and floor tile.
        GameObject tile = Prefab("Tile", typeof(SpriteRenderer), typeof(BoxCollider2D));
        tile.GetComponent<SpriteRenderer>().sprite = NewSprite("Tile");
        GameObject door = Prefab("Exit Door");
        Add<Animator>("Door", door); Add<Animator>("Light", door);
        foreach (var f in new (string, GameObject)[] { ("borderTile", tile), ("floorTile", tile), ("jumperPrefab", JumperPrefab()), ("jumperPlatformPrefab", Prefab("Platform")),
            ("doorOverlayPrefab", Prefab("Door Overlay", typeof(Animator))), ("doorUnderlayPrefab", Prefab("Door Underlay", typeof(Animator))), ("wallPrefab", Prefab("Wall")),
            ("exitDoorPrefab", door), ("spaceBackgroundPrefab", Prefab("Space")) })
            Set(init, f.Item1, f.Item2);

        // hostInputPrompts is a one-element array holding a fully wired PromptContainer.
        foreach (var f in new (string, object)[] { ("weaponSupplier", weapons), ("utilitySupplier", utilities), ("skinSupplier", skins), ("nameGenerator", names),
            ("mainCanvas", Add<Canvas>("Canvas", lobby)), ("loadoutUI", sceneUI),
            ("hostInputPrompts", new[] { Wire(Add<PromptContainer>("Lobby Prompt", lobby), lobby) }) })
            Set(shared, f.Item1, f.Item2);
        GameObject station = StationPrefab(shared);
        // One LoadoutUIController per instance, so PlayerUI[i] is station i.
        Set(shared, "playerUI", Enumerable.Range(0, 4).Select(i => UnityEngine.Object.Instantiate(station).GetComponent<LoadoutUIController>()).ToArray());
        lobby.SetActive(true);
        // Twenty frames after activation let every component wake and start before the lobby is
        // returned.
        EngineHost.RunFrames(20);
        return shared;
    }

    /// <summary>Presses and releases one menu action on the given devices.</summary>
    public static void Press(string action, params int[] devices)
    {
        // A device number is the Rewired player id; the button is held for one frame and then
        // released, so menus see a single press.
        foreach (int d in devices) Rewired.ReInput.players.GetPlayer(d).SetButton(action, true);
        EngineHost.RunFrame();
        foreach (int d in devices) Rewired.ReInput.players.GetPlayer(d).SetButton(action, false);
        // Two frames after release let state changes triggered by the press take effect.
        EngineHost.RunFrames(2);
    }

    public static void Choose(int button, params int[] devices)
    {
        // Moves the cursor down button times from where it is and accepts, then gives the menu 20
        // frames to switch. Choose(3, …) from the top lands on Ready.
        for (int i = 0; i < button; i++) Press("mDown", devices);
        Press("mAccept", devices);
        EngineHost.RunFrames(20);
    }

    /// <summary>Joins a device and takes it to its station's store: guest profile, then ready in the customization menu.</summary>
    static PlayerDescription ToStore(GameInfoManager info, int device)
    {
        // The first accept joins the device at a station, and the second takes the first profile
        // listing.
        Press("mAccept", device);
        EngineHost.RunFrames(20);
        Press("mAccept", device);
        EngineHost.RunFrames(20);
        // Choosing Ready in the customization menu moves the station on to equipment selection.
        Choose(3, device);
        return info.GetPlayerDescription(NetPlayer.Players[device]);
    }

    /// <summary>The host comes from the main menu with a saved profile, as player 0 on device 0.</summary>
    static PlayerDescription Host(GameInfoManager info, string name = "Host")
    {
        // The profile is saved so it appears as a saved listing; other stations can then see it in
        // their profile list.
        PlayerDescription host = Join(info, 0, name);
        SaveLoadUtilities.SaveProfile(host.Profile);
        return host;
    }

    [Fact]
    public void CouchPlayersJoinStepThroughTheStationsAndTheCountdownLoadsTheHive()
    {
        GameInfoManager info = Boot();
        Host(info);
        LoadoutSharedData lobby = Lobby();
        // The host joined with a profile, so its station skips join and profile selection.
        Assert.IsType<LoadoutJumperSelect>(lobby.PlayerUI[0].StateMachine.CurrentState);

        // Device 3 presses first and takes player number 1. Devices 1, 2 and 4 press together and
        // fill only the two slots left, which is why device 4 has no description.
        Press("mAccept", 3);
        Press("mAccept", 1, 2, 4);
        Assert.Equal(new[] { 0, 3, 1, 2 }, Enumerable.Range(0, 4).Select(n => info.GetPlayerDescriptionByPlayerNumber(n).InputDevice.index));
        Assert.Null(info.GetPlayerDescription(NetPlayer.Players[4]));
        EngineHost.RunFrames(20);
        Assert.All(lobby.PlayerUI.Skip(1), ui => Assert.IsType<LoadoutProfileSelect>(ui.StateMachine.CurrentState));

        // The first listing offers the free saved profiles, then Guest.
        Press("mAccept", 1, 2, 3);
        EngineHost.RunFrames(20);
        Assert.Equal(new[] { "Guest 1", "Guest 2", "Guest 3", "Host" }, info.AllPlayerDescriptions.Select(p => p.Profile.name).OrderBy(n => n));
        Assert.All(lobby.PlayerUI, ui => Assert.IsType<LoadoutJumperSelect>(ui.StateMachine.CurrentState));

        int[] devices = { 0, 1, 2, 3 };
        // The first Choose readies customization, and the second readies the store.
        Choose(3, devices);
        Assert.All(lobby.PlayerUI, ui => Assert.IsType<LoadoutEquipmentSelect>(ui.StateMachine.CurrentState));
        Choose(3, devices);
        Assert.All(lobby.PlayerUI, ui => Assert.IsType<LoadoutReady>(ui.StateMachine.CurrentState));
        Assert.True(PlayerVotingManager.Instance.AllPlayersVoted());
        EngineHost.RunFrames(5);
        Assert.True(lobby.LoadoutUI.CountdownTimer.InProgress);

        // Backing out withdraws the vote and stops the countdown; readying again restarts it.
        Press("mBack", 2);
        // Device 2 is player number 3, from the join order above.
        Assert.False(PlayerVotingManager.Instance.PlayerVoted(3));
        Assert.IsType<LoadoutEquipmentSelect>(lobby.PlayerUI[3].StateMachine.CurrentState);
        Assert.False(lobby.LoadoutUI.CountdownTimer.InProgress);
        // Two hundred frames without a full vote leave the game in the Loadout.
        EngineHost.RunFrames(200);
        Assert.Equal("Loadout", SceneManager.GetActiveScene().name);

        Choose(3, 2);
        // Readying again restarts the countdown, and the Hive scene loads within 600 frames.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Hive", 600));
    }

    [Fact]
    public void StoreBuysTheNextLevelForGooAndEquipsIt()
    {
        GameInfoManager info = Boot();
        Host(info);
        Lobby();
        Press("mAccept", 1);
        EngineHost.RunFrames(20);
        PlayerDescription player = info.GetPlayerDescription(NetPlayer.Players[1]);
        Press("mAccept", 1);
        EngineHost.RunFrames(20);
        // Device 1 joins, takes a guest profile and readies customization, which leaves it in the
        // store menu.
        Choose(3, 1);
        player.Profile.Goo = 130;
        // The weapon discount of 75 is set on the player's GooManager.
        player.Player.GetComponent<GooManager>().SetDiscount(DISCOUNT_TYPE.weapon, 75);

        // Weapon Select opens on the owned Rifle, mRight moves to Laser, and mInteract buys its
        // next level.
        Choose(0, 1);
        Press("mRight", 1);
        Press("mInteract", 1);
        // The expected 112 equals Laser's level-1 cost of 150 times 75 over 100, rounded down.
        Assert.Equal(130 - 112, player.Profile.Goo);
        Assert.Equal(1, player.Profile.FindEquipment("Laser").Level);
        Assert.Equal("Laser", player.Profile.GetActiveEquipmentData(EQUIPMENT_TYPE.weapon).EquipmentName);

        // Level 2 costs 200, or 150 at the same rate, which is more than the 18 left, so nothing
        // changes.
        Press("mInteract", 1);
        Assert.Equal(18, player.Profile.Goo);
        Assert.Equal(1, player.Profile.FindEquipment("Laser").Level);

        // The Starter challenge prices at demoCost.
        info.GameType = GAME_TYPE.Challenge;
        info.CurrentChallenge = NewChallenge("Daily", "", Challenge.DURATION.Daily, Challenge.TYPE.Starter);
        Press("mInteract", 1);
        // At demo cost, level 2's 20 at the same rate gives 15, so 18 falls to 3.
        Assert.Equal(18 - 15, player.Profile.Goo);
        Assert.Equal(2, player.Profile.FindEquipment("Laser").Level);
        info.GameType = GAME_TYPE.Arcade;

        Press("mAccept", 1);
        EngineHost.RunFrames(20);
        Choose(3, 1);
        // Leaving the store and readying saves the profile, so the file holds the goo left and the
        // Laser at level 2 as the active weapon.
        ProfileData saved = SaveLoadUtilities.LoadProfile(player.Profile.name);
        Assert.Equal(3, saved.Goo);
        Assert.Equal("Laser", saved.GetActiveEquipmentData(EQUIPMENT_TYPE.weapon).EquipmentName);
        Assert.Equal(2, saved.GetActiveEquipmentData(EQUIPMENT_TYPE.weapon).Level);
    }

    [Fact]
    public void CustomizationWritesColourAndInsigniaKeepsDlcSkinsLockedAndBackRestores()
    {
        // Profile files as saved earlier: the host's names the DLC skin (saved while it was installed), the other an unlocked look.
        SaveLoadUtilities.SaveProfile(new ProfileData("Host") { skin = "Robot", color = "1/0.8/0/1", icon = "Skull" });
        SaveLoadUtilities.SaveProfile(new ProfileData("Saved") { skin = "Classic", color = "0/0/1/1", icon = "Skull" });
        GameInfoManager info = Boot();
        PlayerDescription host = Join(info, 0, "Host");
        // The host uses the loaded profile with its saved look, rather than the fresh one that
        // Join made.
        host.Profile = SaveLoadUtilities.LoadProfile("Host");
        LoadoutSharedData lobby = Lobby();
        PlayerPalette[] classic = lobby.SkinSupplier.skins[0].palettes;
        Assert.IsType<LoadoutJumperSelect>(lobby.PlayerUI[0].StateMachine.CurrentState);
        // Robot is locked, so the host's saved look is not applied: it shows the default
        // Classic_Red palette and Star insignia, not the saved gold and Skull.
        Assert.Same(classic[0], host.palette);
        Assert.Equal("Star", host.icon.name);

        Press("mAccept", 1);
        EngineHost.RunFrames(20);
        Press("mAccept", 1);
        EngineHost.RunFrames(20);
        PlayerDescription player = info.GetPlayerDescription(NetPlayer.Players[1]);
        // The Host profile is in use, so device 1's first listing is the other saved profile.
        Assert.Equal("Saved", player.Profile.name);
        // Its saved colour "0/0/1/1" is Classic_Blue, the second Classic palette.
        Assert.Same(classic[1], player.palette);
        Assert.Equal("Skull", player.icon.name);
        StateMachine dialog = lobby.PlayerUI[1].omniUI.dialogs[0].GetComponent<StateMachine>();

        // The cursor starts on Color Select; one step right from Classic_Blue is Classic_Red, and
        // accepting writes it to the profile.
        Choose(0, 1);
        Press("mRight", 1);
        Press("mAccept", 1);
        Assert.Equal("1/0/0/1", player.Profile.color);
        Assert.Same(classic[0], player.palette);

        EngineHost.RunFrames(20);
        // The cursor stays on the last button used, so one step down reaches Icon Select; right
        // from Skull, the last insignia, wraps to Star.
        Choose(1, 1);
        Press("mRight", 1);
        Press("mAccept", 1);
        Assert.Equal("Star", player.Profile.icon);
        Assert.Equal("Star", player.icon.name);

        EngineHost.RunFrames(20);
        // One more step down reaches Skin Select; right from Classic shows Robot, and accepting
        // the locked skin keeps the picker open.
        Choose(1, 1);
        Press("mRight", 1);
        Press("mAccept", 1);
        Assert.IsType<JumperCustomizationSelect>(dialog.CurrentState);
        // Backing out of the skin picker restores the profile's Classic skin, red palette and Star
        // insignia.
        Press("mBack", 1);
        Assert.IsType<JumperModeSelect>(dialog.CurrentState);
        EngineHost.RunFrames(40);
        Assert.Equal("Classic", player.Profile.skin);
        Assert.Same(classic[0], player.palette);
        Assert.Equal("Star", player.icon.name);

        // A skin with three palettes pages through all three.
        PlayerPalette[] tall = lobby.SkinSupplier.skins[2].palettes;
        // From Skin Select, left from Classic wraps to Tall, the last skin.
        Choose(0, 1);
        Press("mLeft", 1);
        Press("mAccept", 1);
        EngineHost.RunFrames(20);
        // Two steps up return the cursor to Color Select, where one step left ends on Tall_White,
        // the third palette.
        Press("mUp", 1); Press("mUp", 1);
        Choose(0, 1);
        Press("mLeft", 1);
        Press("mAccept", 1);
        Assert.Same(tall[2], player.palette);
        // Stepping on to a skin with fewer palettes.
        EngineHost.RunFrames(20);
        // Two steps down reach Skin Select again, and right from Tall wraps to Classic, which
        // shows Classic_Red.
        Choose(2, 1);
        Press("mRight", 1);
        Press("mAccept", 1);
        Assert.Same(classic[0], player.palette);
        // The kept colour is not one of Classic's palettes: back leaves the colour picker.
        EngineHost.RunFrames(20);
        // The cursor is moved back up to Color Select, and backing out is expected to return to
        // the mode menu.
        Press("mUp", 1); Press("mUp", 1);
        Choose(0, 1);
        Press("mBack", 1);
        Assert.IsType<JumperModeSelect>(dialog.CurrentState);
        // A profile icon that names no insignia.
        player.Profile.icon = "Gone";
        EngineHost.RunFrames(20);
        // Icon Select is opened with the profile's insignia key set to one that no insignia has.
        Choose(1, 1);
        Press("mBack", 1);
        Assert.IsType<JumperModeSelect>(dialog.CurrentState);
        // A profile with no colour opens on the first palette, not on the last one stepped to.
        EngineHost.RunFrames(20);
        // One step up returns to Color Select; stepping right and backing out leaves the palette
        // where the profile had it before the colour is cleared.
        Press("mUp", 1);
        Choose(0, 1);
        Press("mRight", 1);
        Press("mBack", 1);
        player.Profile.color = null;
        EngineHost.RunFrames(20);
        Choose(0, 1);
        Press("mAccept", 1);
        Assert.Same(classic[0], player.palette);
        // Back to the first skin after the next one showed, then back out at once.
        EngineHost.RunFrames(20);
        // Skin Select shows Robot, then after 40 frames steps back to Classic and backs out at
        // once; the palette must end on Classic_Red.
        Choose(2, 1);
        Press("mRight", 1);
        EngineHost.RunFrames(40);
        Press("mLeft", 1);
        Press("mBack", 1);
        EngineHost.RunFrames(40);
        Assert.Same(classic[0], player.palette);
    }

    // ---- online lobby ----
    /// <summary>
    /// The second peer. The network core's state is static, so it is this assembly loaded again
    /// into its own load context (its own engine and statics), driven a frame at a time in turn.
    /// </summary>
    public static class Peer
    {
        /// <summary>
        /// Set by the sceneLoaded handler in Start once the peer's Loadout has been built; Station
        /// reads it.
        /// </summary>
        public static LoadoutSharedData Lobby;

        /// <summary>Boots with a saved profile in the main menu; the Loadout it is sent to is built as it loads.</summary>
        public static void Start(string alias, string saveDir, string dataPath)
        {
            // Reset clears this context's engine, and the paths send the peer's save files to its
            // own folder while it reads game data from the same place.
            EngineHost.Reset();
            Directory.CreateDirectory(saveDir);
            Application.persistentDataPath = saveDir;
            Application.dataPath = dataPath;
            // Boot registered AddContainer first, and sceneLoaded handlers run in the order they
            // were added, so the Loadout container exists when the handler below runs.
            Host(Boot(), alias);
            draterex.Player.localAlias = alias;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "Loadout") return;
                GameObject objects = Singleton<GameInfoManager>.Instance.FindSceneContainer("Loadout").ObjectsContainer;
                // The lobby is built under the scene's objects container, which is switched off
                // first, so its components stay asleep until that container is activated.
                objects.SetActive(false);
                Lobby = BuildLobby(objects);
            };
        }

        /// <summary>Joins from the main menu, whose chat box shows the connection messages.</summary>
        public static bool Join(int port) { Chat(null); draterex.steam.Steam.setActive(false); return MP.join("127.0.0.1", port); }
        public static void Run(int frames) { EngineHost.RunFrames(frames); }
        /// <summary>
        /// Five frames, then device 0 readies customization and then the store.
        /// </summary>
        public static void Ready() { EngineHost.RunFrames(5); Choose(3, 0); Choose(3, 0); }
        /// <summary>The local player's station step, once its menu takes input.</summary>
        public static string Station()
        {
            // Null until the lobby is built, station 0 exists and its player can take input; after
            // that, the name of the current state.
            LoadoutUIController ui = Lobby == null ? null : Lobby.PlayerUI[0];
            return ui == null || ui.StateMachine == null || !ui.PlayerDescription.CanInput ? null : ui.StateMachine.CurrentStateName;
        }
        /// <summary>
        /// Resets the network state first and then the engine.
        /// </summary>
        public static void Shutdown() { MP.reset(); EngineHost.Reset(); }
    }

    internal sealed class PeerContext : AssemblyLoadContext
    {
        /// <summary>
        /// Passing true makes the context collectible.
        /// </summary>
        public PeerContext() : base("peer", true) { }
        protected override Assembly Load(AssemblyName name)
        {
            string own = typeof(LoadoutTests).Assembly.GetName().Name;
            // Game, Stubs and this test assembly are loaded again from the test output folder, so
            // the peer gets its own statics; returning null for any other name defers to the
            // default context.
            return name.Name == "Game" || name.Name == "Stubs" || name.Name == own
                ? LoadFromAssemblyPath(Path.Combine(Path.GetDirectoryName(typeof(LoadoutTests).Assembly.Location), name.Name + ".dll")) : null;
        }
    }

    /// <summary>
    /// Peer as loaded in the second context, found by its full name.
    /// </summary>
    Type remote;
    /// <summary>
    /// Invokes a static Peer method by name in the peer context, with boxed arguments and result.
    /// </summary>
    object Call(string name, params object[] args) { return remote.GetMethod(name).Invoke(null, args); }

    bool RunBoth(Func<bool> done, int frames) { return RunBoth(remote, done, frames); }

    /// <summary>Runs this peer and the remote one a frame at a time until done holds or the frames run out.</summary>
    internal static bool RunBoth(Type remote, Func<bool> done, int frames)
    {
        // done is checked before each round, so a condition that already holds runs no frames.
        // Each round runs one frame here and then one in the peer.
        for (int i = 0; i < frames && !done(); i++)
        {
            EngineHost.RunFrame();
            remote.GetMethod("Run").Invoke(null, new object[] { 1 });
            // Sleeps the thread for a millisecond between rounds.
            Thread.Sleep(1);
        }
        // done is checked once more after the last round, so the result shows whether the
        // condition holds when the loop stops.
        return done();
    }

    [Fact]
    public void OnlineLobbyShowsTheRemotePlayerAsAGuestSlotWithItsReadyState()
    {
        GameInfoManager info = Boot();
        Host(info, "Alice");
        draterex.Player.localAlias = "Alice";
        LoadoutSharedData lobby = Lobby();
        draterex.steam.Steam.setActive(false); // LAN mode: the host is joined by its address
        // mOption on device 0 switches the lobby online, which makes this process the server of an
        // active lobby.
        Press("mOption", 0);
        EngineHost.RunFrames(5);
        Assert.IsType<LoadoutOnline>(lobby.GetComponent<StateMachine>().CurrentState);
        Assert.True(Status.isServer && draterex.Lobby.isActive);

        // Loading the assembly through PeerContext gives Peer its own copies of the game's static
        // state.
        remote = new PeerContext().LoadFromAssemblyPath(typeof(LoadoutTests).Assembly.Location).GetType(typeof(Peer).FullName);
        try
        {
            Call("Start", "Bob", Path.Combine(SaveDir, "Bob"), Application.dataPath);
            Assert.True((bool)Call("Join", 5394));
            LoadoutSceneOnlineUI.PlayerStatusUI status = lobby.LoadoutUI.OnlineUI.StatusUI[1];
            // Waits until the peer's station has reached jumper selection and remote slot 1 shows
            // as filled.
            Assert.True(RunBoth(() => (string)Call("Station") == "LoadoutJumperSelect" && status.FilledSlot.Container.activeSelf, 600));
            Assert.Equal("Bob", status.FilledSlot.NameTextField.text);
            // The remote player is seen here with a guest profile before it readies.
            Assert.Equal(PROFILE_TYPE.guest, info.GetPlayerDescriptionByPlayerNumber(1).Profile.Type);
            Assert.False(status.Readied);

            Call("Ready");
            // After the peer readies, slot 1 shows ready, its profile name is the peer's alias,
            // and its vote is counted.
            Assert.True(RunBoth(() => status.Readied, 600));
            Assert.Equal("Bob", info.GetPlayerDescriptionByPlayerNumber(1).Profile.name);
            Assert.True(PlayerVotingManager.Instance.PlayerVoted(1));
            // The client stays ready.
            Assert.False(RunBoth(() => !status.Readied, 60));
            Assert.Equal("LoadoutReady", (string)Call("Station"));
        }
        finally { Call("Shutdown"); MP.reset(); }
    }

    // ---- names ----
    [Fact]
    public void NamesAreUnusedUntilAListRunsOutThenRepeat()
    {
        // The generator is created without a lobby, with only the four name paths set before the
        // lists are built.
        NameGenerator names = Add<NameGenerator>("Names");
        foreach (string sex in new[] { "female", "male", "unisex", "robot" })
            Set(names, sex + "NamesPath", "Names/" + sex);
        names.InitializeNamesList();

        // The file is split on newlines, one name per entry.
        string[] robots = File.ReadAllText(Path.Combine(Application.dataPath, "Resources/Names/robot.txt")).Split('\n');
        // Draws exactly as many robot names as there are entries; matching the sorted lists shows
        // every entry came up once and none repeated.
        string[] drawn = robots.Select(_ => names.GetRandomName((int)Sex.robot)).ToArray();
        Assert.Equal(robots.OrderBy(n => n), drawn.OrderBy(n => n));
        // One draw past the end still returns a name from the file.
        Assert.Contains(names.GetRandomName((int)Sex.robot), robots);
    }

    // ---- challenges ----
    LoadChallengeMode ChallengeMenu(out MainMenuSharedData menu, out LeaderboardsUIController board)
    {
        // The menu object stays inactive until the challenge mode and leaderboards are wired.
        GameObject go = Go("Main Menu", null, false);
        menu = go.AddComponent<MainMenuSharedData>();
        menu.CanInput = true;
        // Only these three fields are wired; the associated menu is set by hand below.
        LoadChallengeMode load = Wire(go.AddComponent<LoadChallengeMode>(), go, "detailsTextField", "cancelButton", "fadeOverlay");
        Menu challengeMenu = NewMenu("Challenge Menu", go);
        Set(load, "associatedMenu", challengeMenu);
        menu.CurrentMenu = challengeMenu;

        GameObject ui = Go("Leaderboards", go, false);
        // The leaderboard panel starts inactive, with only the listed fields wired.
        board = Wire(ui.AddComponent<LeaderboardsUIController>(), ui, "rowsContainer", "loadingContainer", "errorContainer", "arrowUp", "arrowDown", "challengeCountdown", "boardTitle");
        Set(board, "typeTabs", Enumerable.Range(0, 3).Select(i => Btn("Type", ui)).ToArray());
        Set(board, "categoryTabs", Enumerable.Range(0, 3).Select(i => { Button b = Btn("Category", ui); b.gameObject.AddComponent<ButtonHighlight>(); return b; }).ToArray());
        // The nested column type is private, so it is found and created by reflection under its
        // name as it stands, five columns each with a wired highlight.
        Type column = typeof(LeaderboardsUIController).GetNestedType("LeaderborardColumn", BindingFlags.NonPublic);
        Array columns = Array.CreateInstance(column, 5);
        for (int i = 0; i < 5; i++) columns.SetValue(Wire(Activator.CreateInstance(column), ui, "highlight"), i);
        Set(board, "columns", columns);
        Set(menu, "leaderboardsUI", board);
        go.SetActive(true);
        return load;
    }

    string ChallengeFile(string seedAndDate)
    {
        string path = Path.Combine(SaveDir, "challenge.txt");
        File.WriteAllText(path, seedAndDate);
        return "file://" + path;
    }

    [Fact]
    public void StarterChallengeSetsTheHiveAndLoadsTheLoadout()
    {
        Challenge daily = NewChallenge("Daily", ChallengeFile("1234\n2024-05-01"), Challenge.DURATION.Daily, Challenge.TYPE.Starter);
        // The host has 500 goo and there is a second player before the starter challenge loads.
        GameInfoManager info = Boot(daily);
        PlayerDescription host = Join(info, 0, "Host");
        host.Profile.Goo = 500;
        Join(info, 1, "Guest 1");
        info.GameType = GAME_TYPE.Challenge;
        LoadChallengeMode load = ChallengeMenu(out MainMenuSharedData menu, out LeaderboardsUIController board);
        EngineHost.RunFrames(3);

        load.LoadChallenge("Daily");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("Loadout").isLoaded, 600));

        // The seed and date are read from the challenge file.
        Assert.Equal(1234, daily.Seed);
        Assert.Equal(new DateTime(2024, 5, 1), daily.Date);
        // The asserts check the hive settings a Starter challenge sets up, and that the host's goo
        // is zeroed with the profile marked inconsistent.
        Assert.Equal(9, HiveManager.Instance.HiveDepth);
        Assert.False(HiveManager.Instance.HasQueen);
        Assert.True(HiveManager.Instance.AmbushesEnabled && HiveManager.Instance.BackpackEnabled);
        Assert.Equal(0, host.Profile.Goo);
        Assert.True(host.Profile.HasDataInconsistencies);
        // Only the host's player description is left.
        Assert.Equal(1, info.PlayerDescriptionCount);
        // The leaderboard stays closed because this daily has no uploaded score.
        Assert.False(board.gameObject.activeSelf);
    }

    [Fact]
    public void ChallengeRulesPerTypeAndAlreadyPlayedDailyGoesToLeaderboards()
    {
        Challenge daily = NewChallenge("Daily", ChallengeFile("7\n2024-05-01"), Challenge.DURATION.Daily, Challenge.TYPE.Hardcore);
        Challenge weekly = NewChallenge("Weekly", daily.ServerPath, Challenge.DURATION.Weekly, Challenge.TYPE.Endless);
        GameInfoManager info = Boot(daily, weekly);
        Join(info, 0, "Host");
        LoadChallengeMode load = ChallengeMenu(out MainMenuSharedData menu, out LeaderboardsUIController board);
        EngineHost.RunFrames(3);
        // Uploading a score for the daily first makes it count as already played.
        Singleton<SteamLeaderboards>.Instance.UploadScore(daily, 100);
        EngineHost.RunFrames(3);

        load.LoadChallenge("Daily");
        EngineHost.RunFrames(200);
        // Loading an already-played daily opens the leaderboards instead of loading: nothing is
        // loading, and the menu stops taking input.
        Assert.True(board.gameObject.activeSelf);
        Assert.False(info.IsLoading);
        Assert.False(menu.CanInput);

        // A weekly challenge is not checked against the leaderboard.
        board.Close();
        // Closing the board gives input back to the menu within 60 frames.
        Assert.True(EngineHost.RunUntil(() => menu.CanInput, 60));
        load.LoadChallenge("Weekly");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("Loadout").isLoaded, 600));
        // The Endless weekly loads the Loadout with its own hive depth and no queen.
        Assert.Equal(99, HiveManager.Instance.HiveDepth);
        Assert.False(HiveManager.Instance.HasQueen);
    }
}
