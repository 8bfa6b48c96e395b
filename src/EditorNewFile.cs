using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Creates an obstacle or module list file of the typed size and goes to "Finished" to edit it.
/// </summary>
public class EditorNewFile : EditorLoadFile
{
	private string username;
	private string pwd;
	private string moduleWidth = "1";
	private string moduleHeight = "1";

	public EditorNewFile() : base() { }

	public override List<string> SetupTransitionKeys()
	{
		List<string> _keys = new List<string>();
		_keys.Add("Back");
		_keys.Add("Finished");
		return _keys;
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
	}

	public override void DoAction()
	{

	}

	public override void DoDisable()
	{
		guiEnabled = false;
	}

	void OnGUI()
	{
		if(guiEnabled)
		{
			if(GUI.Button(new Rect(0, 0,
				Screen.width / 4, Screen.height / 16), "Back"))
			{
				ResetUI();
				parentStateMachine.ReceiveMessage("Back");
			}

			// Only obstacle and module lists get a label here; any other list type shows the
			// fields with no title.
			if(data.listType == EditorSharedData.ListType.ObstacleList)
			{
				// Type of file label.
				GUI.Label(new Rect(0, Screen.height / 16,
					Screen.width / 4, Screen.height / 16), "New Obstacle File Name", style);
			}
			else if(data.listType == EditorSharedData.ListType.ModuleList)
			{
				// Type of file label.
				GUI.Label(new Rect(0, Screen.height / 16,
					Screen.width / 4, Screen.height / 16), "New Module File Name", style);
			}

			// Text fields.
			GUI.SetNextControlName("FileName");
			fileName = GUI.TextField(new Rect(0, Screen.height / 16 * 2,
				Screen.width / 4, Screen.height / 16), fileName);

			GUI.Label(new Rect(0, Screen.height / 16 * 3,
				Screen.width / 4, Screen.height / 16), "Width X Height", style);
			moduleWidth = GUI.TextField(new Rect(0, Screen.height / 16 * 4,
				Screen.width / 8, Screen.height / 16), moduleWidth);
			moduleHeight = GUI.TextField(new Rect(Screen.width / 8, Screen.height / 16 * 4,
				Screen.width / 8, Screen.height / 16), moduleHeight);

			// Clear the input fields if they haven't been modified before.
			if(fileName == "File name" && Input.GetMouseButtonDown(0) && GUI.GetNameOfFocusedControl() == "FileName")
			{
				fileName = string.Empty;
			}

			// Buttons
			if(GUI.Button(new Rect(0, Screen.height / 16 * 5,
				Screen.width / 4, Screen.height / 16), "Go"))
			{
				// A file is written on every Go, and StreamWriter overwrites an existing file with
				// the same name.
				SetupNewFile();
				if(SetupGenerator())
				{
					SetupScene();
					ResetUI();
					parentStateMachine.ReceiveMessage("Finished");
				}
			}
		}
	}

	/// <summary>
	/// The folder is split off the typed name as in the static room screen; "A/B" is written under
	/// the type folder as subfolder "A", file "B.txt".
	/// </summary>
	private void SetupNewFile()
	{
		// Determine if the filepath is where the file should be saved.
		int _lastSlashIndex = fileName.LastIndexOf("/");
		if(_lastSlashIndex == -1) _lastSlashIndex = fileName.LastIndexOf("\\");
		if(_lastSlashIndex == -1) filePath = string.Empty;
		else
		{
			filePath = fileName.Substring(0, _lastSlashIndex+1);
			fileName = fileName.Replace(filePath, string.Empty);
		}

		// Determine the type of file to save.
		if(data.listType == EditorSharedData.ListType.ObstacleList)
		{
			// Setup file system.
			filePath = "ObstacleLists/" + filePath;
			Directory.CreateDirectory(Application.dataPath + "/Resources/" + filePath);
			// Create it on the hard drive.
			StreamWriter _newFile = new StreamWriter(Application.dataPath + "/Resources/"
				+ filePath + fileName + ".txt");
			// Put default information at the top.
			_newFile.Write(moduleWidth + "\n" + moduleHeight + "\n");
			// Close it now that we're done with it.
			_newFile.Close();
		}
		// Make a module type.
		else if(data.listType == EditorSharedData.ListType.ModuleList)
		{
			// Setup file system.
			filePath = "ModuleLists/" + filePath;
			Directory.CreateDirectory(Application.dataPath + "/Resources/" + filePath);
			// Create it on the hard drive.
			StreamWriter _newFile = new StreamWriter(Application.dataPath + "/Resources/"
				+ filePath + fileName + ".txt");
			// Put default information at the top.
			_newFile.Write(moduleWidth + "\n" + moduleHeight + "\n" + "0\n0\n0\n0\n" +
			               "0\n0\n0\n0\n0\n0\n0\n0\n0\n0");
				// Close it now that we're done with it.
			_newFile.Close();
		}
		// Saved without folder or extension; for any list type other than obstacle or module, no
		// file is written but the name is still set.
		data.fileName = fileName;
	}
}
