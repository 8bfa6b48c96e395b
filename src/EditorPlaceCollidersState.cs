/*
 * Placement mode for collider pieces: on enable it selects category 10 and builds its buttons from
 * the palette's "collider" list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorPlaceCollidersState : EditorPlaceMeshesState {
	
	public EditorPlaceCollidersState()
	{
		
	}
	 
	public override void DoEnable()
	{
		base.DoEnable();
		data.currentlySelectedCategory = 10;
	}

	protected override void SetupMeshButtons()
	{
		List<GameObject> meshes = data.generator.palette.GetMeshCategory("collider");
		BuildMeshButtons(meshes);
	}
}
