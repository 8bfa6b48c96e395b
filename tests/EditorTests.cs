/*
 * Drives the level editor's state machine through simulated GUI clicks, typed fields and mouse
 * frames, then checks the list files it writes under Resources and reads them back through
 * LevelGenerator; a last test saves and loads identified scene objects with LevelSerializer. The
 * constructor builds the editor scene: a main camera prefab, the boot GameInfoManager, a palette
 * registered under "Palettes/Crystal", and an inactive "Editor" object carrying the shared data
 * and every Editor* state, wired by the transition keys each state declares. It then activates
 * that object and runs one frame, so each test starts in the initial state. Click and Mouse always
 * run frames after their input, so assertions see the state's reaction. The Tiny list is rewritten
 * for each test instance, so edits made by one test never reach another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Graphite.Serialization;
using UnityEngine;
using Xunit;

public class EditorTests : EngineTest
{
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the caller's culture
    /// before the constructor overwrites it; Dispose puts it back.
    /// </summary>
    readonly CultureInfo culture = CultureInfo.CurrentCulture;
    readonly StateMachine machine;
    readonly EditorSharedData data;
    readonly LevelPalette palette;
    readonly string resources;

    // A 3 x 2 module list: "Start" (Misc, with a Rock mesh) and "Cross" (LeftRight).
    const string Tiny = "3\n2\n0\n1\n1\n1\n2\n0\n2\n0\n2\n0\n2\n0\n2\n0\nStart\n111000\nRock,1,-1,0,0,0,0,1,1,1;\nCross\n000111\n\n";

    /// <summary>
    /// Order matters: folders and the Tiny list must exist, and the palette must be registered,
    /// before the editor object is activated and its initial state starts.
    /// </summary>
    public EditorTests()
    {
        // Invariant culture makes floats written into lists use a dot; the comma-decimal test
        // switches to de-DE afterwards on purpose.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Turns on the runtime switch that BinaryFormatter needs in current .NET, where it
        // otherwise refuses to run.
        AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
        resources = Application.dataPath + "/Resources/";
        // The folders the load dialogs browse and the new-file states write into; Tiny sits in the
        // EditorTest subfolder that LoadTinyAndEdit opens.
        Directory.CreateDirectory(resources + "ModuleLists/EditorTest");
        Directory.CreateDirectory(resources + "ObstacleLists");
        Directory.CreateDirectory(resources + "StaticLevels");
        File.WriteAllText(resources + "ModuleLists/EditorTest/Tiny.txt", Tiny);

        // Tagged MainCamera so Camera.main finds it, and orthographic so Mouse's
        // WorldToScreenPoint maps world points to screen points without perspective.
        GameObject camera = EngineHost.NewPrefab("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;
        GameObject boot = new GameObject("GameInfoManager");
        Set(boot.AddComponent<GameInfoManager>(), "mainCameraPrefab", camera);
        Set(boot.GetComponent<GameInfoManager>(), "dialogueUI", boot.AddComponent<DialogueUI>());
        palette = Palette();
        // After this, a resource load of "Palettes/Crystal" yields this palette's object.
        Resources.Register("Palettes/Crystal", palette.gameObject);

        // The editor scene's object: the shared data, every Editor* state and their transitions.
        GameObject editor = new GameObject("Editor");
        // Kept inactive while components are added, so no state wakes up before its transitions
        // and the state list exist.
        editor.SetActive(false);
        machine = editor.AddComponent<StateMachine>();
        data = editor.AddComponent<EditorSharedData>();
        // Parallel arrays: the message selects[i] leads to the placing state built from places[i].
        string[] selects = { "TileSelect", "MeshSelect", "EggSelect", "RelicSelect", "NPCSelect", "LightSelect", "HazardSelect", "ModifierSelect", "CoverupSelect", "SpawnerSelect", "CollidersSelect" };
        string[] places = { "Tiles", "Meshes", "Eggs", "Relics", "NPCs", "Lights", "Hazards", "LevelModifiers", "Coverups", "Spawners", "Colliders" };
        Dictionary<string, string> target = new Dictionary<string, string>
        {
            { "NewModule", "EditorNewFile" }, { "LoadModule", "EditorLoadFile" }, { "LoadStaticLevel", "EditorLoadStaticRoom" },
            { "Finished", "EditorPlaceTilesState" }, { "PlaceTiles", "EditorPlaceTilesState" }, { "LoadPalette", "EditorLoadPalette" },
            { "EditModule", "EditorEditModule" }, { "RemoveModule", "EditorRemoveModule" }, { "Save", "EditorSave" }, { "SetValues", "EditorSetValues" },
        };
        // For example "TileSelect" maps to "EditorPlaceTilesState", while "ModifierSelect" maps to
        // "EditorPlaceLevelModifiers", the one name without the State suffix.
        for (int i = 0; i < selects.Length; i++) target[selects[i]] = "EditorPlace" + places[i] + (places[i] == "LevelModifiers" ? "" : "State");
        // States whose "Back" returns to tile placing; every other state's "Back" returns to
        // EditorInitialState.
        string[] backToPlacing = { "EditorLoadPalette", "EditorEditModule", "EditorRemoveModule", "EditorSave" };
        List<State> states = new List<State>();
        // EditorInitialState comes first so it becomes states[0], the machine's starting state;
        // each name is resolved as a type in State's assembly.
        foreach (string name in new[] { "EditorInitialState", "EditorNewFile", "EditorLoadFile", "EditorLoadStaticRoom", "EditorSetValues" }.Concat(backToPlacing).Concat(selects.Select(s => target[s])))
        {
            State state = (State)editor.AddComponent(typeof(State).Assembly.GetType(name));
            List<string> pairs = new List<string>();
            // Each state lists its own keys; "Back" is resolved here and any other key is looked
            // up in target, so a key absent from target throws KeyNotFoundException while the
            // fixture is built.
            foreach (string key in state.SetupTransitionKeys())
                pairs.AddRange(new[] { key, key == "Back" ? (backToPlacing.Contains(name) ? "EditorPlaceTilesState" : "EditorInitialState") : target[key] });
            Transitions(state, pairs.ToArray());
            states.Add(state);
        }
        StateList(machine, states[0], states.ToArray());
        // Activation wakes the components, and the frame after it lets the machine enter its first
        // state before any click.
        editor.SetActive(true);
        EngineHost.RunFrame();
    }

    public override void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        base.Dispose();
    }

    /// <summary>
    /// A 100 x 100 blank sprite used both for rendering and as the editor icon, named after the
    /// prefab.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject go = EngineHost.NewPrefab(name);
        Sprite sprite = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        go.AddComponent<SpriteRenderer>().sprite = sprite;
        go.AddComponent<EditorTileIcon>().icon = sprite;
        return go;
    }

    /// <summary>Every tile a blank placeholder; the grid tile and the meshes can be clicked; "Sign" carries custom values.</summary>
    static LevelPalette Palette()
    {
        // DeclaredOnly limits the loop to LevelPalette's own fields: every GameObject field gets a
        // prefab named after the field and every GameObject[] field a one-element array; fields of
        // other types are left alone.
        LevelPalette palette = new GameObject("Crystal").AddComponent<LevelPalette>();
        foreach (FieldInfo f in typeof(LevelPalette).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            if (f.FieldType == typeof(GameObject)) f.SetValue(palette, Prefab(f.Name));
            else if (f.FieldType == typeof(GameObject[])) f.SetValue(palette, new[] { Prefab(f.Name) });
        }
        palette.gridTile.AddComponent<BoxCollider2D>();
        GameObject rock = Prefab("Rock"), sign = Prefab("Sign");
        rock.AddComponent<BoxCollider2D>();
        sign.AddComponent<BoxCollider2D>();
        // Sign is the only mesh with TestCustomValues, so it is what the Set Values test edits.
        sign.AddComponent<TestCustomValues>();
        // Set after the loop, which had filled this array too: Rock and Sign are the only meshes,
        // in that order, so saved records index them as 0 and 1.
        palette.staticMeshesValues = new[] { rock, sign };
        palette.meshCategories = new string[0];
        return palette;
    }

    /// <summary>
    /// GUI.Click presses the button with this label; the frames afterwards let the current state
    /// act on it, and a few transitions need two.
    /// </summary>
    void Click(string label, int frames = 1)
    {
        GUI.Click(label);
        EngineHost.RunFrames(frames);
    }

    /// <summary>
    /// A negative button only moves the cursor for one frame, which gives hover-driven previews a
    /// frame; otherwise the button is held for one frame and released on the next, two frames in
    /// all.
    /// </summary>
    void Mouse(float x, float y, int button = -1)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
        if (button < 0) { EngineHost.RunFrame(); return; }
        Input.SetMouseButton(button, true);
        EngineHost.RunFrame();
        Input.SetMouseButton(button, false);
        EngineHost.RunFrame();
    }

    string State { get { return machine.CurrentStateName; } }

    /// <summary>
    /// Paths are given relative to Resources and without the .txt extension.
    /// </summary>
    string ListText(string path) { return File.ReadAllText(resources + path + ".txt"); }

    /// <summary>
    /// Browses the load dialog into EditorTest, opens Tiny, checks that it lands in tile placing,
    /// then opens the named record; "Load" needs two frames to finish.
    /// </summary>
    void LoadTinyAndEdit(string module)
    {
        Click("Load Module File");
        Click(">");
        Click("EditorTest");
        Click("Tiny");
        Click("Go");
        Assert.Equal("EditorPlaceTilesState", State);
        Click("Edit Module");
        GUI.Type("Module name", module);
        Click("Load", 2);
    }

    [Fact]
    public void NewFilesAreWrittenInTheirListFormats()
    {
        // The second size field carries the label "1"; one frame runs after typing so the values
        // are taken before Go.
        Click("New Module File");
        GUI.Type("FileName", "Fresh");
        GUI.Type("Width X Height", "4");
        GUI.Type("1", "3");
        EngineHost.RunFrame();
        Click("Go");
        // A 4 x 3 file holds width, height and fourteen zero lines, the same sixteen-line header
        // shape that Tiny has before its records.
        Assert.Equal("4\n3\n" + string.Join("\n", Enumerable.Repeat("0", 14)), ListText("ModuleLists/Fresh"));
        Assert.Equal("EditorPlaceTilesState", State);
        Assert.Equal(new[] { 4, 3 }, new[] { data.gridTiles.GetLength(0), data.gridTiles.GetLength(1) });
        // The grid is built at the typed size with a tile in every cell.
        Assert.All(data.gridTiles.Cast<GameObject>(), g => Assert.NotNull(g));

        Click("Back");
        Click("New Obstacle File");
        GUI.Type("FileName", "Boulders");
        Click("Go");
        // The size fields are not retyped, so the obstacle list still gets 4 and 3 from the module
        // file made just before.
        Assert.Equal("4\n3\n", ListText("ObstacleLists/Boulders"));

        Click("Back");
        Click("New Static Room");
        GUI.Type("FileName", "Vault");
        GUI.Type("Width X Height", "5");
        GUI.Type("1", "2");
        EngineHost.RunFrame();
        Click("Go");
        // A new static room file is empty, yet the grid still takes the typed 5 x 2 size.
        Assert.Equal("", ListText("StaticLevels/Vault"));
        Assert.Equal(new[] { 5, 2 }, new[] { data.gridTiles.GetLength(0), data.gridTiles.GetLength(1) });
    }

    [Fact]
    public void LoadedModuleShowsItsGridAndPaintingAndPlacingChangeIt()
    {
        LoadTinyAndEdit("Start");
        Assert.Equal("EditorPlaceTilesState", State);
        Assert.Equal(6, data.gridTiles.Length);
        // The Start record's cells in row-major order, three per row, with one Rock mesh.
        Assert.Equal("111000", data.currentModule);
        Assert.Equal("Rock", Assert.Single(data.meshes).name);

        // A left click at world (2, -1) sets cell 5 (column 2, row 1) and a right click at (0, 0)
        // clears cell 0, so 111000 becomes 011001; world y grows downwards by rows.
        Mouse(2f, -1f, 0);
        Mouse(0f, 0f, 1);
        Assert.Equal("011001", data.currentModule);

        Click("Meshes", 2);
        Assert.Equal("EditorPlaceMeshesState", State);
        // With Low Precision, a click at world (1, 0) puts the Sign at (0.5, 0.5), as asserted
        // below; the move-only frame runs before the click.
        Click("Low Precision");
        Click("Sign");
        Mouse(1f, 0f);
        Mouse(1f, 0f, 0);
        Assert.Equal(new[] { "Rock", "Sign" }, data.meshes.Select(m => m.name));
        Assert.Equal(new Vector3(0.5f, 0.5f, 0f), data.meshes[1].transform.position);
    }

    [Fact]
    public void SaveWritesWhatTheGeneratorReadsBackAndKeepsEarlierSaves()
    {
        LoadTinyAndEdit("Start");
        Mouse(2f, -1f, 0);
        // The first save keeps the record's own name; the second is written as a new record
        // "Second" under Left Right.
        Click("Save");
        Click("Go");
        Click("Save");
        GUI.Type("Module Name", "Second");
        Click("Left Right");
        Click("Go");
        Assert.Equal("EditorPlaceTilesState", State);

        // A generator made directly, without the scene, reads the same file back through
        // ParseModuleList.
        LevelGenerator generator = new LevelGenerator { borderDepth = 0 };
        generator.LoadLevelPalette(palette);
        Assert.True(generator.ParseModuleList(new TextAsset(ListText("ModuleLists/EditorTest/Tiny"))));
        // moduleStrings holds name, cells and meshes in turn, so every third entry from 0 is a
        // name; Second is placed between Start and Cross, by its Left Right category.
        Assert.Equal(new[] { "Start", "Second", "Cross" }, generator.moduleStrings.Where((s, i) => i % 3 == 0 && s != ""));
        // Private header fields after saving: misc starts at 0 with one record, left-right at 1
        // with two, and bottom at 3 with none.
        Assert.Equal(new object[] { 0, 1, 1, 2, 3, 0 }, new[] { "miscListIndex", "miscListLength", "leftRightExitListIndex", "leftRightExitListLength", "bottomExitListIndex", "bottomExitListLength" }.Select(f => Get(generator, f)));
        // The overwritten Start record holds the painted cells 111001.
        Assert.Equal("111001", generator.moduleStrings[1]);
        GameObject[,] tiles = generator.LoadModuleFromString(generator.moduleStrings[1], 0, 0, 3, 2);
        for (int i = 0; i < 6; i++)
            Assert.Equal(data.currentModule[i] == '1', tiles[i % 3, i / 3] != null);
        GameObject[] meshes = generator.LoadMeshesFromString(generator.moduleStrings[2], 0, 0);
        // Instantiated copies carry "(Clone)", which is stripped so names and positions can be
        // compared with the editor's meshes.
        Assert.Equal(data.meshes.Select(m => m.name + m.transform.position), meshes.Select(m => m.name.Replace("(Clone)", "") + m.transform.position));
    }

    [Fact]
    public void SaveOnACommaDecimalSystemWritesWhatTheGeneratorReadsBack()
    {
        // German culture writes decimals with a comma; the generator must still read 0.5 as a
        // half.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        LoadTinyAndEdit("Start");
        Click("Meshes", 2);
        Click("Low Precision");
        Click("Sign");
        Mouse(1f, 0f);
        Mouse(1f, 0f, 0);
        Click("Save");
        Click("Go");

        LevelGenerator generator = new LevelGenerator { borderDepth = 0 };
        generator.LoadLevelPalette(palette);
        Assert.True(generator.ParseModuleList(new TextAsset(ListText("ModuleLists/EditorTest/Tiny"))));
        GameObject[] meshes = generator.LoadMeshesFromString(generator.moduleStrings[2], 0, 0);
        // Rock keeps (1, -1) from Tiny's record and the Sign sits where it was placed.
        Assert.Equal(new[] { new Vector3(1f, -1f, 0f), new Vector3(0.5f, 0.5f, 0f) }, meshes.Select(m => m.transform.position));
    }

    [Fact]
    public void RemoveDeletesOneRecordAndKeepsTheHeaderCounts()
    {
        // Cross is opened, then Start is removed by name from the same list.
        LoadTinyAndEdit("Cross");
        Click("Remove Module");
        GUI.Type("Remove module name", "Start");
        Click("Remove");
        // Only Start's name, cells and empty mesh lines go; the sixteen header lines stay, with
        // values moved to match one record fewer.
        Assert.Equal("3\n2\n0\n0\n0\n1\n1\n0\n1\n0\n1\n0\n1\n0\n1\n0\nCross\n000111\n\n", ListText("ModuleLists/EditorTest/Tiny"));
        Click("Remove Module");
        Click(">");
        // One more frame so the listing is drawn; GUI.LastLabels holds the labels drawn last.
        EngineHost.RunFrame();
        Assert.Contains("Cross", GUI.LastLabels);
        Assert.DoesNotContain("Start", GUI.LastLabels);
        Click("Back");
        Click("Back");
        Click("New Module File");
        GUI.Type("FileName", "Fresh");
        Click("Go");
        Click("Remove Module");
        Click("Remove");
        // Removing from a list with no records leaves a 1 x 1 header, now with a newline after
        // each of its sixteen lines.
        Assert.Equal("1\n1\n" + string.Concat(Enumerable.Repeat("0\n", 14)), ListText("ModuleLists/Fresh"));
    }

    [Fact]
    public void SetValuesAreSavedAndReadBackByTheGenerator()
    {
        LoadTinyAndEdit("Start");
        Click("Meshes", 2);
        Click("Low Precision");
        Click("Sign");
        // A click at world (2, 0) puts the Sign at (1.5, 0.5), which the Set Values click then
        // selects.
        Mouse(2f, 0f);
        Mouse(2f, 0f, 0);
        Click("Set Values");
        Mouse(1.5f, 0.5f, 0);
        Click("TestCustomValues");
        GUI.Type("ValueA", "12");
        GUI.Type("ValueB", "2.5");
        GUI.Type("ValueD", "1.5");
        GUI.Type("ValueF", "hello");
        // Two frames let the typed fields be applied to the component before saving.
        EngineHost.RunFrames(2);
        Click("Save");
        Click("Go");

        string meshString = ListText("ModuleLists/EditorTest/Tiny").Split('\n')[18];
        // Custom values follow a '|' as key:value pairs split by '/': untouched fields keep their
        // defaults, ValueC False and ValueE a zero vector, and vectors are written as "(1.5,
        // 0.0)".
        Assert.EndsWith("Sign,1.5,0.5,0,0,0,0,1,1,1|ValueA:12/ValueB:2.5/ValueC:False/ValueD:(1.5, 0.0)/ValueE:(0.0, 0.0, 0.0)/ValueF:hello;", meshString);
        LevelGenerator generator = new LevelGenerator { borderDepth = 0 };
        generator.LoadLevelPalette(palette);
        // Entry 1 is the Sign, as Rock comes first in the record.
        TestCustomValues values = generator.LoadMeshesFromString(meshString, 0, 0)[1].GetComponent<TestCustomValues>();
        Assert.Equal(12, values.TestValueA);
        Assert.Equal(2.5f, values.TestValueB);
        Assert.Equal(new Vector2(1.5f, 0f), values.TestValueD);
        Assert.Equal("hello", values.TestValueF);
    }

    /// <summary>
    /// An ObjectIdentifier makes the object one the serializer handles; TestCustomValues supplies
    /// fields to save.
    /// </summary>
    static TestCustomValues Identified(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<ObjectIdentifier>();
        return go.AddComponent<TestCustomValues>();
    }

    [Fact]
    public void LevelSerializerSavesActiveIdentifiedObjectsAndLoadsThemBack()
    {
        LevelSerializer serializer = new GameObject("Serializer").AddComponent<LevelSerializer>();
        TestCustomValues crate = Identified("Crate"), barrel = Identified("Barrel"), hidden = Identified("Hidden");
        crate.TestValueA = 3;
        crate.TestValueF = "kept";
        crate.transform.position = new Vector3(1f, 2f, 0f);
        barrel.TestValueD = new Vector2(4f, 5f);
        // One frame runs with all three active before Hidden is turned off, so only Hidden is
        // inactive when the save happens.
        EngineHost.RunFrame();
        hidden.gameObject.SetActive(false);
        List<string> log = new List<string>();
        Application.logMessageReceived += (message, stack, type) => log.Add(message);

        serializer.Save("slot");
        // SaveDir is the base class's folder; a slot is written as Saves/slot.sav.
        Assert.True(File.Exists(Path.Combine(SaveDir, "Saves", "slot.sav")));
        crate.TestValueA = 9;
        crate.TestValueF = "changed";
        crate.transform.position = Vector3.zero;
        barrel.TestValueD = Vector2.zero;
        hidden.TestValueA = 9;
        // Hidden was inactive at save time, so it is missing from the file and keeps 9 after the
        // load.
        hidden.gameObject.SetActive(true);
        serializer.Load("slot", true);
        Assert.Equal(3, crate.TestValueA);
        Assert.Equal("kept", crate.TestValueF);
        Assert.Equal(new Vector3(1f, 2f, 0f), crate.transform.position);
        Assert.Equal(new Vector2(4f, 5f), barrel.TestValueD);
        Assert.Equal(9, hidden.TestValueA);

        // A missing slot and an empty name only log messages; no exception is thrown and still
        // only one save file exists.
        serializer.Load("missing", true);
        Assert.Contains("[Level Serializer] File 'missing' does not exist for loading", log);
        serializer.Save("");
        Assert.Contains("File name is null or empty!", log);
        Assert.Single(Directory.GetFiles(Path.Combine(SaveDir, "Saves")));
        // A save whose only field holds a StringBuilder is written and read back; Deserialize
        // yields null for it.
        SaveGame shared = new SaveGame("shared");
        shared.sceneObjects.Add(new SceneObject(crate.GetComponent<ObjectIdentifier>()));
        shared.sceneObjects[0].Components.Add(new ObjectComponent("TestCustomValues"));
        shared.sceneObjects[0].Components[0].Fields.Add(new ObjectComponentField("TestValueF", new System.Text.StringBuilder()));
        LevelSerializerHelper.Serialize(shared);
        Assert.Null(LevelSerializerHelper.Deserialize("shared"));
    }
}
