/*
 * Lets the user pick a list text file from the Resources folders, parse it with a new
 * LevelGenerator and build a blank editing grid before sending "Finished". On enable it lists the
 * file assets in the folder for the current list type, and for obstacle and module lists also that
 * folder's subdirectories; picking a subdirectory narrows the file list to it. The Go button runs
 * SetupGenerator, which loads and parses the file and picks a palette. Only if that succeeds does
 * it build the scene and reset the UI.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class EditorLoadFile : State
{
    /// <summary>
    /// Typed or clicked file name, joined to filePath to form the Resources path.
    /// </summary>
    protected string fileName = "File name";
    /// <summary>
    /// Resources-relative folder ending in '/', set by FindAllFileNames, for example "ModuleLists/"
    /// or "ModuleLists/Ice/".
    /// </summary>
    protected string filePath = string.Empty;

    /// <summary>
    /// showAllNames shows the file buttons and showAllTypes shows the subdirectory buttons.
    /// </summary>
    protected bool guiEnabled, showAllNames, showAllTypes;

    protected EditorSharedData data;
    protected GUIStyle style;

    protected string[] allFileNames;
    protected float nameScrollBarValue;

    /// <summary>
    /// Last-component names of subfolders, used both as button labels and as the extra path for
    /// FindAllFileNames.
    /// </summary>
    protected string[] directories;
    /// <summary>
    /// Set every frame in OnGUI for obstacle and module lists and cleared only by ResetUI, so it
    /// stays false for static levels.
    /// </summary>
    private bool showAllDirectories;

    public EditorLoadFile()
    {
        // Blank
    }

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionKeys = new List<string>();
        transitionKeys.Add("Back");
        transitionKeys.Add("Finished");
        return transitionKeys;
    }

    public override void Initialize()
    {
        base.Initialize();
        data = gameObject.GetComponent<EditorSharedData>();
        style = new GUIStyle();
        style.alignment = TextAnchor.LowerCenter;
        style.normal.textColor = Color.white;
    }

    public override void DoEnable()
    {
        guiEnabled = true;
        FindAllFileNames();
        // Any list type other than obstacle reads the ModuleLists folder here, static levels
        // included.
        directories = SetupDirectoryListings(data.listType == EditorSharedData.ListType.ObstacleList ? "/Resources/ObstacleLists" : "/Resources/ModuleLists");
    }

    public override void DoAction()
    {
        // Blank
    }

    public override void DoDisable()
    {
        guiEnabled = false;
    }

    /// <summary>
    /// Directory.GetDirectories returns full paths; splitting on '/' and then on '\\' keeps only
    /// the last name whichever separator appears. For example, ".../Resources/ModuleLists\Ice"
    /// gives "Ice".
    /// </summary>
    protected string[] SetupDirectoryListings(string extendedPath)
    {
        string[] res = Directory.GetDirectories(Application.dataPath + extendedPath);
        for (int i = 0; i < res.Length; ++i)
        {
            string[] directoryInfo = res[i].Split('/');
            directoryInfo = directoryInfo[directoryInfo.Length - 1].Split('\\');
            res[i] = directoryInfo[directoryInfo.Length - 1];
        }
        return res;
    }

    void OnGUI()
    {
        if (guiEnabled)
        {
            // Back button at the top left of the screen.
            if (GUI.Button(new Rect(0, 0, Screen.width / 4, Screen.height / 16), "Back"))
            {
                // Reset before leaving so the next visit starts with the lists collapsed.
                ResetUI();
                parentStateMachine.ReceiveMessage("Back");
            }

            if (data.listType == EditorSharedData.ListType.ObstacleList)
            {
                showAllDirectories = true;
                GUI.Label(new Rect(0, Screen.height / 16, Screen.width / 4, Screen.height / 16), "Load Obstacle File Name", style);
            }
            else if (data.listType == EditorSharedData.ListType.ModuleList)
            {
                showAllDirectories = true;
                GUI.Label(new Rect(0, Screen.height / 16, Screen.width / 4, Screen.height / 16), "Load Module File Name", style);
            }

            fileName = GUI.TextField(new Rect(0, Screen.height / 16 * 2, Screen.width / 4 - Screen.width / 32, Screen.height / 16), fileName);
            if (GUI.Button(new Rect(0, Screen.height / 16 * 3, Screen.width / 4, Screen.height / 16), "Go"))
            {
                // The scene is built and the state left only when parsing and palette loading
                // succeeded; otherwise the screen stays so another name can be tried.
                if (SetupGenerator())
                {
                    SetupScene();
                    ResetUI();
                    parentStateMachine.ReceiveMessage("Finished");
                }
            }

            if (showAllNames)
            {
                if (GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2, Screen.width / 32, Screen.height / 16), "<"))
                {
                    showAllNames = false;
                }
                // With directories shown, the file list sits one column further right, beside the
                // directory column.
                if (showAllDirectories)
                {
                    ShowFileNameButtons(Screen.width / 4);
                }
                else
                {
                    ShowFileNameButtons();
                }
            }
            else if (!showAllTypes && GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2, Screen.width / 32, Screen.height / 16), ">"))
            {
                // For obstacle and module lists, ">" first opens the directory list; files appear
                // once a directory is picked.
                if (showAllDirectories)
                {
                    showAllTypes = true;
                }
                else
                {
                    showAllNames = true;
                }
            }

            if (showAllTypes && showAllDirectories)
            {
                if (GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2, Screen.width / 32, Screen.height / 16), "<"))
                {
                    // Closing the directory list also closes any file list opened from it.
                    showAllTypes = !showAllTypes;
                    showAllNames = false;
                }
                int helperIndex = 2;
                for (int i = 0; i < directories.Length; ++i)
                {
                    if (GUI.Button(new Rect(Screen.width / 4, Screen.height / 16 * (helperIndex + i), Screen.width / 4, Screen.height / 16), directories[i]))
                    {
                        // Reloads file names from the chosen subfolder; filePath gains the folder,
                        // so the later load uses it too.
                        FindAllFileNames(directories[i] + "/");
                        showAllNames = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a fresh generator with no border, loads the TextAsset at filePath + fileName and
    /// parses it with the parser for the list type. Obstacle and module parsing also supply the
    /// grid size; static levels keep whatever size is already in the shared data. Returns false if
    /// parsing fails, and otherwise whether the generator ended up with a palette.
    /// </summary>
    protected bool SetupGenerator()
    {
        data.generator = new LevelGenerator();
        data.generator.borderDepth = 0;
        if (data.listType == EditorSharedData.ListType.ObstacleList)
        {
            data.listFile = Resources.Load(filePath + fileName) as TextAsset;
            if (!data.generator.ParseObstacleList(data.listFile))
            {
                Debug.LogError("Something went wrong when trying to parse the file. Returning early.");
                return false;
            }
            data.widthOfGrid = data.generator.GetWidthOfObstacles;
            data.heightOfGrid = data.generator.GetHeightOfObstacles;
        }
        else if (data.listType == EditorSharedData.ListType.ModuleList)
        {
            data.listFile = Resources.Load(filePath + fileName) as TextAsset;
            if (!data.generator.ParseModuleList(data.listFile))
            {
                Debug.LogError("Something went wrong when trying to parse the file. Returning early.");
                return false;
            }
            data.widthOfGrid = data.generator.GetWidthOfModules;
            data.heightOfGrid = data.generator.GetHeightOfModules;
        }
        else if (data.listType == EditorSharedData.ListType.StaticLevelList)
        {
            data.listFile = Resources.Load(filePath + fileName) as TextAsset;
            if (!data.generator.ParseSingleRoomList(data.listFile))
            {
                Debug.LogError("Something went wrong when trying to parse the file. Returning early.");
                return false;
            }
        }
        data.generator.LoadLevelPalette(GetLevelPalette());
        // Copied so later states still have the choice after ResetUI clears these fields.
        data.fileName = fileName;
        data.filePath = filePath;
        return data.generator.palette != null;
    }

    /// <summary>
    /// Fills the whole grid with blank background: width * height 'G' characters for the generator
    /// (8 x 6 gives 48), and the same count of '0' characters for the current module string, which
    /// starts empty.
    /// </summary>
    protected void SetupScene()
    {
        string moduleString = string.Empty;
        data.currentModule = string.Empty;
        int charactersToAdd = data.widthOfGrid * data.heightOfGrid;
        for (int i = 0; i < charactersToAdd; ++i)
        {
            moduleString += 'G';
            data.currentModule += '0';
        }
        if (data.listType == EditorSharedData.ListType.ModuleList || data.listType == EditorSharedData.ListType.ObstacleList)
        {
            data.gridTiles = data.generator.LoadModuleFromString(moduleString, 0, 0, data.widthOfGrid, data.heightOfGrid);
        }
        else if (data.listType == EditorSharedData.ListType.StaticLevelList)
        {
            data.gridTiles = data.generator.GenerateSingleRoomFromString(moduleString, 0, 0, data.widthOfGrid, data.heightOfGrid);
        }
    }

    /// <summary>
    /// Takes the first palette found as a default, then switches by a case-sensitive keyword in the
    /// path or name. It tests Crystal, Lava, Ice and Mushroom in that order, and the first hit
    /// wins, so "ModuleLists/Ice/" yields the ice palette. Array.Find gives null when no palette
    /// has the wanted type.
    /// </summary>
    protected LevelPalette GetLevelPalette()
    {
        LevelPalette[] palettes = Resources.LoadAll<LevelPalette>("Palettes");
        if (palettes == null || palettes.Length == 0)
        {
            Debug.LogError("There are no palettes to load");
            return null;
        }
        LevelPalette palette = palettes[0];
        if (filePath.Contains("Crystal") || fileName.Contains("Crystal"))
        {
            palette = System.Array.Find(palettes, s => s.paletteType == LevelPalette.PALETTE_TYPE.crystal);
        }
        else if (filePath.Contains("Lava") || fileName.Contains("Lava"))
        {
            palette = System.Array.Find(palettes, s => s.paletteType == LevelPalette.PALETTE_TYPE.lava);
        }
        else if (filePath.Contains("Ice") || fileName.Contains("Ice"))
        {
            palette = System.Array.Find(palettes, s => s.paletteType == LevelPalette.PALETTE_TYPE.ice);
        }
        else if (filePath.Contains("Mushroom") || fileName.Contains("Mushroom"))
        {
            palette = System.Array.Find(palettes, s => s.paletteType == LevelPalette.PALETTE_TYPE.mushroom);
        }
        return palette;
    }

    /// <summary>
    /// The optional subfolder must end in '/', as it is appended to the base folder.
    /// </summary>
    protected void FindAllFileNames(string extendedPath = null)
    {
        filePath = string.Empty;
        if (data.listType == EditorSharedData.ListType.ObstacleList)
        {
            filePath = "ObstacleLists/";
        }
        else if (data.listType == EditorSharedData.ListType.ModuleList)
        {
            filePath = "ModuleLists/";
        }
        else if (data.listType == EditorSharedData.ListType.StaticLevelList)
        {
            filePath = "StaticLevels/";
        }
        if (extendedPath != null)
        {
            filePath += extendedPath;
        }
        TextAsset[] fileNamesArray = Resources.LoadAll<TextAsset>(filePath);
        // Asset names rather than paths, so clicking one sets fileName to a value that joins
        // straight onto filePath.
        allFileNames = new string[fileNamesArray.Length];
        for (int i = 0; i < allFileNames.Length; ++i)
        {
            allFileNames[i] = fileNamesArray[i].name;
        }
    }

    /// <summary>
    /// xOffset shifts the buttons and the scrollbar right. The scroll range follows the same row
    /// arithmetic as the name list: height 800 with 20 files scrolls 0 to 300.
    /// </summary>
    protected void ShowFileNameButtons(float xOffset = 0f)
    {
        if (Screen.height / 16 * allFileNames.Length > Screen.height - Screen.height / 16 * 2)
        {
            nameScrollBarValue = GUI.VerticalScrollbar(new Rect(Screen.width / 4 * 2 + xOffset, Screen.height / 16 * 2, Screen.width / 64, Screen.height - Screen.height / 16 * 2), nameScrollBarValue, 1.0f, 0, Screen.height / 16 * allFileNames.Length - (Screen.height - Screen.height / 16 * 2));
        }
        for (int i = 0; i < allFileNames.Length; ++i)
        {
            if (GUI.Button(new Rect(Screen.width / 4 + xOffset, Screen.height / 16 * (i + 2) - nameScrollBarValue, Screen.width / 4, Screen.height / 16), allFileNames[i]))
            {
                fileName = allFileNames[i];
            }
        }
    }

    /// <summary>
    /// fileName ends up empty rather than holding the initial placeholder text.
    /// </summary>
    protected void ResetUI()
    {
        filePath = string.Empty;
        fileName = string.Empty;
        showAllNames = false;
        showAllTypes = false;
        showAllDirectories = false;
    }
}
