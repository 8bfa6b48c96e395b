/*
 * An editor screen state that lets the user swap the tile palette of the module being edited.
 * OnGUI draws only between DoEnable and DoDisable, and DoEnable reloads the list of palette
 * prefabs under Resources/Palettes so the name buttons can fill the file name field. Loading
 * clears the simulated tiles and the generator's level, loads the chosen LevelPalette, rebuilds
 * the current module from data.currentModule, then swaps each placed mesh for the new palette's
 * mesh of the same name. "Back" is sent to the parent state machine after a load attempt, whether
 * or not the file was found.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditorLoadPalette : State
{
	protected EditorSharedData data;
	protected GUIStyle style;

	protected string fileName = "File name";
	private string[] allPaletteNames;
	private bool guiEnabled;
	private bool showAllNames = false;
	private float nameScrollBarValue = 0;

	public EditorLoadPalette() : base() { }

	public override List<string> SetupTransitionKeys()
	{
		List<string> _keys = new List<string>();
		_keys.Add("Back");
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
		FindAllPaletteNames();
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
				parentStateMachine.ReceiveMessage("Back");
			}

			// Labels.
			GUI.Label(new Rect(0, Screen.height / 16, Screen.width / 4, Screen.height / 16),
				"Load palette file name", style);

			// Text fields.
			fileName = GUI.TextField(new Rect(0, Screen.height / 16 * 2,
				Screen.width / 4 - Screen.width / 32, Screen.height / 16), fileName);

			// Buttons.
			if(GUI.Button(new Rect(0, Screen.height / 16 * 3, Screen.width / 4, Screen.height / 16), "Load"))
			{
				LoadPalette();
				parentStateMachine.ReceiveMessage("Back");
			}

			if(showAllNames)
			{
				// The toggle sits in the last thirty-second of the row, beside the text field,
				// which is drawn narrower to leave room for it.
				if(GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2,
					Screen.width / 32, Screen.height / 16), "<"))
				{
					showAllNames = false;
				}
				ShowPaletteNameButtons();
			}
			else
			{
				if(GUI.Button(new Rect(Screen.width / 4 - Screen.width / 32, Screen.height / 16 * 2,
					Screen.width / 32, Screen.height / 16), ">"))
				{
					showAllNames = true;
				}
			}
		}
	}

	private void LoadPalette()
	{
		// Make sure it exists before loading it.
		string _filePath = "Palettes/"+fileName;
		// Resources.Load gives null for a name with no matching asset, so an unknown name returns
		// here before anything is cleared and the current palette stays in place.
		GameObject _paletteObject = Resources.Load(_filePath) as GameObject;
		if(_paletteObject == null) return;

		// Clear meshes from old palette.
		if(data.simulatedTiles != null)
		{
			foreach(GameObject _object in data.simulatedTiles)
			{
				Destroy(_object);
			}
			data.simulatedTiles.Clear();
		}
		// Then clear old palette.
		data.generator.ClearCurrentLevel();
		// Get updated indexes.
		List<string> _indexList = GetIndexList();
		// Load new palette.
		LevelPalette _palette = _paletteObject.GetComponent<LevelPalette>();
		// The names gathered just above come from the old meshes and are used as element keys for
		// the new palette in LoadMeshes.
		data.generator.LoadLevelPalette(_palette);
		// Load old module for new palette.
		data.generator.LoadModuleFromString(data.currentModule, 0, 0, data.widthOfGrid, data.heightOfGrid);

		// Setup new meshes base on new level.
		LoadMeshes(_indexList);
	}

	private void LoadMeshes(List<string> aIndexList)
	{
		List<GameObject> _newMeshList = new List<GameObject>();
		int _index = 0;

		foreach(string _string in aIndexList)
		{
			GameObject _mesh = (GameObject)Instantiate(data.generator.GetPaletteInUse.GetMeshAtElement(_string));
			// Position i of aIndexList was read from data.meshes[i], so each new mesh takes the
			// transform of the one it replaces.
			_mesh.transform.position = data.meshes[_index].transform.position;
			_mesh.transform.rotation = data.meshes[_index].transform.rotation;
			_mesh.transform.localScale = data.meshes[_index].transform.localScale;
			// Get rid of the (Clone) tag Unity adds to the mesh.
			int _indexOfClone = _mesh.name.IndexOf("(Clone)");
			// For example "Wall(Clone)" becomes "Wall", so the name works as an element key on the
			// next palette load.
			_mesh.name = _mesh.name.Substring(0, _indexOfClone);
			_newMeshList.Add(_mesh);
			_index++;
		}

		// Clear onld meshes.
		foreach(GameObject _object in data.meshes)
		{
			// The old meshes are destroyed only after the loop above has read their transforms.
			Destroy(_object);
		}
		data.meshes.Clear();

		// Setup meshes.
		data.meshes = _newMeshList;
	}

	private List<string> GetIndexList()
	{
		List<string> _returnList = new List<string>();
		for(int i=0; i<data.meshes.Count; i++)
		{
			_returnList.Add(data.meshes[i].name);
		}
		return _returnList;
	}

	private void FindAllPaletteNames()
	{
		string _directory = "Palettes/";
		GameObject[] _paletteObjects = Resources.LoadAll<GameObject>(_directory);
		allPaletteNames = new string[_paletteObjects.Length];

		for(int i=0; i<allPaletteNames.Length; i++)
		{
			allPaletteNames[i] = _paletteObjects[i].name;
		}
	}

	private void ShowPaletteNameButtons()
	{
		// Must use a different offset because it saves the name to the variable.
		if((Screen.height / 16) * allPaletteNames.Length > (Screen.height - (Screen.height / 16 * 2)))
		{
			// With a screen height of 800 each row is 50, so 20 names need 1000 against 700 free
			// below the first two rows, giving a scroll range of 0 to 300.
			nameScrollBarValue = GUI.VerticalScrollbar(new Rect(
				Screen.width / 4 * 2, Screen.height / 16 * 2,
				Screen.width / 64, Screen.height - Screen.height / 16 * 2),
				nameScrollBarValue, 1.0f, 0.0f,
				(Screen.height / 16 * allPaletteNames.Length) - (Screen.height - (Screen.height / 16 * 2)));
		}

		for(int i=0; i<allPaletteNames.Length; i++)
		{
			// Buttons start at row 2 and shift up by the scroll value.
			if(GUI.Button(new Rect(
				Screen.width / 4, Screen.height / 16 * (i+2) - nameScrollBarValue,
				Screen.width / 4, Screen.height / 16),
				allPaletteNames[i]))
			{
				fileName = allPaletteNames[i];
			}
		}
	}
}
