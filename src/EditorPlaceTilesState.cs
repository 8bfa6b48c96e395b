using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Editor state for painting tiles: left mouse paints the selected tile, right mouse erases, and a
/// side panel of buttons picks the tile character.
/// </summary>
public class EditorPlaceTilesState : EditorPlaceBase
{
	private float meshScrollbarValue;

	/// <summary>
	/// Starts on '1', which is the character given to the dirt button in BuildAllTileButtons.
	/// </summary>
	private char currentSelectedTile = '1';

	private TileButtonData[] allTileButtons;

	public EditorPlaceTilesState ()
	{
	}

	public override void DoEnable ()
	{
		guiEnabled = true;

		data.currentlySelectedCategory = 0;

		if (data.generator.palette == null) {
			// BuildAllTileButtons reads the generator palette, so a palette has to be loaded
			// before it runs.
			LoadFirstPalette ();
		}

		BuildAllTileButtons ();

		//Tile world colliders are disabled so mouse input wouldn't interfere with most UI
		ToggleTileColliders (true);
	}

	public override void DoAction ()
	{
		base.DoAction ();

		// A nonzero hot control means an IMGUI control is being dragged or pressed, so clicks on
		// the side panel do not also paint the grid underneath.
		if (GUIUtility.hotControl != 0) {
			return;
		}

		if (Input.GetMouseButton (0)) {
			Ray mouseRay = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast (mouseRay.origin, mouseRay.direction, 100);
			if (hit.collider != null) {
				//If the collider hit was not null, we hit something in the world
				GameObject hitGameObject = hit.transform.gameObject;

				//Get the contacted collider as a tileset index
				float xPos = hitGameObject.transform.position.x / data.generator.GetPaletteInUse.tileSizeX;
				// World y grows upward while grid rows grow downward, so the y position is negated
				// to get a row index.
				float yPos = -(hitGameObject.transform.position.y / data.generator.GetPaletteInUse.tileSizeY);

				//If created a blank value, ignore and return to an empty state
				if ((int)xPos < 0 || (int)yPos < 0 || (int)xPos >= data.generator.GetWidthOfModules || (int)yPos >= data.generator.GetHeightOfModules) {
					// The bound checks use >= rather than >, so an index equal to the width or
					// height is rejected by this check.
					return;
				}

				//Set the contacted tile to the tile we have selected
				GameObject tileSet = data.generator.SetSpecificTile (currentSelectedTile, (int)xPos, (int)yPos, true);

				//The only tiles we want to use cringe physics collision on is default dirt tiles, so we must disable the other tiles colliders
				Collider2D[] tileColliders = tileSet.GetComponents<Collider2D> ();
				// Painting runs while tile colliders are enabled for this state, so the new tile's
				// colliders are switched off here to match DoDisable.
				foreach (Collider2D collider in tileColliders) {
					collider.enabled = false;
				}

				//Update our currentModule string to take into account the new tile placements
				char putCharacter = currentSelectedTile;

				// The module string is row-major, so the index is row * width + column. For
				// example, with a width of 10, column 3 of row 2 is index 23. Remove then Insert
				// replaces exactly one character there.
				data.currentModule = data.currentModule.Remove ((int)yPos * (data.generator.GetWidthOfModules) + (int)xPos, 1);

				data.currentModule = data.currentModule.Insert ((int)yPos * (data.generator.GetWidthOfModules) + (int)xPos, putCharacter.ToString ());
			}
		}
		// This is a separate check rather than an else branch, so holding both buttons paints and
		// then erases the same cell in one frame.
		if (Input.GetMouseButton (1)) {
			//If we are holding the right mouse button, erase the existing tile 
			Ray mouseRay = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast (mouseRay.origin, mouseRay.direction, 100);
			if (hit.collider != null) {
				//If the collider hit was not null, we hit something in the world
				GameObject hitGameObject = hit.transform.gameObject;

				//Get the contacted collider as a tileset index
				float xPos = hitGameObject.transform.position.x / data.generator.GetPaletteInUse.tileSizeX;
				float yPos = -(hitGameObject.transform.position.y / data.generator.GetPaletteInUse.tileSizeY);

				//If created a blank value, ignore and return to an empty state
				if ((int)xPos < 0 || (int)yPos < 0 || (int)xPos >= data.generator.GetWidthOfModules || (int)yPos >= data.generator.GetHeightOfModules) {
					return;
				}

				//Set the contacted tile to the single tile id for no tile
				data.generator.SetSpecificTile ('0', (int)xPos, (int)yPos, true);

				// Same row-major index as painting. '0' is the empty-tile character that
				// SetSpecificTile receives above.
				data.currentModule = data.currentModule.Remove ((int)yPos * (data.generator.GetWidthOfModules) + (int)xPos, 1);

				data.currentModule = data.currentModule.Insert ((int)yPos * (data.generator.GetWidthOfModules) + (int)xPos, "0");
			}
		}
	}

	public override void DoDisable ()
	{
		guiEnabled = false;

		ToggleTileColliders (false);
	}

	void OnGUI ()
	{
		DisplayGUI ();

		if (guiEnabled) {
			selectionGridStyle = GUI.skin.button;
			// GUI.skin.button is returned by reference, so clearing the margin here changes the
			// shared skin's button style too.
			selectionGridStyle.margin = new RectOffset ();
			//The Vertical Scroll bar that rest on top of our mesh selection buttons
			meshScrollbarValue = GUI.VerticalScrollbar (new Rect (Screen.width - Screen.width / 64, 0, Screen.width / 64, Screen.height), meshScrollbarValue, 1, 0, (Screen.height / 8) * allTileButtons.Length - Screen.height);

			//Mesh text buttons to the right of the screen
			float meshButtonWidth = Screen.width / 8;
			// Each tile button is one eighth of the screen tall, which is why the scroll range is
			// (height/8) * count - height.
			float meshButtonHeight = Screen.height / 8;
			for (int i = 0; i < allTileButtons.Length; i++) {
				if (GUI.Button (new Rect (Screen.width - (meshButtonWidth), meshButtonHeight * i - meshScrollbarValue, meshButtonWidth - Screen.width / 64, meshButtonHeight), allTileButtons [i].tex)) {
					// Only the character is stored, so the button name and texture don't matter
					// for painting.
					currentSelectedTile = allTileButtons [i].value;
				}
				GUI.Label (new Rect (Screen.width - (meshButtonWidth), meshButtonHeight * i - meshScrollbarValue, meshButtonWidth - Screen.width / 64, meshButtonHeight), allTileButtons [i].name);
			}

			if (GUI.Button (new Rect (Screen.width - Screen.width / 4, (Screen.height / 16) * 6, Screen.width / 8, Screen.height / 16), "Fill grid")) {
				string levelString = string.Empty;
				for (int i = 0; i < data.gridTiles.Length; i++) {
					// The string length equals the number of grid cells, so it is one '1' (dirt)
					// per cell.
					levelString += '1';
				}

				// The level is cleared first so the loaded module replaces the current tiles
				// rather than being added to them.
				data.generator.ClearCurrentLevel ();
				data.generator.LoadModuleFromString (levelString, 0, 0, data.widthOfGrid, data.heightOfGrid);

				// This keeps the module string matching what is on screen after the fill.
				data.currentModule = levelString;
			}

			if (GUI.Button (new Rect (Screen.width - Screen.width / 4, Screen.height - (meshButtonHeight / 2.0f), meshButtonWidth, meshButtonHeight / 2.0f), "Set Values")) {
				parentStateMachine.ReceiveMessage ("SetValues");
			}
		}
	}

	private void LoadFirstPalette ()
	{
		string paletteFile = "Palettes/";
		GameObject[] palettesInFolder = Resources.LoadAll<GameObject> (paletteFile);
		// If there is no palette prefab in Resources/Palettes, the method returns, the palette
		// stays null, and BuildAllTileButtons would then fail on it.
		if (palettesInFolder.Length == 0 || palettesInFolder [0] == null) {
			return;
		}
		LevelPalette firstPallete = palettesInFolder [0].GetComponent<LevelPalette> ();

		data.generator.LoadLevelPalette (firstPallete);
	}

	/// <summary>
	/// Builds all tile button data
	/// </summary>
	private void BuildAllTileButtons ()
	{
		List<TileButtonData> buttonDatas = new List<TileButtonData> ();
		LevelPalette pal = data.generator.palette;

		// The character given to each button is what gets written into the module string, so it
		// must match the characters the generator reads. Changing one breaks saved modules.
		buttonDatas.Add (new TileButtonData ("Dirt", pal.groundTile.GetComponent<EditorTileIcon> ().icon.texture, '1'));
		buttonDatas.Add (new TileButtonData (pal.collisionlessTile.name, pal.collisionlessTile.GetComponent<EditorTileIcon> ().icon.texture, '#'));
		buttonDatas.Add (new TileButtonData (pal.blankTile.name, pal.blankTile.GetComponent<EditorTileIcon> ().icon.texture, 'B'));
		//obstacle marker
		buttonDatas.Add (new TileButtonData ("Obstacle", pal.obstacleMarkerTile.GetComponent<EditorTileIcon> ().icon.texture, 'S'));
		buttonDatas.Add (new TileButtonData (pal.liquidHazardTopTile.name, pal.liquidHazardTopTile.GetComponent<EditorTileIcon> ().icon.texture, 'A'));
		buttonDatas.Add (new TileButtonData (pal.specialCornerLeft.name, pal.specialCornerLeft.GetComponent<EditorTileIcon> ().icon.texture, 'F'));
		buttonDatas.Add (new TileButtonData (pal.specialCornerRight.name, pal.specialCornerRight.GetComponent<EditorTileIcon> ().icon.texture, 'C'));
		buttonDatas.Add (new TileButtonData (pal.spikesFloor.name, pal.spikesFloor.GetComponent<EditorTileIcon> ().icon.texture, 'Y'));
		buttonDatas.Add (new TileButtonData (pal.spikesWallLeft.name, pal.spikesWallLeft.GetComponent<EditorTileIcon> ().icon.texture, 'U'));
		buttonDatas.Add (new TileButtonData (pal.spikesWallRight.name, pal.spikesWallRight.GetComponent<EditorTileIcon> ().icon.texture, 'I'));
		buttonDatas.Add (new TileButtonData (pal.spikesCeiling.name, pal.spikesCeiling.GetComponent<EditorTileIcon> ().icon.texture, 'H'));
		buttonDatas.Add (new TileButtonData (pal.enterTile.name, pal.enterTile.GetComponent<EditorTileIcon> ().icon.texture, 'T'));
		buttonDatas.Add (new TileButtonData (pal.exitTile.name, pal.exitTile.GetComponent<EditorTileIcon> ().icon.texture, 'X'));
		buttonDatas.Add (new TileButtonData (pal.relicEnter.name, pal.relicEnter.GetComponent<EditorTileIcon> ().icon.texture, 'R'));
		buttonDatas.Add (new TileButtonData (pal.relicExit.name, pal.relicExit.GetComponent<EditorTileIcon> ().icon.texture, 'E'));
		// Only the first element of the destructible arrays gets a button. Those arrays must not
		// be empty.
		buttonDatas.Add (new TileButtonData (pal.destructibleSpawners [0].name, pal.destructibleSpawners [0].GetComponent<EditorTileIcon> ().icon.texture, 'Q'));
		buttonDatas.Add (new TileButtonData (pal.liquidHazardFullTile.name, pal.liquidHazardFullTile.GetComponent<EditorTileIcon> ().icon.texture, 'P'));
		buttonDatas.Add (new TileButtonData (pal.destructibleDirtTile [0].name, pal.destructibleDirtTile [0].GetComponent<EditorTileIcon> ().icon.texture, '2'));
		buttonDatas.Add (new TileButtonData (pal.crusherSpawner.name, pal.crusherSpawner.GetComponent<EditorTileIcon> ().icon.texture, 'c'));
		buttonDatas.Add (new TileButtonData (pal.crawlerSpawner.name, pal.crawlerSpawner.GetComponent<EditorTileIcon> ().icon.texture, 'W'));
		buttonDatas.Add (new TileButtonData (pal.hardEdge.name, pal.hardEdge.GetComponent<EditorTileIcon> ().icon.texture, '3'));
		buttonDatas.Add (new TileButtonData (pal.harvesterSpawner.name, pal.harvesterSpawner.GetComponent<EditorTileIcon> ().icon.texture, 'h'));
		buttonDatas.Add (new TileButtonData (pal.scorcherSpawner.name, pal.scorcherSpawner.GetComponent<EditorTileIcon> ().icon.texture, 's'));
		buttonDatas.Add (new TileButtonData (pal.eliteDroneSpawner.name, pal.eliteDroneSpawner.GetComponent<EditorTileIcon> ().icon.texture, 'M'));
		buttonDatas.Add (new TileButtonData (pal.caretakerSpawner.name, pal.caretakerSpawner.GetComponent<EditorTileIcon> ().icon.texture, 't'));
		buttonDatas.Add (new TileButtonData (pal.bombardierSpawner.name, pal.bombardierSpawner.GetComponent<EditorTileIcon> ().icon.texture, 'b'));
		buttonDatas.Add (new TileButtonData (pal.lurkerSpawner.name, pal.lurkerSpawner.GetComponent<EditorTileIcon> ().icon.texture, 'j'));
		buttonDatas.Add (new TileButtonData (pal.queenSpawner.name, pal.queenSpawner.GetComponent<EditorTileIcon> ().icon.texture, 'q'));

		allTileButtons = buttonDatas.ToArray ();
	}

	private void ToggleTileColliders (bool aValue)
	{
		GameObject[,] tiles = data.gridTiles;
		GameObject tileGridPos;
		Collider2D[] tileColliders;
		// The grid is indexed [row, column], so dimension 0 is the height.
		for (int y = 0, yMax = tiles.GetLength (0); y < yMax; ++y) {
			for (int x = 0, xMax = tiles.GetLength (1); x < xMax; ++x) {
				tileGridPos = tiles [y, x];
				// Every cell must hold a GameObject. A null entry would throw here.
				tileColliders = tileGridPos.GetComponents<Collider2D> ();

				foreach (Collider2D collider in tileColliders) {
					collider.enabled = aValue;
				}
			}
		}
	}

	struct TileButtonData
	{
		public string name;
		public Texture tex;
		public char value;

		public TileButtonData (string aName, Texture aTex, char aValue)
		{
			name = aName;
			tex = aTex;
			value = aValue;
		}
	}
}
