using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Opens or creates a static room file with a width and height, then moves to "Finished" to start
/// editing.
/// </summary>
public class EditorLoadStaticRoom : EditorLoadFile
{
	private string moduleWidth = "1";
	private string moduleHeight = "1";

	public EditorLoadStaticRoom() : base() { }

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
	}

	public override void DoEnable()
	{
		guiEnabled = true;
		// The subfolders of Resources/StaticLevels turn into the type buttons beside the name
		// field.
		directories = SetupDirectoryListings("/Resources/StaticLevels");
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

			// Main list.
			GUI.Label(new Rect(0, Screen.height / 16,
				Screen.width / 4, Screen.height / 16), "Static Room File Name", style);

			// Text fields.
			GUI.SetNextControlName("FileName");
			fileName = GUI.TextField(new Rect(0, Screen.height / 16 * 2,
				Screen.width / 4 - Screen.width / 32, Screen.height / 16), fileName);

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

			// Buttons.
			if(GUI.Button(new Rect(0, Screen.height / 16 * 5,
				Screen.width / 4, Screen.height / 16), "Go"))
			{
				// Int32.Parse throws on empty or non-numeric text, and then no file is written and
				// the screen stays open.
				data.widthOfGrid = System.Int32.Parse(moduleWidth);
				data.heightOfGrid = System.Int32.Parse(moduleHeight);
				// A file path is only present after a file was picked from the list; a typed name
				// leaves it empty, so a new file is written first.
				if(string.IsNullOrEmpty(filePath)) SetupNewFile();
				if(SetupGenerator())
				{
					SetupScene();
					ResetUI();
					parentStateMachine.ReceiveMessage("Finished");
				}
			}

			if(showAllTypes)
			{
				if(GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2,
					Screen.width / 32, Screen.height / 16), "<"))
				{
					// Closing the type list also hides the file names that came from it.
					showAllTypes = !showAllTypes;
					showAllNames = false;
				}
				int _index = 2;
				for(int i=0; i<directories.Length; i++)
				{
					if(GUI.Button(new Rect(Screen.width / 4, Screen.height / 16 * (_index + i),
						Screen.width / 4, Screen.height / 16), directories[i]))
					{
						FindAllFileNames(directories[i]+"/");
						showAllNames = true;
					}
				}
			}
			else
			{
				if(GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2,
					Screen.width / 32, Screen.height / 16), ">"))
				{
					showAllTypes = !showAllTypes;
				}
			}

			if(showAllNames)
			{
				ShowFileNameButtons(Screen.width / 4);
			}
		}
	}

	/// <summary>
	/// A typed name can carry a subfolder, e.g. "Forest/Room1" becomes path "Forest/" and name
	/// "Room1"; forward slashes are tried before backslashes.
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
			// Replace takes out every copy of the prefix, not only the leading one.
			fileName = fileName.Replace(filePath, string.Empty);
		}

		// Determine the type of file to save.
		if(data.listType == EditorSharedData.ListType.ObstacleList)
		{
			// Setup file system.
			filePath = "ObstacleLists/" + filePath;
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
			// Create it on the hard drive.
			StreamWriter _newFile = new StreamWriter(Application.dataPath + "/Resources/"
				+ filePath + fileName + ".txt");
			// Put default information at the top.
			_newFile.Write(moduleWidth + "\n" + moduleHeight + "\n" + "0\n0\n0\n0\n" +
			               "0\n0\n0\n0\n0\n0\n0\n0\n0\n0");
				// Close it now that we're done with it.
			_newFile.Close();
		}
		// Make a static level type.
		else if(data.listType == EditorSharedData.ListType.StaticLevelList)
		{
			// Setup file system.
			filePath = "StaticLevels/" + filePath;
			Directory.CreateDirectory(Application.dataPath + "/Resources/" + filePath);
			// Create it on the hard drive.
			StreamWriter _newFile = new StreamWriter(Application.dataPath + "/Resources/"
				+ filePath + fileName + ".txt");
			// A static room list has no header: EditorSave writes each room with its own size.
			_newFile.Write(string.Empty);
			// Close it now that we're done with it.
			_newFile.Close();
		}
		// The stored name has no folder and no ".txt", while filePath keeps the type folder in
		// front.
		data.fileName = fileName;
	}
}
