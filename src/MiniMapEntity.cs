/*
 * Links a scene object to its minimap marker: a Moving marker is snapped to the object's position
 * every frame, and any non-Static marker is destroyed along with the object.
 */
using UnityEngine;

public class MiniMapEntity : MonoBehaviour {

	public enum MiniMapEntityType
	{
		Static,
		Moving,
		Destructible
	}

	public MiniMapEntityType	type;
	public GameObject			miniMapGameObject;

	public void Init(MiniMapEntityType _type, GameObject _miniMapGameObject)
	{
		type = _type;
		miniMapGameObject = _miniMapGameObject;
	}

	public void RemoveFromMiniMap()
	{
		// Static markers stay on the map even after their owner is destroyed.
		if(	type != MiniMapEntityType.Static &&
			miniMapGameObject != null)
		{
			Destroy(miniMapGameObject);
		}
	}

	private void Update()
	{
		if(	type == MiniMapEntityType.Moving &&
			miniMapGameObject != null)
		{
            miniMapGameObject.transform.position = gameObject.transform.position;
		}
	}

	private void OnDestroy()
	{
		RemoveFromMiniMap();
	}
}
