using UnityEngine;

/// <summary>
/// Root of a loaded scene. Registers with GameInfoManager, which shows and hides the scene by
/// activating ObjectsContainer (a scene meant for preloading keeps it inactive until shown).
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

	public string SceneName { get { return sceneName; } }
	public GameObject ObjectsContainer { get { return objectsContainer; } }
	public string[] ScenesToUnload { get { return scenesToUnload; } }
	public bool RequiresCompletionEvent { get { return requiresCompletionEvent; } }

	void Awake()
	{
		Singleton<GameInfoManager>.Instance.AddScene(this);
	}

	void OnDestroy()
	{
		if (Singleton<GameInfoManager>.Instance != null)
			Singleton<GameInfoManager>.Instance.RemoveScene(this);
	}
}
