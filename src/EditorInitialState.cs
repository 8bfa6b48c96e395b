/*
 * Start menu of the editor. Its buttons choose between a module list, an obstacle list or a static
 * room, and whether to create or load it. Each records that choice as the list type in the shared
 * editor data before sending a transition, because the states that follow read the list type.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorInitialState : State
{
    /// <summary>
    /// Set by DoEnable and cleared by DoDisable; OnGUI draws nothing while false.
    /// </summary>
    private bool guiEnabled;

    private EditorSharedData data;

    public EditorInitialState()
    {
        // Blank
    }

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionKeys = new List<string>();
        transitionKeys.Add("NewModule");
        transitionKeys.Add("LoadModule");
        transitionKeys.Add("LoadStaticLevel");
        return transitionKeys;
    }

    public override void Initialize()
    {
        base.Initialize();
        data = gameObject.GetComponent<EditorSharedData>();
        Singleton<GameInfoManager>.Instance.Initialize();
    }

    public override void DoEnable()
    {
        guiEnabled = true;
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
        if (guiEnabled)
        {
            // Buttons are a quarter of the screen wide and one sixteenth tall: modules in the
            // first column, obstacles in the second, the static room in the third.
            if (GUI.Button(new Rect(0, 0, Screen.width / 4, Screen.height / 16), "New Module File"))
            {
                // Module and obstacle files share the NewModule and LoadModule transitions; only
                // listType tells the following state which kind to handle.
                data.listType = EditorSharedData.ListType.ModuleList;
                parentStateMachine.ReceiveMessage("NewModule");
            }

            if (GUI.Button(new Rect(0, Screen.height / 16, Screen.width / 4, Screen.height / 16), "Load Module File"))
            {
                data.listType = EditorSharedData.ListType.ModuleList;
                parentStateMachine.ReceiveMessage("LoadModule");
            }

            if (GUI.Button(new Rect(Screen.width / 4, 0, Screen.width / 4, Screen.height / 16), "New Obstacle File"))
            {
                data.listType = EditorSharedData.ListType.ObstacleList;
                parentStateMachine.ReceiveMessage("NewModule");
            }

            if (GUI.Button(new Rect(Screen.width / 4, Screen.height / 16, Screen.width / 4, Screen.height / 16), "Load Obstacle File"))
            {
                data.listType = EditorSharedData.ListType.ObstacleList;
                parentStateMachine.ReceiveMessage("LoadModule");
            }

            if (GUI.Button(new Rect(Screen.width / 2, 0, Screen.width / 4, Screen.height / 16), "New Static Room"))
            {
                // A new static room goes through the LoadStaticLevel transition rather than
                // NewModule.
                data.listType = EditorSharedData.ListType.StaticLevelList;
                parentStateMachine.ReceiveMessage("LoadStaticLevel");
            }
        }
    }
}
