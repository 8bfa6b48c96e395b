/*
 * Runs the editor state that edits CustomValues components on placed level objects. DoAction moves
 * the camera and, on a click that no IMGUI control is handling, raycasts in 2D to select the
 * object that sits directly under Level Container. OnGUI shows one of two panels, chosen by
 * showCustomValueObjects and showCustomValues. The first lists the CustomValues components on that
 * object and its direct children. The second edits the values of the chosen component. Typed text
 * per value lives in fieldValues, filled by SetDefaultValues, and each parsable edit is written
 * straight to the component with SetValue; Copy and Paste move values between components of the
 * same type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class EditorSetValues : EditorPlaceBase {
    /// <summary>
    /// Scroll offset in pixels subtracted from every row's y in both panels; reset to 0 when going
    /// back to the component list.
    /// </summary>
    private float meshScrollbarValue = 0;
    private CustomValues currentMeshValues;
    /// <summary>
    /// A reference to the copied component, not a snapshot, so Paste uses its values as they are at
    /// paste time.
    /// </summary>
    private CustomValues storedMeshValues;

    private GUIStyle textStyle;

    /// <summary>
    /// Editable text per value, indexed like GetValueName; sized when a component is chosen and
    /// filled by SetDefaultValues.
    /// </summary>
    private string[] fieldValues;

    /// <summary>
    /// A click in DoAction can leave both flags set; the component list then wins, because OnGUI
    /// tests this flag first.
    /// </summary>
    private bool showCustomValueObjects = false;
    private bool showCustomValues = false;

    /// <summary>
    /// Specify the exit transitions for this state
    /// </summary>
    /// <returns></returns>
    public override List<string> SetupTransitionKeys()
    {
        // Of these keys, this class's own code only sends PlaceTiles.
        List<string> retList = new List<string>();
        retList.Add("Back");
        retList.Add("LoadPalette");
        retList.Add("EditModule");
        retList.Add("RemoveModule");
        retList.Add("Save");
        retList.Add("PlaceTiles");
        return retList;
    }

    /// <summary>
    /// Setup this state
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        textStyle = new GUIStyle();
        textStyle.alignment = TextAnchor.MiddleRight;
        textStyle.normal.textColor = Color.white;
    }

    /// <summary>
    /// Actions taken when this state is entered
    /// </summary>
    public override void DoEnable()
    {
        guiEnabled = true;
        currentSelectedMesh = null;
    }

    /// <summary>
    /// actions taken when this state is active
    /// </summary>
    public override void DoAction()
    {
        CameraControls();

        /*SELECT THING*/
        if (GUIUtility.hotControl == 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // Casts a 2D ray along the camera ray, up to 100 units, to find the collider under
                // the cursor.
                var hit = Physics2D.Raycast(ray.origin, ray.direction, 100);
                if (hit.collider != null)
                {
                    // Any hit switches to the component list, even from the value editor.
                    showCustomValueObjects = true;
                    currentSelectedMesh = hit.collider.gameObject;
                    // Climbs to the ancestor whose parent is Level Container, or to the root if
                    // there is none, so clicking any part selects the whole placed object.
                    while (currentSelectedMesh.transform.parent != null && currentSelectedMesh.transform.parent.name != "Level Container")
                    {
                        currentSelectedMesh = currentSelectedMesh.transform.parent.gameObject;
                    }
                }
                else
                {
                    // Clicking empty space empties the component list; an open value editor keeps
                    // its component.
                    currentSelectedMesh = null;
                }
            }
        }
    }

    // display GUI stuff
    void OnGUI()
    {
        //load all gui options
        DisplayLevelOptionsGUI();
        // These panels draw every frame, even while this state's GUI is off.
        DisplayViewOptionsGUI();
        DisplayClearingOptionsGUI();

        if (guiEnabled)
        {
            // Screen.height / 8 is integer division, then / 3.25f: at 1080 pixels that is 135 /
            // 3.25, about 41.5. At 1920 wide, xWidth is 240, startX is 1680 and scrollBarWidth is
            // 210.
            float xWidth = Screen.width / 8;
            float yHeight = Screen.height / 8 / 3.25f;

            float startX = Screen.width - (Screen.width / 8);
            float scrollBarWidth = (xWidth) - (Screen.width / 64);

            if (showCustomValueObjects)
            {
                int anVerticalCount = 1;
                GUI.Label(new Rect(Screen.width - Screen.width / 6.5f, 0, scrollBarWidth, yHeight), "Custom Value Components", textStyle);

                if (currentSelectedMesh != null)
                {
                    CustomValues values = currentSelectedMesh.gameObject.GetComponent<CustomValues>();
                    if (values != null)
                    {
                        // Rows start at 1, below the title label; anVerticalCount only advances
                        // for objects that carry a component.
                        if (GUI.Button(new Rect(Screen.width - Screen.width / 4, (yHeight * anVerticalCount) - meshScrollbarValue, xWidth * 2, yHeight), values.GetType().Name))
                        {
                            // Prepares the component's values, sizes fieldValues to match and
                            // fills them before switching to the editor.
                            currentMeshValues = values;
                            currentMeshValues.SetupAllValues();
                            fieldValues = new string[currentMeshValues.GetValuesCount()];
                            SetDefaultValues();
                            showCustomValueObjects = false;
                            showCustomValues = true;
                        }
                        anVerticalCount += 1;
                    }
                    // Only direct children are listed, not deeper descendants.
                    foreach (Transform childTransform in currentSelectedMesh.transform)
                    {
                        values = childTransform.gameObject.GetComponent<CustomValues>();

                        if (values != null)
                        {
                            if (GUI.Button(new Rect(Screen.width - Screen.width / 4, (yHeight * anVerticalCount) - meshScrollbarValue, xWidth * 2, yHeight), values.GetType().Name))
                            {
                                currentMeshValues = values;
                                currentMeshValues.SetupAllValues();
                                fieldValues = new string[currentMeshValues.GetValuesCount()];
                                SetDefaultValues();
                                showCustomValueObjects = false;
                                showCustomValues = true;
                            }
                            anVerticalCount += 1;
                        }
                    }
                }
            }
            else if(showCustomValues)
            {
                // The header button names the component; pressing it returns to the list and
                // resets the scroll.
                if(GUI.Button(new Rect(Screen.width - Screen.width / 4, 0, xWidth * 2, yHeight), currentMeshValues.GetType().Name))
                {
                    showCustomValueObjects = true;
                    showCustomValues = false;
                    meshScrollbarValue = 0;
                }

                if (currentMeshValues != null)
                {
                    // The range runs from 0 to the height of all value rows minus the screen
                    // height below the header row.
                    meshScrollbarValue = GUI.VerticalScrollbar(new Rect(Screen.width - Screen.width / 64, yHeight, Screen.width / 64, Screen.height - yHeight), meshScrollbarValue, 1.0F, 0.0f, (yHeight * currentMeshValues.GetValuesCount()) - (Screen.height - yHeight));

                    for (int i = 0; i < currentMeshValues.GetValuesCount(); i++)
                    {
                        string curValueName = currentMeshValues.GetValueName(i);
                        // Value i sits on row i + 1, under the header, shifted up by the scroll
                        // offset.
                        GUI.Label(new Rect(Screen.width - Screen.width / 4, yHeight * (i + 1) - meshScrollbarValue, scrollBarWidth, yHeight), curValueName, textStyle);

                        ValueDescriptionTypes curValueType = currentMeshValues.GetValueType(curValueName);

                        switch (curValueType)
                        {
                            case ValueDescriptionTypes.INT:
                                {
                                    fieldValues[i] = GUI.TextField(new Rect(startX, yHeight * (i + 1) - meshScrollbarValue, scrollBarWidth, yHeight), fieldValues[i]);
                                    // Only digits and '-' survive. Parsable text is written, and
                                    // empty text writes 0. Other text, such as a lone '-', stays
                                    // on screen while the stored value is left as it was.
                                    fieldValues[i] = Regex.Replace(fieldValues[i], @"[^0-9\-]", string.Empty);

                                    int numberValue;
                                    if (int.TryParse(fieldValues[i], out numberValue))
                                    {
                                        currentMeshValues.SetValue(curValueName, numberValue);
                                    }
                                    else if (fieldValues[i] == string.Empty)
                                    {
                                        currentMeshValues.SetValue(curValueName, 0);
                                    }
                                    break;
                                }
                            case ValueDescriptionTypes.FLOAT:
                                {
                                    fieldValues[i] = GUI.TextField(new Rect(startX, yHeight * (i + 1) - meshScrollbarValue, scrollBarWidth, yHeight), fieldValues[i]);
                                    // As for INT, but '.' is also kept, so 3.5x becomes 3.5.
                                    fieldValues[i] = Regex.Replace(fieldValues[i], @"[^0-9.\-]", string.Empty);

                                    float numberValue;
                                    if (float.TryParse(fieldValues[i], out numberValue))
                                    {
                                        currentMeshValues.SetValue(curValueName, numberValue);
                                    }
                                    else if(fieldValues[i] == string.Empty)
                                    {
                                        currentMeshValues.SetValue(curValueName, 0f);
                                    }
                                    break;
                                }
                            case ValueDescriptionTypes.BOOL:
                                {
                                    // Bools are read from and written to the component directly
                                    // each frame; fieldValues is not used for them.
                                    bool boolField = currentMeshValues.GetValue<bool>(curValueName);
                                    boolField = GUI.Toggle(new Rect(startX, yHeight * (i + 1) - meshScrollbarValue, scrollBarWidth, yHeight), boolField, string.Empty);

                                    currentMeshValues.SetValue(curValueName, boolField);
                                    break;
                                }
                            case ValueDescriptionTypes.VECTOR2:
                                {
                                    // The text is shaped like (x, y). The split skips '(' and ', '
                                    // and drops ')'. For (1.5, -2), pivot is 4, so fieldOne is
                                    // Substring(1, 3) = 1.5 and fieldTwo is Substring(6, 2) = -2.
                                    int pivot = fieldValues[i].IndexOf(',');
                                    string fieldOne = fieldValues[i].Substring(1, pivot - 1);
                                    string fieldTwo = fieldValues[i].Substring(pivot + 2, fieldValues[i].Length - pivot - 3);

                                    fieldOne = GUI.TextField(new Rect(startX, yHeight * (i + 1) - meshScrollbarValue, scrollBarWidth / 2.5f, yHeight), fieldOne);
                                    // Vector fields keep '-', as INT and FLOAT do.
                                    fieldOne = Regex.Replace(fieldOne, @"[^0-9.\-]", string.Empty);

                                    fieldTwo = GUI.TextField(new Rect(startX + (xWidth / 2.0f), yHeight * (i + 1) - meshScrollbarValue, xWidth / 2.0f - Screen.width / 64, yHeight), fieldTwo);
                                    fieldTwo = Regex.Replace(fieldTwo, @"[^0-9.\-]", string.Empty);

                                    // Rebuilding in the same (a, b) shape keeps the split above
                                    // valid on the next frame.
                                    fieldValues[i] = "(" + fieldOne + ", " + fieldTwo + ")";

                                    Vector2 vectorField = currentMeshValues.GetValue<Vector2>(curValueName);
                                    // A part that does not parse becomes 0 in the written vector.
                                    if(!float.TryParse(fieldOne, out vectorField.x))
                                    {
                                        vectorField.x = 0;
                                    }
                                    if (!float.TryParse(fieldTwo, out vectorField.y))
                                    {
                                        vectorField.y = 0;
                                    }
                                    currentMeshValues.SetValue(curValueName, vectorField);

                                    break;
                                }
                            case ValueDescriptionTypes.VECTOR3:
                                {
                                    // Same scheme with three parts, using the first and last
                                    // commas. For (1, 2, 3), pivotOne is 2 and pivotTwo is 5,
                                    // giving Substring(1, 1), Substring(4, 1) and Substring(7, 1).
                                    int pivotOne = fieldValues[i].IndexOf(',');
                                    int pivotTwo = fieldValues[i].LastIndexOf(',');

                                    string fieldOne = fieldValues[i].Substring(1, pivotOne - 1);
                                    string fieldTwo = fieldValues[i].Substring(pivotOne + 2, pivotTwo - pivotOne - 2);
                                    string fieldThree = fieldValues[i].Substring(pivotTwo + 2, fieldValues[i].Length - pivotTwo - 3);

                                    fieldOne = GUI.TextField(new Rect(startX, yHeight * (i + 1) - meshScrollbarValue, scrollBarWidth / 3.50f, yHeight), fieldOne);
                                    fieldOne = Regex.Replace(fieldOne, @"[^0-9.\-]", string.Empty);

                                    fieldTwo = GUI.TextField(new Rect(startX + (xWidth / 3.25f), yHeight * (i + 1) - meshScrollbarValue, xWidth / 4.150f, yHeight), fieldTwo);
                                    fieldTwo = Regex.Replace(fieldTwo, @"[^0-9.\-]", string.Empty);

                                    fieldThree = GUI.TextField(new Rect(startX + (xWidth / 1.6f), yHeight * (i + 1) - meshScrollbarValue, xWidth / 2.725f - Screen.width / 64, yHeight), fieldThree);
                                    fieldThree = Regex.Replace(fieldThree, @"[^0-9.\-]", string.Empty);

                                    fieldValues[i] = "(" + fieldOne + ", " + fieldTwo + ", " + fieldThree + ")";

                                    Vector3 vectorField = currentMeshValues.GetValue<Vector3>(curValueName);
                                    if (!float.TryParse(fieldOne, out vectorField.x))
                                    {
                                        vectorField.x = 0;
                                    }
                                    if (!float.TryParse(fieldTwo, out vectorField.y))
                                    {
                                        vectorField.y = 0;
                                    }
                                    if (!float.TryParse(fieldThree, out vectorField.z))
                                    {
                                        vectorField.z = 0;
                                    }

                                    currentMeshValues.SetValue(curValueName, vectorField);
                                    break;
                                }
                            case ValueDescriptionTypes.STRING:
                                {
                                    fieldValues[i] = GUI.TextField(new Rect(startX, yHeight * (i + 1) - meshScrollbarValue, scrollBarWidth, yHeight), fieldValues[i]);
                                    // '/' separates values and ';' ends each mesh record in the
                                    // strings the save state builds, so both are removed from
                                    // typed text.
                                    fieldValues[i] = Regex.Replace(fieldValues[i], @"[;/]", string.Empty);
                                    currentMeshValues.SetValue(curValueName, fieldValues[i]);
                                    break;
                                }
                            default:
                                break;
                        }
                    }



                    if (GUI.Button(new Rect(Screen.width - Screen.width / 4, Screen.height - (yHeight * 3), xWidth, yHeight), "Copy Values"))
                    {
                        storedMeshValues = currentMeshValues;
                    }

                    if (GUI.Button(new Rect(Screen.width - Screen.width / 4, Screen.height - (yHeight * 2), xWidth, yHeight), "Paste Values"))
                    {
                        // Copies stored values in and refreshes the text; does nothing when
                        // nothing was copied or when the types differ.
                        SetDefaultValues(true);
                    }
                }
            }

            // Shown in either panel while the GUI is enabled; clears both selections before
            // handing over to PlaceTiles.
            if (GUI.Button(new Rect(Screen.width - Screen.width / 4, Screen.height - (yHeight * 1), xWidth, yHeight), "Place Meshes"))
            {
                currentMeshValues = null;
                currentSelectedMesh = null;
                parentStateMachine.ReceiveMessage("PlaceTiles");
            }
        }
    }

    private void SetDefaultValues(bool aIsPastingValues = false)
    {
        if(aIsPastingValues)
        {
            // Pasting only works between components of the exact same runtime type.
            if(storedMeshValues == null || currentMeshValues.GetType() != storedMeshValues.GetType())
            {
                return;
            }
            currentMeshValues.CopyValues(storedMeshValues);
        }

        // Refreshes every field's text from the component's current values, replacing any text
        // that never parsed.
        if (currentMeshValues != null)
        {
            for (int i = 0; i < currentMeshValues.GetValuesCount(); i++)
            {
                string curValueName = currentMeshValues.GetValueName(i);

                ValueDescriptionTypes curValueType = currentMeshValues.GetValueType(curValueName);

                switch (curValueType)
                {
                    case ValueDescriptionTypes.INT:
                        fieldValues[i] = StringUtilities.ToValidString(currentMeshValues.GetValue<int>(curValueName));
                        break;
                    case ValueDescriptionTypes.FLOAT:
                        fieldValues[i] = StringUtilities.ToValidString(currentMeshValues.GetValue<float>(curValueName));
                        break;
                    case ValueDescriptionTypes.BOOL:
                        fieldValues[i] = StringUtilities.ToValidString(currentMeshValues.GetValue<bool>(curValueName));
                        break;
                    case ValueDescriptionTypes.VECTOR2:
                        fieldValues[i] = StringUtilities.ToValidString(currentMeshValues.GetValue<Vector2>(curValueName));
                        break;
                    case ValueDescriptionTypes.VECTOR3:
                        fieldValues[i] = StringUtilities.ToValidString(currentMeshValues.GetValue<Vector3>(curValueName));
                        break;
                    case ValueDescriptionTypes.STRING:
                        fieldValues[i] = StringUtilities.ToValidString(currentMeshValues.GetValue<string>(curValueName));
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Actions taken when this state is disabled
    /// </summary>
    public override void DoDisable()
    {
        guiEnabled = false;
        // With both flags cleared, the next visit shows no panel until an object is clicked.
        currentMeshValues = null;
        currentSelectedMesh = null;

        showCustomValues = false;
        showCustomValueObjects = false;
    }
}
