/*
 * Base state shared by the editor's placement modes. It draws the side panels with Unity's
 * immediate-mode GUI, turns a category change into one transition message, zooms and pans the main
 * camera, and rebuilds the grid when it is resized. Every method reads and writes the
 * EditorSharedData fetched in Initialize, so Initialize must run first. The level layout lives in
 * data.currentModule as a row-major string of widthOfGrid × heightOfGrid characters. The grid tile
 * objects live in data.gridTiles. Each panel drawer draws nothing unless guiEnabled is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class EditorPlaceBase : State {

	protected bool guiEnabled;
	protected EditorSharedData data;
	protected Vector3 startMousePosition;
	protected GUIStyle selectionGridStyle;
	/// <summary>
	/// The order matters: each index matches a case in DoAction's switch and the category number
	/// that subclasses set in DoEnable, such as 10 for Colliders.
	/// </summary>
	protected string[] categoryTypes = new string[] { "Tiles", "Meshes", "Eggs", "Relics", "NPCs", "Lights", "Hazards", "Modifiers", "Coverups", "Spawners", "Colliders" };
	protected int selectedCategory;
	protected GameObject currentSelectedMesh;
	/// <summary>
	/// This is set once in Initialize from the screen size at that time, and CameraControls only
	/// reacts while the mouse is inside it.
	/// </summary>
	private Rect gameWindow;
	private bool clearButtonsVisible;
	/// <summary>
	/// xString and yString keep the resize text fields between frames. They are reset from the grid
	/// size in Initialize and DoEnable, so half-typed edits are dropped when the state is
	/// re-entered.
	/// </summary>
	private string xString;
	private string yString;

	public EditorPlaceBase()
	{

	}

	public override void Initialize()
	{
		base.Initialize();
		// This requires an EditorSharedData component on the same GameObject; every later call
		// dereferences data.
		data = this.gameObject.GetComponent<EditorSharedData>();
		data.meshes = new List<GameObject>();
		// A null simulatedTiles makes DisplayViewOptionsGUI offer "Simulate" rather than
		// "Unsimulate".
		data.simulatedTiles = null;
		gameWindow = new Rect(0f, 0f, Screen.width, Screen.height);
		xString = data.widthOfGrid.ToString();
		yString = data.heightOfGrid.ToString();
	}

	/// <summary>
	/// These strings must match the ones passed to parentStateMachine.ReceiveMessage in this class.
	/// </summary>
	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("Back");
		keys.Add("LoadPalette");
		keys.Add("EditModule");
		keys.Add("RemoveModule");
		keys.Add("Save");
		keys.Add("TileSelect");
		keys.Add("MeshSelect");
		keys.Add("EggSelect");
		keys.Add("RelicSelect");
		keys.Add("NPCSelect");
		keys.Add("LightSelect");
		keys.Add("HazardSelect");
		keys.Add("SetValues");
		keys.Add("ModifierSelect");
		keys.Add("CoverupSelect");
		keys.Add("SpawnerSelect");
		keys.Add("CollidersSelect");
		return keys;
	}

	public override void DoEnable()
	{
		clearButtonsVisible = false;
		xString = data.widthOfGrid.ToString();
		yString = data.heightOfGrid.ToString();
	}

	public override void DoAction()
	{
		// The switch only runs when the category has changed, so one pick sends one message rather
		// than one per frame.
		if (data.currentlySelectedCategory != data.previouslySelectedCategory)
		{
			switch(data.currentlySelectedCategory)
			{
				case 0:
					parentStateMachine.ReceiveMessage("TileSelect");
					break;
				case 1:
					parentStateMachine.ReceiveMessage("MeshSelect");
					break;
				// For categories 2 to 10, a transition is sent only if the palette has that
				// separate mesh list. Otherwise nothing happens, but the previous category is
				// still updated below, so it is not retried every frame.
				case 2: // Eggs
					if(data.generator.palette.SeparateMeshListExists("egg"))
					{
						parentStateMachine.ReceiveMessage("EggSelect");
					}
					break;
				case 3: // Relics
					if(data.generator.palette.SeparateMeshListExists("relic"))
					{
						parentStateMachine.ReceiveMessage("RelicSelect");
					}
					break;
				case 4: // NPCs
					if(data.generator.palette.SeparateMeshListExists("npc"))
					{
						parentStateMachine.ReceiveMessage("NPCSelect");
					}
					break;
				case 5: // Lights
					if(data.generator.palette.SeparateMeshListExists("light"))
					{
						parentStateMachine.ReceiveMessage("LightSelect");
					}
					break;
				case 6: // Hazards
					if(data.generator.palette.SeparateMeshListExists("hazard"))
					{
						parentStateMachine.ReceiveMessage("HazardSelect");
					}
					break;
				case 7: // Level modifiers
					if(data.generator.palette.SeparateMeshListExists("modifier"))
					{
						parentStateMachine.ReceiveMessage("ModifierSelect");
					}
					break;
				case 8: // Coverups
					if(data.generator.palette.SeparateMeshListExists("coverup"))
					{
						parentStateMachine.ReceiveMessage("CoverupSelect");
					}
					break;
				case 9: // Spawners
					if(data.generator.palette.SeparateMeshListExists("spawner"))
					{
						parentStateMachine.ReceiveMessage("SpawnerSelect");
					}
					break;
				case 10: // Colliders
					if(data.generator.palette.SeparateMeshListExists("collider"))
					{
						parentStateMachine.ReceiveMessage("CollidersSelect");
					}
					break;
			}
			data.previouslySelectedCategory = data.currentlySelectedCategory;
		}
		CameraControls();
	}

	protected void CameraControls()
	{
		// Input.mousePosition is in screen pixels, the same space as gameWindow.
		if(gameWindow.Contains(Input.mousePosition))
		{
			if(Input.GetAxis("Mouse ScrollWheel") != 0f)
			{
				if(Input.GetAxis("Mouse ScrollWheel") > 0f)
				{
					// Holding Shift zooms in steps of 0.8 instead of 0.2. The size is clamped to
					// 0.2–20, so 0.5 zoomed in with Shift gives -0.3, which is clamped to 0.2.
					Camera.main.orthographicSize = !Input.GetKey(KeyCode.LeftShift) ? Camera.main.orthographicSize - 0.2f : Camera.main.orthographicSize - 0.8f;
					Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, 0.2f, 20f);
				}
				else if(Input.GetAxis("Mouse ScrollWheel") < 0f)
				{
					Camera.main.orthographicSize = !Input.GetKey(KeyCode.LeftShift) ? Camera.main.orthographicSize + 0.2f : Camera.main.orthographicSize + 0.8f;
					Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, 0.2f, 20f);
				}
			}

			// Middle-button drag records the press point, then moves the camera against the mouse
			// delta on each held frame.
			if(Input.GetMouseButtonDown(2))
			{
				startMousePosition = Input.mousePosition;
			}
			else if(Input.GetMouseButton(2))
			{
				float scrollSpeed = !Input.GetKey(KeyCode.LeftShift) ? 0.025f : 0.1f;
				// The delta is negated so the view follows the cursor. For example, a 40-pixel
				// move right translates the camera by -1 on local x (40 × 0.025).
				Vector3 t = -1f * (Input.mousePosition - startMousePosition);
				Camera.main.transform.Translate(t * scrollSpeed);
				// Re-basing on the current position makes each frame's move incremental rather
				// than cumulative.
				startMousePosition = Input.mousePosition;
			}
		}
	}

	protected void DisplayGUI()
	{
		DisplayModeSelectionGUI();
		DisplayLevelOptionsGUI();
		DisplayViewOptionsGUI();
		DisplayClearingOptionsGUI();
		DisplayResizeOptionsGUI();
	}

	// Displays tile mode and mesh mode buttons
	protected void DisplayModeSelectionGUI()
	{
		if(guiEnabled)
		{
			// The grid only writes the chosen index; DoAction reacts to the change on its next
			// call.
			data.currentlySelectedCategory = GUI.SelectionGrid(new Rect(Screen.width - (Screen.width/4), 0f, Screen.width/8, Screen.height/4), data.currentlySelectedCategory, categoryTypes, 1);
		}
	}

	// Displays options involving the level as a whole (back, save, load, etc...)
	protected void DisplayLevelOptionsGUI()
	{
		if(guiEnabled)
		{
			// Screen.height/16 is integer division before it becomes a float, so a 1000-pixel
			// screen gives segments of 62.
			float ySegment = Screen.height/16;
			if(GUI.Button(new Rect(0f, 0f, Screen.width/8, ySegment), "Back"))
			{
				// Tiles and meshes are destroyed before leaving so they do not stay in the scene.
				CleanupStage();
				parentStateMachine.ReceiveMessage("Back");
			}
			if(GUI.Button(new Rect(0f, ySegment * 1f, Screen.width/8, ySegment), "Load Palette"))
			{
				parentStateMachine.ReceiveMessage("LoadPalette");
			}
			if(GUI.Button(new Rect(0f, ySegment * 2f, Screen.width/8, ySegment), "Edit Module"))
			{
				parentStateMachine.ReceiveMessage("EditModule");
			}
			if(GUI.Button(new Rect(0f, ySegment * 3f, Screen.width/8, ySegment), "Remove Module"))
			{
				parentStateMachine.ReceiveMessage("RemoveModule");
			}
			if(GUI.Button(new Rect(0f, ySegment * 4f, Screen.width/8, ySegment), "Save"))
			{
				parentStateMachine.ReceiveMessage("Save");
			}
		}
	}

	// Displays options that affect the level editor window only
	protected void DisplayViewOptionsGUI()
	{
		if(guiEnabled)
		{
			if(data.simulatedTiles == null || data.simulatedTiles.Count == 0)
			{
				if(GUI.Button(new Rect(0f, (Screen.height/16) * 11, Screen.width/8, Screen.height/16), "Simulate"))
				{
					data.simulating = true;
					// Background tiles are added to the same list so "Unsimulate" destroys both
					// sets together.
					data.simulatedTiles = data.generator.SmoothLevel(true);
					List<GameObject> backgroundTiles = data.generator.BuildBackground();
					foreach(GameObject g in backgroundTiles)
					{
						data.simulatedTiles.Add(g);
					}
				}
			}
			else
			{
				if(GUI.Button(new Rect(0f, (Screen.height/16) * 11, Screen.width/8, Screen.height/16), "Unsimulate"))
				{
					data.simulating = false;
					foreach(GameObject g in data.simulatedTiles)
					{
						GameObject.Destroy(g);
					}
					data.simulatedTiles = null;
				}
			}
			
			// Visibility is read from tile [0,0] alone, which ToggleGridVisibility keeps in step
			// with every other tile.
			if(data.gridTiles[0, 0].GetComponent<Renderer>().enabled)
			{
				if(GUI.Button(new Rect(0f, (Screen.height/16) * 12, Screen.width/8, Screen.height/16), "Hide grid"))
				{
					ToggleGridVisibility(false);
				}
			}
			else
			{
				if(GUI.Button(new Rect(0f, (Screen.height/16) * 12, Screen.width/8, Screen.height/16), "Show grid"))
				{
					ToggleGridVisibility(true);
				}
			}
			
			if(GUI.Button(new Rect(0f, (Screen.height/16) * 13, Screen.width/8, Screen.height/16), "Center Camera"))
			{
				// This puts the camera at (0, 0, -20) and leaves zoom unchanged.
				Camera.main.transform.position = Vector3.forward * -20;
			}
		}
	}

	// Displays options involving clearing tiles or meshes
	protected void DisplayClearingOptionsGUI()
	{
		if(guiEnabled)
		{
			float ySegment = Screen.height/16;
			float xSegment = Screen.width/8;
			if(GUI.Button(new Rect(0f, (Screen.height - ySegment * 1), xSegment, ySegment), "Clear Options"))
			{
				// The button toggles the "Tiles" and "Meshes" buttons, which appear as half-size
				// buttons to its right; either one hides them again after acting.
				clearButtonsVisible = !clearButtonsVisible;
			}

			if(clearButtonsVisible)
			{
				if(GUI.Button(new Rect(xSegment * 1f, Screen.height - ySegment * 0.5f, xSegment/2f, ySegment/2f), "Tiles"))
				{
					DestroyTiles();
					clearButtonsVisible = false;
				}
				if(GUI.Button(new Rect(xSegment * 1.5f, Screen.height - ySegment * 0.5f, xSegment/2f, ySegment/2f), "Meshes"))
				{
					DestroyMeshes();
					clearButtonsVisible = false;
				}
			}
		}
	}

	// Displays options involving resizing the current level
	protected void DisplayResizeOptionsGUI()
	{
		// Resizing is only offered when the list type is StaticLevelList.
		if(guiEnabled && data.listType == EditorSharedData.ListType.StaticLevelList)
		{
			float ySegment = Screen.height/32;
			float xSegment = Screen.width/8;
			GUI.Label(new Rect(0f, ySegment * 12, xSegment, ySegment * 1.25f), "X/Y");
			xString = GUI.TextField(new Rect(0f, ySegment * 13, xSegment/2f, ySegment * 1.25f), xString);
			yString = GUI.TextField(new Rect(xSegment/2f, ySegment * 13, xSegment/2f, ySegment * 1.25f), yString);
			if(GUI.Button(new Rect(0f, ySegment * 14.25f, xSegment, ySegment * 2f), "Resize"))
			{
				int prevX = data.widthOfGrid;
				int prevY = data.heightOfGrid;

				int newX;
				// Unparsable or non-positive input keeps that dimension as before, so only the valid axis changes.
				if(int.TryParse(xString, out newX) && newX > 0)
				{
					data.widthOfGrid = newX;
				}
				int newY;
				if(int.TryParse(yString, out newY) && newY > 0)
				{
					data.heightOfGrid = newY;
				}

				// These count only added columns and rows; a shrink clamps them to 0.
				int xDif = Mathf.Clamp(data.widthOfGrid - prevX, 0, int.MaxValue);
				int yDif = Mathf.Clamp(data.heightOfGrid - prevY, 0, int.MaxValue);

				string tempNewGridString = string.Empty;
				string tempNewModuleString = string.Empty;
				
				// Clean up old tiles
				foreach(GameObject g in data.gridTiles)
				{
					GameObject.Destroy(g);
				}
				
				// We're scaling up
				if(data.heightOfGrid > prevY)
				{
					// Old rows are read at h × prevX + w, because currentModule still has the old
					// width. For example, growing 3×2 to 4×3 copies each 3-character row plus one
					// "0", then adds a row of four "0"s, giving 12 characters.
					for(int h = 0; h < prevY; h++)
					{
						if(data.widthOfGrid > prevX)
						{
							for(int w = 0; w < prevX; w++)
							{
								// Each cell of the new grid gets a "G" in the grid string, which
								// lays out the background grid tiles.
								tempNewGridString += "G";
								tempNewModuleString += data.currentModule[(h * prevX) + w];
							}
							for(int wDif = 0; wDif < xDif; wDif++)
							{
								tempNewGridString += "G";
								tempNewModuleString += "0";
							}
						}
						else
						{
							// When the grid gets narrower, only the first widthOfGrid characters
							// of each old row are kept.
							for(int w = 0; w < data.widthOfGrid; w++)
							{
								tempNewGridString += "G";
								tempNewModuleString += data.currentModule[(h * prevX) + w];
							}
						}
					}
					
					for(int hDif = 0; hDif < yDif; hDif++)
					{
						for(int w = 0; w < data.widthOfGrid; w++)
						{
							tempNewGridString += "G";
							tempNewModuleString += "0";
						}
					}
				}
				// We're scaling down
				else
				{
					for(int h = 0; h < data.heightOfGrid; h++)
					{
						if(data.widthOfGrid > prevX)
						{
							for(int w = 0; w < prevX; w++)
							{
								tempNewGridString += "G";
								tempNewModuleString += data.currentModule[(h * prevX) + w];
							}
							for(int wDif = 0; wDif < xDif; wDif++)
							{
								tempNewGridString += "G";
								tempNewModuleString += "0";
							}
						}
						else
						{
							for(int w = 0; w < data.widthOfGrid; w++)
							{
								tempNewGridString += "G";
								tempNewModuleString += data.currentModule[(h * prevX) + w];
							}
						}
					}
				}
				
				
				// The old level is cleared before the grid and module are rebuilt at the new size,
				// and LoadTiles records the new module string.
				data.generator.ClearCurrentLevel();
				data.gridTiles = data.generator.GenerateSingleRoomFromString(tempNewGridString, 0, 0, data.widthOfGrid, data.heightOfGrid);
				LoadTiles(tempNewModuleString);
				foreach(GameObject g in data.gridTiles)
				{
					Collider2D[] colliders = g.GetComponents<Collider2D>();
					foreach(Collider2D collider in colliders)
					{
						// Grid tile colliders are enabled only in the Tiles category (0).
						if(data.currentlySelectedCategory == 0)
						{
							collider.enabled = true;
						}
						else
						{
							collider.enabled = false;
						}
					}
				}

				// Destroy old background tiles
				if(data.simulatedTiles != null)
				{
					foreach(GameObject g in data.simulatedTiles)
					{
						GameObject.Destroy(g);
					}
					data.simulatedTiles = null;
				}
			}
		}
	}

	protected void ToggleGridVisibility(bool isVisible)
	{
		// The loops use widthOfGrid and heightOfGrid, so gridTiles must already have those
		// dimensions.
		if(data.gridTiles == null)
		{
			return;
		}
		
		for(int h = 0; h < data.heightOfGrid; h++)
		{
			for(int w = 0; w < data.widthOfGrid; w++)
			{
				data.gridTiles[w, h].GetComponent<Renderer>().enabled = isVisible;
			}
		}
	}

	/// <summary>
	/// This fills the grid with "0", one per grid tile (gridTiles.Length), then reloads it. The
	/// grid tiles themselves are kept.
	/// </summary>
	private void DestroyTiles()
	{
		string emptyModule = string.Empty;
		for(int w = 0; w < data.gridTiles.Length; w++)
		{
			emptyModule += "0";
		}
		data.generator.ClearCurrentLevel();
		data.generator.LoadModuleFromString(emptyModule, 0, 0, data.widthOfGrid, data.heightOfGrid);
		data.currentModule = emptyModule;
	}

	private void DestroyMeshes()
	{
		foreach(GameObject g in data.meshes)
		{
			GameObject.Destroy(g);
		}
		// Clearing the list after destroying its objects drops references to the destroyed meshes.
		data.meshes.Clear();
	}

	// Cleanup the current level
	private void CleanupStage()
	{
		foreach(GameObject g in data.gridTiles)
		{
			GameObject.Destroy(g);
		}
		foreach(GameObject g in data.meshes)
		{
			GameObject.Destroy(g);
		}
		data.generator.ClearCurrentLevel();
	}

	/// <summary>
	/// This loads the module through the generator and disables every 2D and 3D collider on each
	/// loaded tile. It then stores the string as currentModule, which the next resize reads row by
	/// row.
	/// </summary>
	private void LoadTiles(string aNewModuleString)
	{
		GameObject[,] loadedTiles = data.generator.LoadModuleFromString(aNewModuleString, 0, 0, data.widthOfGrid, data.heightOfGrid);
		for(int y = 0; y < data.heightOfGrid; y++)
		{
			for(int x = 0; x < data.widthOfGrid; x++)
			{
				if(loadedTiles[x,y] != null)
				{
					Collider2D[] colliders2D = loadedTiles[x,y].GetComponents<Collider2D>();
					if(colliders2D != null)
					{
						foreach(Collider2D collider in colliders2D)
						{
							collider.enabled = false;
						}
					}

					Collider[] colliders = loadedTiles[x,y].GetComponents<Collider>();
					if(colliders != null)
					{
						foreach(Collider collider in colliders)
						{
							collider.enabled = false;
						}
					}
				}
			}
		}
		data.currentModule = aNewModuleString;
	}

	public override void DoDisable()
	{
	}
}
