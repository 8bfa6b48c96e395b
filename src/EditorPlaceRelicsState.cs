/*
 * A variant of the placing state that lists the palette's "relic" category and sets category 3
 * after the base enable.
 */
using UnityEngine;

public class EditorPlaceRelicsState : EditorPlaceMeshesState {

	override public void DoEnable()
	{
		base.DoEnable();
		data.currentlySelectedCategory = 3;
	}
	
	override protected void SetupMeshButtons()
	{
		System.Collections.Generic.List<GameObject> meshes = data.generator.palette.GetMeshCategory("relic");
		BuildMeshButtons(meshes);
	}
}
