using UnityEngine;

/// <summary>
/// Root of a loaded scene. Registers with GameInfoManager, which shows the scene by activating
/// ObjectsContainer once loading finishes; until then the contents stay hidden, so a scene can
/// be preloaded in the background.
/// </summary>
public class SceneContainer : MonoBehaviour
{
	[SerializeField]
	private string sceneName;
	[SerializeField]
	private GameObject objectsContainer;
	[SerializeField]
	private string[] scenesToUnload;
	[SerializeField]
	private bool requiresCompletionEvent;

	public string SceneName { get { return sceneName; } set { sceneName = value; } }
	public GameObject ObjectsContainer { get { return objectsContainer; } set { objectsContainer = value; } }
	public string[] ScenesToUnload { get { return scenesToUnload; } set { scenesToUnload = value; } }
	public bool RequiresCompletionEvent { get { return requiresCompletionEvent; } set { requiresCompletionEvent = value; } }

	void Awake()
	{
		Singleton<GameInfoManager>.Instance.AddScene(this);

		if (objectsContainer != null)
			objectsContainer.SetActive(false);
	}

	void OnDestroy()
	{
		if (Singleton<GameInfoManager>.Instance != null)
			Singleton<GameInfoManager>.Instance.RemoveScene(this);
	}
}
