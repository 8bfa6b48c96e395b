/*
 * Placement mode for coverup pieces: on enable it selects category 8 and builds its buttons from
 * the palette's "coverup" list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorPlaceCoverupsState : EditorPlaceMeshesState {
	
	public EditorPlaceCoverupsState()
	{
		
	}
	 
	public override void DoEnable()
	{
		base.DoEnable();
		data.currentlySelectedCategory = 8;
	}

	protected override void SetupMeshButtons()
	{
		List<GameObject> meshes = data.generator.palette.GetMeshCategory("coverup");
		BuildMeshButtons(meshes);
	}
}
