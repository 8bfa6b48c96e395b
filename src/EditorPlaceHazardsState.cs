/*
 * Placement mode for hazard pieces: on enable it selects category 6 and builds its buttons from
 * the palette's "hazard" list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorPlaceHazardsState : EditorPlaceMeshesState {
	
	public EditorPlaceHazardsState()
	{
		
	}
	 
	public override void DoEnable()
	{
		base.DoEnable();
		data.currentlySelectedCategory = 6;
	}

	protected override void SetupMeshButtons()
	{
		List<GameObject> meshes = data.generator.palette.GetMeshCategory("hazard");
		BuildMeshButtons(meshes);
	}
}
