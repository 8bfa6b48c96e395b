/*
 * Placement mode for light pieces: on enable it selects category 5 and builds its buttons from the
 * palette's "light" mesh list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorPlaceLightsState : EditorPlaceMeshesState {
	
	public EditorPlaceLightsState()
	{
		
	}
	 
	public override void DoEnable()
	{
		base.DoEnable();
		data.currentlySelectedCategory = 5;
	}

	protected override void SetupMeshButtons()
	{
		List<GameObject> meshes = data.generator.palette.GetMeshCategory("light");
		BuildMeshButtons(meshes);
	}
}
