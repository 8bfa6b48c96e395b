/*
 * Holds the editor state that editor states on the same GameObject share, such as grid size,
 * placed meshes, the list file being saved to, and the chosen list and exit types.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorSharedData : MonoBehaviour {
    
    // lets the editor work with my games level generator.
    [HideInInspector]
    public LevelGenerator generator;

    public int widthOfGrid;

    public int heightOfGrid;
    [HideInInspector]
    public UnityEngine.GameObject[,] gridTiles;
    [HideInInspector]
    public System.Collections.Generic.List<UnityEngine.GameObject> simulatedTiles;
    [HideInInspector]
    public UnityEngine.TextAsset listFile;
    [HideInInspector]
    public List<GameObject> meshes;
    [HideInInspector]
    public bool simulating = false;
    [HideInInspector]
    public ModuleExitType currentExitType;
    [HideInInspector]
    public string fileName;
    [HideInInspector]
    public string filePath;
    [HideInInspector]
    public ListType listType;
    [HideInInspector]
    public string currentModule = string.Empty;
    [HideInInspector]
    public string moduleName;
    [HideInInspector]
    public int currentlySelectedCategory = 0;
    [HideInInspector]
    public int previouslySelectedCategory = 0;

    /// <summary>
    /// Selects which of three file layouts EditorSave writes.
    /// </summary>
    public enum ListType
    {
        ModuleList,
        ObstacleList,
        StaticLevelList
    }

    /// <summary>
    /// The order matches the exit-type grid in EditorSave and the group order inside a saved module
    /// list.
    /// </summary>
    public enum ModuleExitType
    {
        Misc, 
        LeftRight, 
        BottomLeftRight, 
        TopLeftRight, 
        TopBottom, 
        Enter,
        Exit
    }

}
