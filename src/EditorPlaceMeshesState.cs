/*
 * Runs an editor mode for placing, moving and removing 2D prefab instances in a level. DoEnable
 * fills allMeshButtons through the overridable SetupMeshButtons, and OnGUI draws them as a
 * scrolling column; clicking one spawns the palette prefab, holds it and adds it to data.meshes.
 * In DoAction, a left click picks the object under the cursor (its colliders are turned off while
 * held), and the next left click drops it. While an object is held, it follows the cursor
 * according to the transformation mode and snap setting, and key presses delete, copy, mirror it
 * or switch mode.
 */
using UnityEngine;

public class EditorPlaceMeshesState : EditorPlaceBase {

	/// <summary>
	/// The order matters: index 0, 1 and 2 select the free, tile and half-tile branches of the
	/// translate code in DoAction.
	/// </summary>
	private string[] snapOptions = {"None", "Low Precision", "High Precision"};
	
	/// <summary>
	/// The order must match TransformationMode, because OnGUI casts the selected index straight to
	/// that enum.
	/// </summary>
	private string[] transitionOptions = {"Translation (w)", "Rotation (e)", "Scale (r)", "Nudge (n)"};
	
	private float meshScrollbarValue;
	/// <summary>
	/// Snapshot taken only when a left click picks an object up; the W, E and R keys restore parts
	/// of it, so for spawned or copied objects they restore whatever the last pick-up stored.
	/// </summary>
	private Vector3 prevMeshTransform;
	private Vector3 prevMeshRotation;
	private Vector3 prevMeshScale;

	private enum TransformationMode { translate, rotate, scale, nudge };
	private TransformationMode currentTransformationMode;

	private int snapOptionSelection;

	/// <summary>
	/// Keeps the grab point under the cursor during free translation; the snapped modes ignore it.
	/// </summary>
	protected Vector2 mouseOffset;

	private struct MeshButtonData
	{
		public string name;
		public Texture tex;
		/// <summary>
		/// Set to the object's index in the category list.
		/// </summary>
		public int objNum;
		
		public MeshButtonData(string aName, Texture aTex, int aObjNum)
		{
			name = aName;
			tex = aTex;
			objNum = aObjNum;
		}
	}	
	
	private MeshButtonData[] allMeshButtons;
	
	override public void Initialize()
	{
		base.Initialize();
		
		mouseOffset = Vector2.zero;
	}

	override public void DoEnable()
	{
		guiEnabled = true;
		
		// Subclasses call this first and then overwrite the category.
		data.currentlySelectedCategory = 1;
		
		SetupMeshButtons();
	}
	
	override public void DoAction()
	{
		base.DoAction();
		
		// Zero means no IMGUI control is active, so clicks on the editor panel neither pick nor
		// delete scene objects.
		if(GUIUtility.hotControl == 0)
		{
			//first mouse button down
			if(Input.GetMouseButtonDown(0))
			{
				//reenable the collider
				if(currentTransformationMode == TransformationMode.nudge && currentSelectedMesh != null)
				{
					Collider2D[] colliderComps = currentSelectedMesh.GetComponents<Collider2D>();
					foreach(Collider2D c in colliderComps)
					{
						c.enabled = true;
					}
					
					// Clearing the held object lets the null check below run in the same click, so
					// in nudge mode one click drops the object and picks whatever is under the
					// cursor.
					currentSelectedMesh = null;
				}
				
				if(currentSelectedMesh == null)
				{
					Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit2D rayHit2D = Physics2D.Raycast(mouseRay.origin, mouseRay.direction, 100f);
					if(rayHit2D.collider != null) 
					{			
						currentSelectedMesh = rayHit2D.collider.gameObject;
						
						// Example: object at (2,3) hit at (2.5,3.25) gives an offset of
						// (-0.5,-0.25), which is added back to the cursor each translate step.
						mouseOffset.x = currentSelectedMesh.transform.position.x - rayHit2D.point.x;
						mouseOffset.y = currentSelectedMesh.transform.position.y - rayHit2D.point.y;
						
						//disable the collider so it doesn't get in the way
						Collider2D[] colliderComp = currentSelectedMesh.GetComponents<Collider2D>();
						foreach(Collider2D c in colliderComp)
						{
							c.enabled = false;
						}
						
						prevMeshTransform = currentSelectedMesh.transform.position;
						prevMeshRotation = currentSelectedMesh.transform.eulerAngles;
						prevMeshScale = currentSelectedMesh.transform.localScale;
					}
				}
				else
				{
					//reenable the collider
					Collider2D[] colliderComps = currentSelectedMesh.GetComponents<Collider2D>();
					foreach(Collider2D c in colliderComps)
					{
						c.enabled = true;
					}
					
					// A second click drops the object where it last moved and re-enables its
					// colliders so it can be picked again.
					currentSelectedMesh = null;
				}
			}
			
			//right mouse button down
			if(Input.GetMouseButtonDown(1))
			{
				Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit2D rayHit2D = Physics2D.Raycast(mouseRay.origin, mouseRay.direction, 100f);
				// Deletes any object under the cursor, held or not.
				if(rayHit2D.collider != null) 
				{			
					GameObject hitMesh = rayHit2D.collider.gameObject;
					
					// Removing it from data.meshes before destroying it keeps the list free of
					// destroyed objects.
					data.meshes.Remove(hitMesh);
					
					Destroy(hitMesh);
					
					// A held object picked by left click has its colliders off and is not hit
					// here; this check covers a held object with active colliders, such as one
					// just spawned from a button.
					if(hitMesh == currentSelectedMesh)
						currentSelectedMesh = null;
				}
			}
		}
		
		if(currentSelectedMesh != null)
		{
			//transitions
			if(currentTransformationMode == TransformationMode.translate)
			{
				Vector3 gizmoPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				if(snapOptionSelection == 0)
				{
					currentSelectedMesh.transform.position = new Vector3(gizmoPos.x + mouseOffset.x, gizmoPos.y + mouseOffset.y, 0);
				}
				else if(snapOptionSelection == 1)
				{
					// Tile snapping, for example with a tile size of 1 and a cursor at (2.4,2.4):
					// 2.4 rounds to 2, giving 2, then x drops half a tile and y gains half a tile,
					// giving (1.5,2.5).
					int xTilePos = Mathf.RoundToInt(gizmoPos.x / data.generator.palette.tileSizeX);
					int yTilePos = Mathf.RoundToInt(gizmoPos.y / data.generator.palette.tileSizeY);
					
					float xPos = xTilePos * data.generator.palette.tileSizeX;
					float yPos = yTilePos * data.generator.palette.tileSizeY;
					
					xPos -= data.generator.palette.tileSizeX / 2.0f;
					yPos += data.generator.palette.tileSizeY / 2.0f;
					
					currentSelectedMesh.transform.position = new Vector3(xPos, yPos, 0);
				}
				else if(snapOptionSelection == 2)
				{
					// Half-tile snapping with the same example: 2.4 doubled is 4.8, which rounds
					// to 5, and 5 times 1 over 2 is 2.5; after the half-tile shift the position is
					// (2,3).
					float xTilePos = Mathf.RoundToInt((gizmoPos.x * 2) / data.generator.palette.tileSizeX);
					float yTilePos = Mathf.RoundToInt((gizmoPos.y * 2) / data.generator.palette.tileSizeY);
					
					float xPos = (xTilePos * data.generator.palette.tileSizeX) / 2.0f;
					float yPos = (yTilePos * data.generator.palette.tileSizeY) / 2.0f;
					
					xPos -= data.generator.palette.tileSizeX / 2.0f;
					yPos += data.generator.palette.tileSizeY / 2.0f;
					
					currentSelectedMesh.transform.position = new Vector3(xPos, yPos, 0);
				}
			}
			else if(currentTransformationMode == TransformationMode.rotate)
			{
				Vector3 gizmoPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				Vector3 objectPos = currentSelectedMesh.transform.position;
				
				float xDif = gizmoPos.x - objectPos.x;
				float yDif = gizmoPos.y - objectPos.y;
				float radAngle = Mathf.Atan2(yDif, xDif);
				float degreeAngle = radAngle*180/Mathf.PI;
				// Adding 90 degrees to the angle toward the cursor makes the object's up axis face
				// the cursor before the quarter-turn snap below.
				currentSelectedMesh.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, degreeAngle + 90f));
				
				float zEuler = currentSelectedMesh.transform.eulerAngles.z;
				
				// eulerAngles.z lies in [0,360), and each range snaps down to the quarter turn
				// below it. For example, a cursor straight to the right gives 0+90 = 90, which is
				// not above 90, so it becomes 0; a cursor straight up gives 180, which becomes 90.
				if(zEuler > 270)
					zEuler = 270;
				else if(zEuler > 180)
					zEuler = 180;
				else if(zEuler > 90)
					zEuler = 90;
				else if(zEuler > 0)
					zEuler = 00;
				
				currentSelectedMesh.transform.eulerAngles = Vector3.forward * zEuler;
			}
			else if(currentTransformationMode == TransformationMode.scale)
			{
				Vector3 gizmoPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

				// Uniform scale equals the cursor's distance from the pivot, so a cursor 2 units
				// away gives (2,2,2); this also resets any mirroring from the T key.
				currentSelectedMesh.transform.localScale = Vector3.one * Vector3.Distance(new Vector3(gizmoPos.x, gizmoPos.y, 0), currentSelectedMesh.transform.position);
			}
			//nudging
			else if(currentTransformationMode == TransformationMode.nudge)
			{
				//arrow keys
				if(Input.GetKeyDown(KeyCode.LeftArrow))
				{
					// Each arrow press moves the object 0.05 world units, and the else-if chain
					// handles only one arrow per call.
					Vector3 moveVector = currentSelectedMesh.transform.position;
					moveVector.x -= 0.05f;
					currentSelectedMesh.transform.position = moveVector;
				}
				else if(Input.GetKeyDown(KeyCode.UpArrow))
				{
					Vector3 moveVector = currentSelectedMesh.transform.position;
					moveVector.y += 0.05f;
					currentSelectedMesh.transform.position = moveVector;
				}
				else if(Input.GetKeyDown(KeyCode.RightArrow))
				{
					Vector3 moveVector = currentSelectedMesh.transform.position;
					moveVector.x += 0.05f;
					currentSelectedMesh.transform.position = moveVector;
				}
				else if(Input.GetKeyDown(KeyCode.DownArrow))
				{
					Vector3 moveVector = currentSelectedMesh.transform.position;
					moveVector.y -= 0.05f;
					currentSelectedMesh.transform.position = moveVector;
				}
			}
		}

		//deleting mesh
		if(Input.GetKeyDown(KeyCode.Delete))
		{
			if(currentSelectedMesh != null)
			{
				data.meshes.Remove(currentSelectedMesh);
				
				Destroy(currentSelectedMesh);
				
				currentSelectedMesh = null;
			}
		}
		//copy mesh
		else if(Input.GetKeyDown(KeyCode.D))
		{
			if(currentSelectedMesh != null)
			{
				// The copy loses the original's rotation, and it becomes the held object while the
				// original is released with its colliders enabled again.
				GameObject newCopy = Instantiate(currentSelectedMesh, currentSelectedMesh.transform.position, Quaternion.identity) as GameObject;
				
				Collider2D newCollider = newCopy.GetComponent<Collider2D>();
				// Gives the copy a collider so a later click can find it.
				if(newCollider == null)
				{
					newCopy.AddComponent<BoxCollider2D>();
				}
				
				// Unity appends "(Clone)" to instantiated names; cutting the name at that index
				// restores the source's name.
				int cloneId = newCopy.name.IndexOf("(Clone)");
				newCopy.name = newCopy.name.Substring(0, cloneId);
				
				foreach(Collider2D c in currentSelectedMesh.GetComponents<Collider2D>())
				{
					c.enabled = true;
				}
				
				// The copy becomes the held object and is registered in data.meshes, so it is
				// saved and deleted like any placed object.
				currentSelectedMesh = newCopy;
				data.meshes.Add(currentSelectedMesh);
			}
		}
		//flip mesh
		else if(Input.GetKeyDown(KeyCode.T))
		{
			if(currentSelectedMesh != null)
			{
				Vector3 meshScale = currentSelectedMesh.transform.localScale;
				// Negating x mirrors the object horizontally, and a second press undoes it.
				meshScale.x = -meshScale.x;			
				currentSelectedMesh.transform.localScale = meshScale;
			}
		}
		//quickchange to translation
		else if(Input.GetKeyDown(KeyCode.W))
		{
			currentTransformationMode = TransformationMode.translate;

			if(currentSelectedMesh != null)
			{
				// Entering translate mode discards rotation and scale changes made since pick-up
				// but keeps the current position.
				currentSelectedMesh.transform.eulerAngles = prevMeshRotation;
				currentSelectedMesh.transform.localScale = prevMeshScale;
			}
		}
		//quickchange to rotation
		else if(Input.GetKeyDown(KeyCode.E))
		{
			currentTransformationMode = TransformationMode.rotate;

			if(currentSelectedMesh != null)
			{
				// Entering rotate mode puts position and rotation back to the snapshot but keeps
				// scale; R does the same for position and scale but keeps rotation, and N restores
				// nothing.
				currentSelectedMesh.transform.position = prevMeshTransform;
				currentSelectedMesh.transform.eulerAngles = prevMeshRotation;
			}
		}
		//quickchange to scale
		else if(Input.GetKeyDown(KeyCode.R))
		{
			currentTransformationMode = TransformationMode.scale;

			if(currentSelectedMesh != null)
			{
				currentSelectedMesh.transform.position = prevMeshTransform;
				currentSelectedMesh.transform.localScale = prevMeshScale;
			}
		}
		//quickchange to nudge
		else if(Input.GetKeyDown(KeyCode.N))
		{
			currentTransformationMode = TransformationMode.nudge;
		}
	}
	
	override public void DoDisable()
	{
		guiEnabled = false;
	}
	
	void OnGUI()
	{
		// The base GUI is drawn even while this state's own panel is hidden.
		DisplayGUI();
		
		if(guiEnabled)
		{			
			//scrollbar
			meshScrollbarValue = GUI.VerticalScrollbar(new Rect(Screen.width - (Screen.width / 64), 0,  Screen.width / 64, Screen.height), meshScrollbarValue, 1, 0, Screen.height / 8 * (allMeshButtons.Length) - Screen.height);
			
			//display items on screen
			float buttonWidth = Screen.width / 8;
			float buttonHeight = Screen.height / 8;
			
			for(int i = 0; i < allMeshButtons.Length; i++)
			{
				if(GUI.Button(new Rect(Screen.width - buttonWidth, (buttonHeight * i) - meshScrollbarValue, buttonWidth - (Screen.width / 64), buttonHeight), allMeshButtons[i].tex))
				{
					// Spawns when nothing is held or in nudge mode; otherwise the click does
					// nothing unless an IMGUI control is hot.
					if(GUIUtility.hotControl != 0 || currentSelectedMesh == null || currentTransformationMode == TransformationMode.nudge)
					{
						// The prefab is looked up by the button's name, not by its index.
						GameObject newlySpawnedMesh = GameObject.Instantiate(data.generator.palette.GetMeshAtElement(allMeshButtons[i].name)) as GameObject;
			
						Collider2D newCollider = newlySpawnedMesh.GetComponent<Collider2D>();
						if(newCollider == null)
						{
							newlySpawnedMesh.AddComponent<BoxCollider2D>();
						}
						int cloneId = newlySpawnedMesh.name.IndexOf("(Clone)");
						newlySpawnedMesh.name = newlySpawnedMesh.name.Substring(0, cloneId);
						
						// The spawned object is held at once, with its colliders still enabled and
						// no snapshot taken.
						currentSelectedMesh = newlySpawnedMesh;
						data.meshes.Add(currentSelectedMesh);
					}
				}
				
				// Drawn over the button in the same rectangle, so the name shows even when the
				// icon texture is null.
				GUI.Label(new Rect(Screen.width - buttonWidth, (buttonHeight * i) - meshScrollbarValue, buttonWidth - (Screen.width / 64), buttonHeight), allMeshButtons[i].name);
			}
			
			//transitions
			GUI.Label(new Rect(Screen.width - (Screen.width / 4), Screen.height / 16 * 6.5f, Screen.width / 8, Screen.height / 16), "Snapping");
			snapOptionSelection = GUI.SelectionGrid(new Rect(Screen.width - (Screen.width / 4), Screen.height / 16 * 7, Screen.width / 8, Screen.height / 16 * 1.5f), snapOptionSelection, snapOptions, 1);
			
			// Casting the index back to the enum lets this grid and the W/E/R/N keys share one
			// mode field; the grid reflects a key change on the next GUI pass.
			currentTransformationMode = (TransformationMode)GUI.SelectionGrid(new Rect(Screen.width - (Screen.width / 4), Screen.height / 16 * 9, Screen.width / 8, Screen.height / 16 * 2), (int)currentTransformationMode, transitionOptions, 1);
			
			GUI.Label(new Rect(Screen.width - (Screen.width / 4), Screen.height / 16 * 11, Screen.width / 8, Screen.height / 16), "Mirror (t)");
			
			//parameters button
			if(GUI.Button(new Rect(Screen.width - (Screen.width / 4), Screen.height - (buttonHeight / 2), buttonWidth, buttonHeight / 2), "Set Values"))
			{
				// The parent state machine decides what "SetValues" does.
				parentStateMachine.ReceiveMessage("SetValues");
			}
		}
	}
	
	protected virtual void SetupMeshButtons()
	{
		System.Collections.Generic.List<GameObject> meshes = data.generator.palette.GetMeshCategory(data.generator.palette.defaultMeshCategory);
		BuildMeshButtons(meshes);
	}
	
	protected void BuildMeshButtons(System.Collections.Generic.List<GameObject> meshes)
	{
		// Rebuilt on every enable, so the list reflects the palette's current contents.
		allMeshButtons = new MeshButtonData[meshes.Count];
		
		GameObject[] allMeshes = meshes.ToArray();
		
		for(int i = 0, j = meshes.Count; i < j; i++)
		{
			Texture newTex = null;
			// A prefab without an EditorTileIcon or icon throws here; its name is logged, and its
			// button gets a null texture but keeps its name label.
			try
			{
				newTex = allMeshes[i].GetComponent<EditorTileIcon>().icon.texture;
			}
			catch(System.Exception)
			{
				Debug.Log(allMeshes[i].name);
			}
			
			allMeshButtons[i] = new MeshButtonData(allMeshes[i].name, newTex, i);
		}
	}
}
