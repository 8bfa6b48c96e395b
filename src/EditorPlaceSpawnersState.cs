/*
 * A variant of the placing state that lists the palette's "spawner" category and sets category 9
 * after the base enable.
 */
using UnityEngine;

public class EditorPlaceSpawnersState : EditorPlaceMeshesState {

	override public void DoEnable()
	{
		base.DoEnable();
		data.currentlySelectedCategory = 9;
	}
	
	override protected void SetupMeshButtons()
	{
		System.Collections.Generic.List<GameObject> meshes = data.generator.palette.GetMeshCategory("spawner");
		BuildMeshButtons(meshes);
	}
}
