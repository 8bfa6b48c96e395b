/*
 * Placement mode for egg pieces: on enable it selects category 2 and builds its buttons from the
 * palette's "egg" mesh list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorPlaceEggsState : EditorPlaceMeshesState {
	
	public EditorPlaceEggsState()
	{
		
	}
	 
	public override void DoEnable()
	{
		base.DoEnable();
		data.currentlySelectedCategory = 2;
	}

	protected override void SetupMeshButtons()
	{
		List<GameObject> meshes = data.generator.palette.GetMeshCategory("egg");
		BuildMeshButtons(meshes);
	}
}
