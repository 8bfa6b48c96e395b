/*
 * Saves the scene being edited into a newline-separated text list under the project's Resources
 * folder, in one of three layouts chosen by data.listType. While the state is enabled, OnGUI draws
 * a name field, an exit-type grid and a Go button. Go calls SaveModule and then sends "Back" to
 * the parent state machine. SaveModule reads the current text of data.listFile, removes an entry
 * with the same name, adds the new entry built by CreateMeshString, writes the file, and replaces
 * data.listFile with the written text so a later save starts from it. CreateMeshString and
 * CreateCustomValuesString turn data.meshes and their CustomValues components into one line.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

public class EditorSave : State {

    /// <summary>
    /// Set by DoEnable and cleared by DoDisable, so the panel only draws while this state is
    /// active.
    /// </summary>
    private bool guiEnable;
    /// <summary>
    /// Fetched in Initialize and read by every other method, so Initialize must run before
    /// DoEnable.
    /// </summary>
    private EditorSharedData data;
    private GUIStyle style;

    /// <summary>
    /// Index into the exit-type grid; its order matches ModuleExitType, so SaveModule casts it
    /// straight back to the enum.
    /// </summary>
    private int optionSelection;

    public override List<string> SetupTransitionKeys()
    {
        // Back is the only message this state sends to its parent, from both the Back and Go
        // buttons.
        List<string> retList = new List<string>();
        retList.Add("Back");
        return retList;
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
        guiEnable = true;
        // Seeds the editable name from the shared module name on every entry; OnGUI edits it and
        // SaveModule uses it as the entry key.
        name = data.moduleName;
        optionSelection = (int)data.currentExitType;
    }

    public override void DoAction()
    {
    }

    public override void DoDisable()
    {
        guiEnable = false;
    }

    void OnGUI()
    {
        if (guiEnable)
        {
            // One column a quarter of the screen wide, in rows of Screen.height / 16: Back at row
            // 0, label at row 1, name at row 2, exit label at row 3, the grid over rows 4 to 7 and
            // Go at row 9.
            if (GUI.Button(new Rect(0, 0, Screen.width / 4, Screen.height / 16), "Back"))
            {
                parentStateMachine.ReceiveMessage("Back");
            }

            if (data.listType == EditorSharedData.ListType.ObstacleList)
            {
                GUI.Label(new Rect(0, Screen.height / 16, Screen.width / 4, Screen.height / 16), "Obstacle Name", style);
            }
            else if(data.listType == EditorSharedData.ListType.ModuleList)
            {
                GUI.Label(new Rect(0, Screen.height / 16, Screen.width / 4, Screen.height / 16), "Module Name", style);
            }

            name = GUI.TextField(new Rect(0, Screen.height / 16 * 2, Screen.width / 4, Screen.height / 16), name);

            GUI.Label(new Rect(0, Screen.height / 16 * 3, Screen.width / 4, Screen.height / 16), "Exit type", style);
            // The option order has to stay in step with ModuleExitType, because the selected index
            // is cast to that enum.
            string[] optionStrings = new string[7];
            optionStrings[0] = "Misc";
            optionStrings[1] = "Left Right";
            optionStrings[2] = "Bottom Left Right";
            optionStrings[3] = "Top Left Right";
            optionStrings[4] = "Top Bottom";
            optionStrings[5] = "Enter";
            optionStrings[6] = "Exit";
            optionSelection = GUI.SelectionGrid(new Rect(0, Screen.height / 16 * 4, Screen.width / 4, Screen.height / 4), optionSelection, optionStrings, 1);


            // Saving runs before Back is sent, so the file and data.listFile are updated before
            // the state is left.
            if (GUI.Button(new Rect(0, Screen.height / 16 * 9, Screen.width / 4, Screen.height / 16), "Go"))
            {
                SaveModule();
                parentStateMachine.ReceiveMessage("Back");
            }
        }
    }

    void SaveModule()
    {
        // Stored first because the module-list branch reads data.currentExitType to choose where
        // the entry goes.
        data.currentExitType = (EditorSharedData.ModuleExitType)optionSelection;
        if (data.listType == EditorSharedData.ListType.ObstacleList)
        {
            string[] inputArray = data.listFile.text.Split('\n');
            List<string> otherArray = new List<string>();

            for (int i = 2; i < inputArray.Length; i++)
            {
                otherArray.Add(inputArray[i]);
            }

            // An entry whose first line equals the name being saved is removed with all three of
            // its lines, so saving under an existing name replaces it.
            for (int i = 0; i < otherArray.Count; i += 3)
            {
                if (name == otherArray[i])
                {
                    otherArray.RemoveAt(i);
                    otherArray.RemoveAt(i);
                    otherArray.RemoveAt(i);
                }
            }

            // Inserting at index 0 in reverse order puts the new entry first, as name, module,
            // mesh string.
            otherArray.Insert(0, CreateMeshString());
            otherArray.Insert(0, data.currentModule);
            otherArray.Insert(0, name);


            string fileString = string.Empty;
            // Width and height come from the current grid, not from the old file.
            fileString = fileString + data.widthOfGrid.ToString() + '\n';
            fileString = fileString + data.heightOfGrid.ToString() + '\n';

            // Every line but the last gets a newline, so the file does not end in an empty line;
            // the three new lines guarantee the last index exists.
            for (int i = 0; i < otherArray.Count - 1; i++)
            {
                fileString = fileString + otherArray[i] + '\n';
            }
            fileString += otherArray[otherArray.Count - 1];

            StreamWriter outStream = null;
            // The file path is built from Application.dataPath plus Resources, data.filePath and
            // data.fileName, with a .txt extension.
            outStream = new StreamWriter(Application.dataPath + "/Resources/" + data.filePath + data.fileName + ".txt");
            outStream.Write(fileString);
            outStream.Close();
            // Keeps the in-memory list equal to the written file for the next save.
            data.listFile = new TextAsset(fileString);
        }
        else if (data.listType == EditorSharedData.ListType.ModuleList)
        {
            string[] inputArray = data.listFile.text.Split('\n');
            // For group k (Misc is 1, Exit is 7), exitInfo[2k-1] counts the group's entries and
            // exitInfo[2k] is the entry index where the next group starts; exitInfo[0] is written
            // back unchanged. For example, 0,2,2,1,3 means two Misc entries at 0 and 1 and one
            // LeftRight entry at 2.
            int[] exitInfo = new int[14];

            exitInfo[0] = int.Parse(inputArray[2]);
            exitInfo[1] = int.Parse(inputArray[3]);
            exitInfo[2] = int.Parse(inputArray[4]);
            exitInfo[3] = int.Parse(inputArray[5]);
            exitInfo[4] = int.Parse(inputArray[6]);
            exitInfo[5] = int.Parse(inputArray[7]);
            exitInfo[6] = int.Parse(inputArray[8]);
            exitInfo[7] = int.Parse(inputArray[9]);
            exitInfo[8] = int.Parse(inputArray[10]);
            exitInfo[9] = int.Parse(inputArray[11]);
            exitInfo[10] = int.Parse(inputArray[12]);
            exitInfo[11] = int.Parse(inputArray[13]);
            exitInfo[12] = int.Parse(inputArray[14]);
            exitInfo[13] = int.Parse(inputArray[15]);

            List<string> otherArray = new List<string>();

            for (int i = 16; i < inputArray.Length; i++)
            {
                otherArray.Add(inputArray[i]);
            }

            int placeInExitArray = -1;

            // The matching entry's group is found by comparing its entry index i / 3 with the
            // boundaries; placeInExitArray becomes that group's boundary slot.
            for (int i = 0; i < otherArray.Count; i += 3)
            {
                if (name == otherArray[i])
                {
                    if (i / 3 >= 0 && i / 3 < exitInfo[2])
                    {
                        placeInExitArray = 2;
                    }
                    else if (i / 3 >= exitInfo[2] && i / 3 < exitInfo[4])
                    {
                        placeInExitArray = 4;
                    }
                    else if (i / 3 >= exitInfo[4] && i / 3 < exitInfo[6])
                    {
                        placeInExitArray = 6;
                    }
                    else if (i / 3 >= exitInfo[6] && i / 3 < exitInfo[8])
                    {
                        placeInExitArray = 8;
                    }
                    else if (i / 3 >= exitInfo[8] && i / 3 < exitInfo[10])
                    {
                        placeInExitArray = 10;
                    }
                    else if (i / 3 >= exitInfo[10] && i / 3 < exitInfo[12])
                    {
                        placeInExitArray = 12;
                    }
                    else if (i / 3 >= exitInfo[12] && i / 3 < inputArray.Length)
                    {
                        placeInExitArray = 14;
                    }
                    // Removal lowers the group's count and each boundary from its own onward by
                    // one; for Exit (slot 14), only the count at 13 changes.
                    exitInfo[placeInExitArray - 1]--;

                    for (int j = placeInExitArray; j < 14; j += 2)
                    {
                        exitInfo[j]--;
                    }

                    otherArray.RemoveAt(i);
                    otherArray.RemoveAt(i);
                    otherArray.RemoveAt(i);
                }
            }

            placeInExitArray = -1;
            int placeInOtherArray = -1;
            switch (data.currentExitType)
            {
                case EditorSharedData.ModuleExitType.Misc:
                    placeInOtherArray = 0;
                    placeInExitArray = 2;
                    break;
                case EditorSharedData.ModuleExitType.LeftRight:
                    placeInOtherArray = exitInfo[2] * 3;
                    placeInExitArray = 4;
                    break;
                case EditorSharedData.ModuleExitType.BottomLeftRight:
                    placeInOtherArray = exitInfo[4] * 3;
                    placeInExitArray = 6;
                    break;
                case EditorSharedData.ModuleExitType.TopLeftRight:
                    placeInOtherArray = exitInfo[6] * 3;
                    placeInExitArray = 8;
                    break;
                case EditorSharedData.ModuleExitType.TopBottom:
                    placeInOtherArray = exitInfo[8] * 3;
                    placeInExitArray = 10;
                    break;
                case EditorSharedData.ModuleExitType.Enter:
                    placeInOtherArray = exitInfo[10] * 3;
                    placeInExitArray = 12;
                    break;
                case EditorSharedData.ModuleExitType.Exit:
                    placeInOtherArray = exitInfo[12] * 3;
                    placeInExitArray = 14;
                    break;
            }

            exitInfo[placeInExitArray - 1]++;
            for (int i = placeInExitArray; i < 14; i += 2)
            {
                exitInfo[i]++;
            }

            // Reverse-order inserts leave name, module and mesh string at the start of the group.
            otherArray.Insert(placeInOtherArray, CreateMeshString());
            otherArray.Insert(placeInOtherArray, data.currentModule);
            otherArray.Insert(placeInOtherArray, name);


            string fileString = string.Empty;
            fileString = fileString + data.widthOfGrid.ToString() + '\n';
            fileString = fileString + data.heightOfGrid.ToString() + '\n';

            for (int i = 0; i < 14; i++)
            {
                fileString = fileString + exitInfo[i].ToString() + '\n';
            }

            for(int i = 0; i < otherArray.Count - 1; i++)
            {
                fileString = fileString + otherArray[i] + '\n';
            }
            fileString += otherArray[otherArray.Count - 1];

            StreamWriter outStream = null;
            outStream = new StreamWriter(Application.dataPath + "/Resources/" + data.filePath + data.fileName + ".txt");
            outStream.Write(fileString);
            outStream.Close();
            data.listFile = new TextAsset(fileString);
        }
        else if (data.listType == EditorSharedData.ListType.StaticLevelList)
        {
            string[] inputArray = data.listFile.text.Split('\n');
            List<string> otherArray = new List<string>();

            for(int i = 0; i < inputArray.Length; i++)
            {
                otherArray.Add(inputArray[i]);
            }

            for (int i = 0; i < otherArray.Count; i += 5)
            {
                if (name == otherArray[i])
                {
                    otherArray.RemoveAt(i);
                    otherArray.RemoveAt(i);
                    otherArray.RemoveAt(i);
                    otherArray.RemoveAt(i);
                    otherArray.RemoveAt(i);
                }
            }

            // Here, width and height are stored inside each entry instead of at the top of the
            // file.
            otherArray.Insert(0, CreateMeshString());
            otherArray.Insert(0, data.currentModule);
            otherArray.Insert(0, data.heightOfGrid.ToString());
            otherArray.Insert(0, data.widthOfGrid.ToString());
            otherArray.Insert(0, name);


            string fileString = string.Empty;
            for (int i = 0; i < otherArray.Count - 1; i++)
            {
                fileString = fileString + otherArray[i] + '\n';
            }
            fileString += otherArray[otherArray.Count - 1];

            StreamWriter outStream = null;
            outStream = new StreamWriter(Application.dataPath + "/Resources/" + data.filePath + data.fileName + ".txt");
            outStream.Write(fileString);
            outStream.Close();
            data.listFile = new TextAsset(fileString);
        }
    }

    string CreateMeshString()
    {
        string returnString = string.Empty;
        // Each mesh becomes its name plus position, Euler rotation and local scale as nine
        // invariant-culture numbers, so the decimal separator is always a dot. For example, Crate
        // at (1, 2, 0) with no rotation and unit scale gives Crate,1,2,0,0,0,0,1,1,1;
        for (int i = 0; i < data.meshes.Count; i++)
        {
            Vector3 pos = data.meshes[i].transform.position;
            Vector3 rot = data.meshes[i].transform.eulerAngles;
            Vector3 scale = data.meshes[i].transform.localScale;

            returnString += data.meshes[i].name + "," + pos.x.ToString(CultureInfo.InvariantCulture) + "," + pos.y.ToString(CultureInfo.InvariantCulture) + "," + pos.z.ToString(CultureInfo.InvariantCulture) + "," + rot.x.ToString(CultureInfo.InvariantCulture) + "," + rot.y.ToString(CultureInfo.InvariantCulture) + "," + rot.z.ToString(CultureInfo.InvariantCulture) + "," + scale.x.ToString(CultureInfo.InvariantCulture) + "," + scale.y.ToString(CultureInfo.InvariantCulture) + "," + scale.z.ToString(CultureInfo.InvariantCulture);
            
            // Stays true until the mesh's own values follow a '|'; it decides whether a child
            // block needs its own leading '|'.
            bool applySemiColon = true;
            CustomValues values = data.meshes[i].GetComponent<CustomValues>();
            if (values != null)
            {
                applySemiColon = false;
                returnString += '|';
                returnString += CreateCustomValuesString(values);
            }

            // Only the first direct child with CustomValues is written, as >name|values, giving
            // ...|own>child|childValues; or ...|>child|childValues;
            foreach (Transform childTransform in data.meshes[i].transform)
            {
                values = childTransform.gameObject.GetComponent<CustomValues>();
                if (values != null)
                {
                    if (applySemiColon == true)
                    {
                        returnString += '|';
                    }

                    returnString += ">" + values.name + '|';
                    returnString += CreateCustomValuesString(values);

                    break;
                }
            }

            // Every mesh record, including the last, ends in ';', a character the value editor
            // strips from typed strings.
            returnString += ';';
        }

        return returnString;
    }

    string CreateCustomValuesString(CustomValues aCustomValues)
    {
        // Builds name:value pairs joined by '/', with none after the last; speed 3 and on true
        // give speed:3/on:True. Empty when HasValues is false.
        string composingString = string.Empty;

        if (aCustomValues.HasValues())
        {
            for (int i = 0; i < aCustomValues.GetValuesCount(); i++)
            {
                string curValueName = aCustomValues.GetValueName(i);
                composingString += curValueName;
                composingString += ':';

                ValueDescriptionTypes curValueType = aCustomValues.GetValueType(curValueName);

                // Values use ToString with no culture argument, unlike the transform numbers.
                // Vectors print in parenthesised form, and types with no case add only the name
                // and colon.
                switch (curValueType)
                {
                    case ValueDescriptionTypes.INT:
                    composingString += aCustomValues.GetValue<int>(curValueName).ToString();
                    break;
                case ValueDescriptionTypes.FLOAT:
                    composingString += aCustomValues.GetValue<float>(curValueName).ToString();
                    break;
                case ValueDescriptionTypes.BOOL:
                    composingString += aCustomValues.GetValue<bool>(curValueName).ToString();
                    break;
                case ValueDescriptionTypes.VECTOR2:
                    composingString += aCustomValues.GetValue<Vector2>(curValueName).ToString();
                    break;
                case ValueDescriptionTypes.VECTOR3:
                    composingString += aCustomValues.GetValue<Vector3>(curValueName).ToString();
                    break;
                case ValueDescriptionTypes.STRING:
                    composingString += aCustomValues.GetValue<string>(curValueName);
                    break;
                default:
                    break;
                }

                if (i < aCustomValues.GetValuesCount() - 1)
                {
                    composingString += '/';
                }
            }
        }

        return composingString;
    }
}
