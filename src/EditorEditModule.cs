/*
 * Lets the editor pick one named entry from the list file already loaded into the shared editor
 * data, then load that entry's tiles and meshes into the scene for editing. On enable it splits
 * the list file into lines and collects the entry names, using a header offset and a record stride
 * chosen by the list type. LoadModuleToEdit uses the same offset and stride to find the typed name
 * and read the lines after it. The grid, meshes, module string and exit type are shared with other
 * editor states through EditorSharedData, and the state sends "Back" to its state machine when
 * done.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorEditModule : State
{
    /// <summary>
    /// Editable name, typed into the text field or set by clicking a listed name; LoadModuleToEdit
    /// compares it to list lines exactly.
    /// </summary>
    private string moduleName = "Module name";

    /// <summary>
    /// guiEnabled is true only between DoEnable and DoDisable and gates all drawing in OnGUI;
    /// showAllNames toggles the clickable name column.
    /// </summary>
    private bool guiEnabled, showAllNames;

    private EditorSharedData data;
    private GUIStyle style;

    /// <summary>
    /// Entry names gathered on each enable; holds a single "..." when the file has no complete
    /// record.
    /// </summary>
    private string[] allModuleNames;
    /// <summary>
    /// Pixel offset from the name scrollbar, subtracted from each name button's y position.
    /// </summary>
    private float nameScrollBarValue;

    public EditorEditModule()
    {
        // Blank
    }

    /// <summary>
    /// "Back" is the only message this state sends, both from the Back button and after a load.
    /// </summary>
    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionKeys = new List<string>();
        transitionKeys.Add("Back");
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
        // The name list is rebuilt on each enable, since the list type and file in the shared data
        // may have changed since the last visit.
        FindAllModuleNames();
    }

    public override void DoAction()
    {
        // Blank
    }

    public override void DoDisable()
    {
        guiEnabled = false;
    }

    void OnGUI()
    {
        // Layout uses rows of Screen.height / 16 in a column a quarter of the screen wide; the
        // text field leaves Screen.width / 32 at its right for the toggle button.
        if (guiEnabled)
        {
            // Back button at the top left of the screen.
            if (GUI.Button(new Rect(0, 0, Screen.width / 4, Screen.height / 16), "Back"))
            {
                parentStateMachine.ReceiveMessage("Back");
            }
            GUI.Label(new Rect(0, Screen.height / 16, Screen.width / 4, Screen.height / 16), "Load module to edit", style);
            moduleName = GUI.TextField(new Rect(0, Screen.height / 16 * 2, Screen.width / 4 - Screen.width / 32, Screen.height / 16), moduleName);
            if (GUI.Button(new Rect(0, Screen.height / 16 * 3, Screen.width / 4, Screen.height / 16), "Load"))
            {
                // Load runs before the transition, and "Back" is sent even when no entry matches,
                // leaving the scene unchanged.
                LoadModuleToEdit();
                parentStateMachine.ReceiveMessage("Back");
            }
            if (showAllNames)
            {
                // Same rect as the ">" button, so the toggle keeps its place as it flips between
                // the two labels.
                if (GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2, Screen.width / 32, Screen.height / 16), "<"))
                {
                    showAllNames = false;
                }
                ShowNameButtons();
            }
            else if (GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2, Screen.width / 32, Screen.height / 16), ">"))
            {
                showAllNames = true;
            }
        }
    }

    private void FindAllModuleNames()
    {
        int startingIndex = 0;
        int divisor = 0;
        if (data.listType == EditorSharedData.ListType.ObstacleList)
        {
            startingIndex = 2;
            divisor = 3;
        }
        else if (data.listType == EditorSharedData.ListType.ModuleList)
        {
            startingIndex = 16;
            divisor = 3;
        }
        else if (data.listType == EditorSharedData.ListType.StaticLevelList)
        {
            startingIndex = 0;
            divisor = 5;
        }
        string[] namesArray = data.listFile.text.Split('\n');
        // Count of whole records. Example: a module list with 16 header lines, two records and a
        // trailing newline splits into 23 lines, and (23 - 16) / 3 = 2 names.
        allModuleNames = new string[(namesArray.Length - startingIndex) / divisor];
        if (allModuleNames.Length == 0)
        {
            allModuleNames = new string[1];
            allModuleNames[0] = "...";
            return;
        }
        int moduleArrayLength = namesArray.Length;
        // A trailing newline gives an empty last element; with 23 lines the loop would otherwise
        // reach i = 22 and write a third name into a two-slot array.
        if (string.IsNullOrEmpty(namesArray[namesArray.Length - 1]))
        {
            moduleArrayLength -= 1;
        }
        int helper = 0;
        for (int i = startingIndex; i < moduleArrayLength; i += divisor)
        {
            allModuleNames[helper] = namesArray[i];
            ++helper;
        }
    }

    /// <summary>
    /// Scans only name lines (start, start + stride, ...) and loads the first one equal to
    /// moduleName, so with duplicate names the earliest wins. The tile string is the second-to-last
    /// line of the record and the mesh string the last: offsets i + 1 and i + 2 for three-line
    /// records, i + 3 and i + 4 for static levels.
    /// </summary>
    private void LoadModuleToEdit()
    {
        int startingIndex = 0;
        int divisor = 0;
        if (data.listType == EditorSharedData.ListType.ObstacleList)
        {
            startingIndex = 2;
            divisor = 3;
        }
        else if (data.listType == EditorSharedData.ListType.ModuleList)
        {
            startingIndex = 16;
            divisor = 3;
        }
        else if (data.listType == EditorSharedData.ListType.StaticLevelList)
        {
            startingIndex = 0;
            divisor = 5;
        }
        string[] namesArray = data.listFile.text.Split('\n');
        for (int i = startingIndex; i < namesArray.Length; i += divisor)
        {
            if (namesArray[i] == moduleName)
            {
                data.generator.ClearCurrentLevel();
                if (data.listType == EditorSharedData.ListType.StaticLevelList)
                {
                    // Static level records carry their own grid size in the two lines after the
                    // name, so the grid is rebuilt at that size before tiles are placed.
                    data.widthOfGrid = int.Parse(namesArray[i + 1]);
                    data.heightOfGrid = int.Parse(namesArray[i + 2]);

                    // Clear grid of tiles.
                    foreach (GameObject go in data.gridTiles)
                    {
                        Destroy(go);
                    }

                    // Blank background grid: one 'G' per cell, so 4 x 3 gives a 12-character
                    // string. currentModule gets matching '0' characters, which LoadTiles then
                    // replaces with the record's tile string.
                    int countOfCells = data.widthOfGrid * data.heightOfGrid;
                    string initialTilesString = string.Empty;
                    for (int j = 0; j < countOfCells; ++j)
                    {
                        initialTilesString += 'G';
                        data.currentModule += '0';
                    }
                    data.gridTiles = data.generator.GenerateSingleRoomFromString(initialTilesString, 0, 0, data.widthOfGrid, data.heightOfGrid);
                }
                LoadTiles(namesArray[i + (divisor - 2)]);
                LoadMeshes(namesArray[i + (divisor - 1)]);
                data.moduleName = moduleName;
                if (data.listType == EditorSharedData.ListType.ModuleList)
                {
                    // Set current module type.
                    DetermineExitType(i, divisor);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Builds the tile objects for a module string at the grid origin and switches off every 2D and
    /// 3D collider on each placed tile. It then records the string as the current module.
    /// </summary>
    protected void LoadTiles(string newModuleString)
    {
        GameObject[,] tileGridToLoad = data.generator.LoadModuleFromString(newModuleString, 0, 0, data.widthOfGrid, data.heightOfGrid);
        for (int altY = 0; altY < data.heightOfGrid; ++altY)
        {
            for (int x = 0; x < data.widthOfGrid; ++x)
            {
                // Cells the generator leaves empty are null and skipped.
                if (tileGridToLoad[x, altY] != null)
                {
                    Collider2D[] comps = tileGridToLoad[x, altY].GetComponents<Collider2D>();
                    if (comps != null)
                    {
                        foreach (Collider2D tempComp in comps)
                        {
                            tempComp.enabled = false;
                        }
                    }
                    Collider[] comps2 = tileGridToLoad[x, altY].GetComponents<Collider>();
                    if (comps2 != null)
                    {
                        foreach (Collider tempComp in comps2)
                        {
                            tempComp.enabled = false;
                        }
                    }
                }
            }
        }
        data.currentModule = newModuleString;
    }

    /// <summary>
    /// Replaces every mesh in the shared list: old objects are destroyed and the list cleared
    /// before loading, so meshes from a previous entry don't remain.
    /// </summary>
    protected void LoadMeshes(string meshString)
    {
        foreach (GameObject go in data.meshes)
        {
            Destroy(go);
        }
        data.meshes.Clear();
        GameObject[] loadedMeshes = data.generator.LoadMeshesFromString(meshString, 0, 0);
        for (int i = 0; i < loadedMeshes.Length; ++i)
        {
            if (loadedMeshes[i] == null)
            {
                continue;
            }
            // Unity appends "(Clone)" to instantiated object names; cutting it restores the plain
            // name.
            int index = loadedMeshes[i].name.IndexOf("(Clone)");
            loadedMeshes[i].name = loadedMeshes[i].name.Substring(0, index);
            Collider2D mainCol = loadedMeshes[i].GetComponent<Collider2D>();
            // Adds a BoxCollider2D only when the mesh has no 2D collider of its own.
            if (mainCol == null)
            {
                loadedMeshes[i].AddComponent<BoxCollider2D>();
            }
            data.meshes.Add(loadedMeshes[i]);
        }
    }

    /// <summary>
    /// Each name button is one row tall, from row 2 down, and a scrollbar appears only when the
    /// rows overflow the screen below row 2. Example: height 800 gives rows of 50, so 20 names need
    /// 1000 pixels against 700 available. The scrollbar then ranges 0 to 300, and shifting the
    /// buttons by that value brings the last name into view. All terms use integer division.
    /// </summary>
    private void ShowNameButtons()
    {
        if (Screen.height / 16 * allModuleNames.Length > Screen.height - Screen.height / 16 * 2)
        {
            nameScrollBarValue = GUI.VerticalScrollbar(new Rect(Screen.width / 4 * 2, Screen.height / 16 * 2, Screen.width / 64, Screen.height - Screen.height / 16 * 2), nameScrollBarValue, 1.0f, 0, Screen.height / 16 * allModuleNames.Length - (Screen.height - Screen.height / 16 * 2));
        }
        for (int i = 0; i < allModuleNames.Length; ++i)
        {
            if (GUI.Button(new Rect(Screen.width / 4, Screen.height / 16 * (i + 2) - nameScrollBarValue, Screen.width / 4, Screen.height / 16), allModuleNames[i]))
            {
                // Clicking only fills the text field; the Load button still has to be pressed.
                moduleName = allModuleNames[i];
            }
        }
    }

    private void DetermineExitType(int index, int divisor)
    {
        string[] fileInfo = data.listFile.text.Split('\n');
        int[] typeArray = new int[14];
        typeArray[0] = int.Parse(fileInfo[2]); typeArray[1] = int.Parse(fileInfo[3]);
        typeArray[2] = int.Parse(fileInfo[4]); typeArray[3] = int.Parse(fileInfo[5]);
        typeArray[4] = int.Parse(fileInfo[6]); typeArray[5] = int.Parse(fileInfo[7]);
        typeArray[6] = int.Parse(fileInfo[8]); typeArray[7] = int.Parse(fileInfo[9]);
        typeArray[8] = int.Parse(fileInfo[10]); typeArray[9] = int.Parse(fileInfo[11]);
        typeArray[10] = int.Parse(fileInfo[12]); typeArray[11] = int.Parse(fileInfo[13]);
        typeArray[12] = int.Parse(fileInfo[14]); typeArray[13] = int.Parse(fileInfo[15]);

        // Record numbering starts at zero at the first line after the 16-line header.
        int subtractor = index - 16;
        if (subtractor / divisor >= 0 && subtractor / divisor < typeArray[2])
        {
            data.currentExitType = EditorSharedData.ModuleExitType.Misc;
        }
        else if (subtractor / divisor >= typeArray[2] && subtractor / divisor < typeArray[4])
        {
            data.currentExitType = EditorSharedData.ModuleExitType.LeftRight;
        }
        else if (subtractor / divisor >= typeArray[4] && subtractor / divisor < typeArray[6])
        {
            data.currentExitType = EditorSharedData.ModuleExitType.BottomLeftRight;
        }
        else if (subtractor / divisor >= typeArray[6] && subtractor / divisor < typeArray[8])
        {
            data.currentExitType = EditorSharedData.ModuleExitType.TopLeftRight;
        }
        else if (subtractor / divisor >= typeArray[8] && subtractor / divisor < typeArray[10])
        {
            data.currentExitType = EditorSharedData.ModuleExitType.TopBottom;
        }
        else if (subtractor / divisor >= typeArray[10] && subtractor / divisor < typeArray[12])
        {
            data.currentExitType = EditorSharedData.ModuleExitType.Enter;
        }
        else if (subtractor / divisor >= typeArray[12] && subtractor / divisor < fileInfo.Length)
        {
            data.currentExitType = EditorSharedData.ModuleExitType.Exit;
        }
    }
}
