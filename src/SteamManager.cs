using Steamworks;
using UnityEngine;

/// <summary>
/// Opens the Steam API once and pumps its callbacks every frame. Reading Initialized creates the
/// persistent manager object when none exists yet.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	private static SteamManager instance;

	private bool initialized;

	private static SteamManager Instance
	{
		get
		{
			if (instance == null)
			{
				return new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return instance;
		}
	}

	public static bool Initialized
	{
		get { return Instance.initialized; }
	}

	private void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		initialized = SteamAPI.Init();
		if (!initialized)
		{
			Debug.LogError("[SteamManager] SteamAPI.Init() failed.");
		}
	}

	private void OnDestroy()
	{
		if (instance != this)
		{
			return;
		}
		instance = null;
		if (initialized)
		{
			SteamAPI.Shutdown();
		}
	}

	private void Update()
	{
		if (initialized)
		{
			SteamAPI.RunCallbacks();
		}
	}
}
