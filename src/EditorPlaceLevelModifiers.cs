/*
 * Placement mode for level modifiers: on enable it selects category 7 and builds its buttons from
 * the palette's "modifier" list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorPlaceLevelModifiers : EditorPlaceMeshesState {
	
	public EditorPlaceLevelModifiers()
	{
		
	}
	 
	public override void DoEnable()
	{
		base.DoEnable();
		data.currentlySelectedCategory = 7;
	}

	protected override void SetupMeshButtons()
	{
		List<GameObject> meshes = data.generator.palette.GetMeshCategory("modifier");
		BuildMeshButtons(meshes);
	}
}
