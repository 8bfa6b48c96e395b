/*
 * Lets the user delete a named record from the level list file described by EditorSharedData,
 * rewrites that file, and returns to the previous state. Initialize must run first so that data is
 * set. DoEnable then refreshes the cached name list and seeds the text field from data.moduleName.
 * OnGUI draws the controls while guiEnabled is true. Pressing Remove calls RemoveModule, which
 * rebuilds the file for the active list type, writes it under the project's Resources folder,
 * swaps data.listFile for the new text and reloads the names; a Back message is then sent to the
 * parent state machine.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class EditorRemoveModule : State
{
	/// <summary>
	/// Contents of the name text field, and the key RemoveModule matches against each record's
	/// first line.
	/// </summary>
	protected string moduleName = "Module name";

	private bool guiEnabled = false;

	private bool showAllNames = false;

	protected EditorSharedData data;

	protected GUIStyle style;

	/// <summary>
	/// Record names read by FindAllModuleNames; holds a single "..." entry when the file has no
	/// complete record.
	/// </summary>
	private string[] allModuleNames;

	/// <summary>
	/// Pixel offset subtracted from each name button's y position.
	/// </summary>
	private float nameScrollBarValue;

	public EditorRemoveModule ()
	{
	}

	/// <summary>
	/// Back is the only transition key this state registers, matching the messages sent from OnGUI.
	/// </summary>
	public override List<string> SetupTransitionKeys ()
	{
		List<string> keyList = new List<string> ();
		keyList.Add ("Back");
		return keyList;
	}

	public override void Initialize ()
	{
		base.Initialize ();

		data = gameObject.GetComponent<EditorSharedData> ();

		style = new GUIStyle ();
		style.alignment = TextAnchor.LowerCenter;
		style.normal.textColor = Color.white;
	}

	public override void DoEnable ()
	{
		guiEnabled = true;
		FindAllModuleNames ();
		moduleName = data.moduleName;
	}

	public override void DoAction ()
	{

	}

	public override void DoDisable ()
	{
		guiEnabled = false;
	}

	void OnGUI ()
	{
		if (!guiEnabled) {
			return;
		}

		if (GUI.Button (new Rect (0, 0, Screen.width / 4, Screen.height / 16), "Back")) {
			parentStateMachine.ReceiveMessage ("Back");
		}
		GUI.Label (new Rect (0, Screen.height / 16, Screen.width / 4, Screen.height / 16), "Remove module name", style);

		// The field is narrowed by one thirty-second of the screen so the > or < toggle fits
		// beside it in the same row.
		moduleName = GUI.TextField (new Rect (0, (Screen.height / 16) * 2, Screen.width / 4 - Screen.width / 32, Screen.height / 16), moduleName);

		if (GUI.Button (new Rect (0, (Screen.height / 16) * 3, Screen.width / 4, Screen.height / 16), "Remove")) {
			// Removal runs before the Back message, so the file is rewritten while this state is
			// still active.
			RemoveModule ();
			parentStateMachine.ReceiveMessage ("Back");
		}

		if (showAllNames) {
			if (GUI.Button (new Rect (Screen.width / 4 - Screen.width / 32, (Screen.height / 16) * 2, Screen.width / 32, Screen.height / 16), "<")) {
				showAllNames = false;
			}
			ShowModuleNameButtons ();
		} else {
			if (GUI.Button (new Rect (Screen.width / 4 - Screen.width / 32, (Screen.height / 16) * 2, Screen.width / 32, Screen.height / 16), ">")) {
				showAllNames = true;
			}
		}
	}

	private void RemoveModule ()
	{
		if (data.listType == EditorSharedData.ListType.ObstacleList) {
			// Obstacle list: two header lines, then three-line records whose first line is the
			// name. The header is dropped here and rebuilt from data.widthOfGrid and
			// data.heightOfGrid below.
			List<string> lines = new List<string> (data.listFile.text.Split ('\n'));
			if (lines.Count >= 2) {
				lines.RemoveRange (0, 2);
			}
			for (int i = 0; i < lines.Count; i += 3) {
				if (moduleName == lines [i]) {
					lines.RemoveRange (i, 3);
				}
			}
			string newLevelList = string.Empty;

			newLevelList += data.widthOfGrid + "\n";
			newLevelList += data.heightOfGrid + "\n";
			if (lines.Count > 0) {
				for (int i = 0; i < lines.Count - 1; i++) {
					newLevelList += lines [i] + "\n";
				}
				newLevelList += lines [lines.Count - 1];
			}
			// Records are joined with newlines but with no trailing newline. The new TextAsset
			// replaces data.listFile so FindAllModuleNames and later removals read the updated
			// text without reloading Resources.
			StreamWriter levelWriter = null;
			levelWriter = new StreamWriter (Application.dataPath + "/Resources/" + data.filePath + data.fileName + ".txt");
			levelWriter.Write (newLevelList);
			levelWriter.Close ();
			data.listFile = new TextAsset (newLevelList);
		} else if (data.listType == EditorSharedData.ListType.ModuleList) {
			string[] lines = data.listFile.text.Split ('\n');
			// Module list layout: lines 2 to 15 hold fourteen counts, and module records of three
			// lines each start at line 16.
			int[] moduleCount = new int[] { int.Parse (lines [2]), int.Parse (lines [3]), int.Parse (lines [4]), int.Parse (lines [5]), int.Parse (lines [6]), int.Parse (lines [7]), int.Parse (lines [8]), int.Parse (lines [9]), int.Parse (lines [10]), int.Parse (lines [11]), int.Parse (lines [12]), int.Parse (lines [13]), int.Parse (lines [14]), int.Parse (lines [15]) };
			List<string> moduleLines = new List<string> ();
			for (int i = 16; i < lines.Length; i++) {
				moduleLines.Add (lines [i]);
			}
			int typeCount = -1;
			for (int i = 0; i < moduleLines.Count; i += 3) {
				if (moduleName == moduleLines [i]) {
					// Even-indexed counts act as record-index boundaries. With moduleCount[2]=5
					// and moduleCount[4]=9, a match at record 6 (i=18) fails the first test,
					// passes 5<=6<9, and gets typeCount 4.
					if (i / 3 >= 0 && i / 3 < moduleCount [2]) {
						typeCount = 2;
					} else if (i / 3 >= moduleCount [2] && i / 3 < moduleCount [4]) {
						typeCount = 4;
					} else if (i / 3 >= moduleCount [4] && i / 3 < moduleCount [6]) {
						typeCount = 6;
					} else if (i / 3 >= moduleCount [6] && i / 3 < moduleCount [8]) {
						typeCount = 8;
					} else if (i / 3 >= moduleCount [8] && i / 3 < moduleCount [10]) {
						typeCount = 10;
					} else if (i / 3 >= moduleCount [10] && i / 3 < moduleCount [12]) {
						typeCount = 12;
					} else if (i / 3 >= moduleCount [12] && i / 3 < lines.Length) {
						typeCount = 14;
					}

					// Lowers the count just before the chosen boundary and each boundary from
					// typeCount up to index 12, so later ranges shift down by one; for typeCount 4
					// this touches indices 3, 4, 6, 8, 10 and 12.
					moduleCount [typeCount - 1]--;
					for (int u = typeCount; u < 14; u += 2) {
						moduleCount [u]--;
					}

					// Each RemoveAt shifts the rest down, so three calls at i remove the name line
					// and the two lines after it.
					moduleLines.RemoveAt (i);
					moduleLines.RemoveAt (i);
					moduleLines.RemoveAt (i);
				}
			}

			string newLevelList = string.Empty;

			newLevelList += data.widthOfGrid + "\n";
			newLevelList += data.heightOfGrid + "\n";
			// The fourteen counts are written back in order between the two header lines and the
			// records.
			for (int i = 0; i < 14; i++) {
				newLevelList += moduleCount [i] + "\n";
			}
			if (moduleLines.Count > 0) {
				for (int i = 0; i < moduleLines.Count - 1; i++) {
					newLevelList += moduleLines [i] + "\n";
				}
				newLevelList += moduleLines [moduleLines.Count - 1];
			}
			StreamWriter levelWriter = null;
			levelWriter = new StreamWriter (Application.dataPath + "/Resources/" + data.filePath + data.fileName + ".txt");
			levelWriter.Write (newLevelList);
			levelWriter.Close ();
			data.listFile = new TextAsset (newLevelList);
		} else if (data.listType == EditorSharedData.ListType.StaticLevelList) {
			// Static level list: no header and five-line records; only the first matching record
			// is removed.
			List<string> lines = new List<string> (data.listFile.text.Split ('\n'));
			for (int i = 0; i < lines.Count; i += 5) {
				if (moduleName == lines [i]) {
					lines.RemoveRange (i, 5);
					break;
				}
			}
			string newLevelList = string.Empty;

			if (lines.Count > 0) {
				for (int i = 0; i < lines.Count - 1; i++) {
					newLevelList += lines [i] + "\n";
				}
				newLevelList += lines [lines.Count - 1];
			}
			StreamWriter levelWriter = null;
			levelWriter = new StreamWriter (Application.dataPath + "/Resources/" + data.filePath + data.fileName + ".txt");
			levelWriter.Write (newLevelList);
			levelWriter.Close ();
			data.listFile = new TextAsset (newLevelList);
		}

		// Collapses the name list and rereads the names so the buttons reflect the rewritten file.
		showAllNames = false;
		FindAllModuleNames ();
	}

	/// <summary>
	/// Produces one entry per mesh: the name, position, Euler rotation and local scale as ten
	/// comma-separated values, each entry followed by a semicolon.
	/// </summary>
	private string CreateMeshString ()
	{
		string meshTransformInfo = string.Empty;
		for (int i = 0; i < data.meshes.Count; i++) {
			Vector3 objPos = data.meshes [i].transform.position;
			Vector3 objRot = data.meshes [i].transform.eulerAngles;
			Vector3 objScale = data.meshes [i].transform.localScale;

			meshTransformInfo += data.meshes [i].name + "," + objPos.x + "," + objPos.y + "," + objPos.z + "," + objRot.x + "," + objRot.y + "," + objRot.z + "," + objScale.x + "," + objScale.y + "," + objScale.z;
			meshTransformInfo += ";";
		}
		return meshTransformInfo;
	}

	private void FindAllModuleNames ()
	{
		// Header lines to skip and lines per record for each list type.
		int listCharsToSkip = 0;
		int typeMultiplier = 0;
		if (data.listType == EditorSharedData.ListType.ObstacleList) {
			listCharsToSkip = 2;
			typeMultiplier = 3;
		} else if (data.listType == EditorSharedData.ListType.ModuleList) {
			listCharsToSkip = 16;
			typeMultiplier = 3;
		} else if (data.listType == EditorSharedData.ListType.StaticLevelList) {
			listCharsToSkip = 0;
			typeMultiplier = 5;
		}

		string[] lines = data.listFile.text.Split ('\n');

		allModuleNames = new string[(lines.Length - listCharsToSkip) / typeMultiplier];

		if (allModuleNames.Length == 0) {
			allModuleNames = new string[1];
			allModuleNames [0] = "...";
			return;
		}
		int namesCount = 0;
		for (int i = listCharsToSkip; namesCount < allModuleNames.Length; i += typeMultiplier) {
			allModuleNames [namesCount] = lines [i];
			namesCount++;
		}
	}

	private void ShowModuleNameButtons ()
	{
		// The scrollbar appears only when the name buttons are taller than the screen space below
		// the top two rows; its range is that overflow in pixels.
		if ((Screen.height / 16) * allModuleNames.Length > Screen.height - (Screen.height / 16) * 2) {
			//The Vertical Scroll bar that rest on top of our mesh selection buttons
			nameScrollBarValue = GUI.VerticalScrollbar (new Rect ((Screen.width / 4) * 2, (Screen.height / 16) * 2, Screen.width / 64, Screen.height - (Screen.height / 16) * 2), nameScrollBarValue, 1, 0, (Screen.height / 16) * allModuleNames.Length - (Screen.height - (Screen.height / 16) * 2));
		}


		for (int i = 0; i < allModuleNames.Length; i++) {
			if (GUI.Button (new Rect (Screen.width / 4, (Screen.height / 16) * (i + 2) - nameScrollBarValue, Screen.width / 4, Screen.height / 16), allModuleNames [i])) {
				// Clicking a name only copies it into the text field; the Remove button still has
				// to be pressed.
				moduleName = allModuleNames [i];
			}
		}
	}
}
