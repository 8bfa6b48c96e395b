using UnityEngine;

/// <summary>
/// The hive's in-game canvas: per-player HUDs and stores, the shared panels (fade, alert, pause,
/// boss, backpack and nuke health, evaluation, threat, vignette, score upload) and the offscreen
/// markers. Setup runs before the players are placed, Initialize after.
/// </summary>
public class GameUIController : MonoBehaviour
{
	public PlayerUIController[] playerUIComponents;
	public OmniUIController[] storeUIComponents;
	public EvaluationUIController evaluationUI;
	public BossUIController bossUI;
	public HiveThreatUIController hiveThreatUI;

	[SerializeField]
	private FadeUI fadeUI;
	[SerializeField]
	private AlertUI alertUI;
	[SerializeField]
	private PauseUIController pauseUI;
	[SerializeField]
	private HealthUIController backpackHealthUI;
	[SerializeField]
	private HealthUIController nukeHealthUI;
	[SerializeField]
	private VignetteEffects vignette;
	[SerializeField]
	private LeaderboardsUploadUIController uploadUI;
	[SerializeField]
	private OffscreenMarkerController offscreenMarkerController;
	[SerializeField]
	private GameObject backgroundCover;

	private static GameUIController instance;

	private string pausedControllerMap;
	private bool pausedPlayerWasPaused;

	public static GameUIController Instance { get { return instance; } }

	public FadeUI FadeUI { get { return fadeUI; } }
	public AlertUI AlertUI { get { return alertUI; } }
	public PauseUIController PauseUI { get { return pauseUI; } }
	public HealthUIController BackpackHealthUI { get { return backpackHealthUI; } }
	public HealthUIController NukeHealthUI { get { return nukeHealthUI; } }
	public VignetteEffects Vignette { get { return vignette; } }
	public LeaderboardsUploadUIController UploadUI { get { return uploadUI; } }
	public OffscreenMarkerController OffscreenMarkerController { get { return offscreenMarkerController; } }

	public bool DisplayBackgroundCover
	{
		set
		{
			if (backgroundCover != null)
				backgroundCover.SetActive(value);
		}
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Hides the panels that only open on demand and readies the alert panel.
	/// </summary>
	public void Setup()
	{
		alertUI.Initialize();
		pauseUI.gameObject.SetActive(false);
		evaluationUI.gameObject.SetActive(false);
		if (uploadUI != null)
			uploadUI.gameObject.SetActive(false);
		DisplayBackgroundCover = false;
		offscreenMarkerController.enabled = true;
		DisableAllStoreUI();
	}

	/// <summary>
	/// Needs the players in place: the pause menu lists them and the markers follow them. The menu is
	/// briefly shown while it readies its buttons, whose labels only active objects give up; hiding it
	/// selects its first button, which the menu's own end-of-frame highlight no longer gets to do.
	/// </summary>
	public void Initialize()
	{
		pauseUI.gameObject.SetActive(true);
		pauseUI.Initialize();
		pauseUI.DisplayUI = false;
		offscreenMarkerController.Initialize();
	}

	/// <summary>
	/// Opens the pause menu for the player, or closes it. Only one player pauses at a time; the
	/// player keeps any pause they were already in (transition room, dialogue) when it closes.
	/// Offline, time stands still while the menu is open.
	/// </summary>
	public void TogglePauseMenu(PlayerDescription aPlayerDescription, bool aPause = true)
	{
		if (aPlayerDescription == null || aPause == pauseUI.Displayed)
			return;

		if (aPause)
		{
			pauseUI.PausedPlayerDescription = aPlayerDescription;
			pausedPlayerWasPaused = aPlayerDescription.PlayerSharedData.IsPaused;
			pausedControllerMap = aPlayerDescription.InputDevice.currentMapState;

			if (!pausedPlayerWasPaused)
				aPlayerDescription.PlayerSharedData.PausePlayer(true);
			aPlayerDescription.SetActiveControllerMap("Menu");

			if (!draterex.Status.isOnline)
				Time.timeScale = 0;

			// Active first: with two or more players DisplayUI recolours the kick entry, whose label an inactive menu hides.
			pauseUI.gameObject.SetActive(true);
			pauseUI.DisplayUI = true;
		}
		else if (aPlayerDescription == pauseUI.PausedPlayerDescription)
		{
			pauseUI.DisplayUI = false;

			aPlayerDescription.SetActiveControllerMap(pausedControllerMap);
			if (!pausedPlayerWasPaused)
				aPlayerDescription.PlayerSharedData.PausePlayer(false);

			if (!draterex.Status.isOnline)
				Time.timeScale = 1;
		}
	}

	public void EnablePlayerUI()
	{
		foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
			playerUIComponents[playerDescription.playerNumber].DisplayUI = true;
	}

	public void DisablePlayerUI()
	{
		foreach (PlayerUIController playerUI in playerUIComponents)
			playerUI.DisplayUI = false;
	}

	/// <summary>
	/// Opens each player's store with the goo collected on the floor banked.
	/// </summary>
	public void EnableStoreUI()
	{
		foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			OmniUIController storeUI = storeUIComponents[playerDescription.playerNumber];
			storeUI.gameObject.SetActive(true);
			storeUI.HasVoted = false;
			storeUI.LoadStoreInfo();
			storeUI.ShowMenu(MODE_TYPE.equipment, "Display");
		}
	}

	/// <summary>
	/// Closes the stores. With the backpack alive the purchases are saved and every player is
	/// resupplied (grenades and utility cooldowns).
	/// </summary>
	public void DisableStoreUI(bool aBackpackAlive)
	{
		foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			OmniUIController storeUI = storeUIComponents[playerDescription.playerNumber];
			if (aBackpackAlive && storeUI.Initialized)
			{
				storeUI.SaveStoreInfo();
				storeUI.RefillGrenadeAmmo();
				storeUI.RefreshCooldowns();
			}
		}
		DisableAllStoreUI();
	}

	public void DisableAllStoreUI()
	{
		foreach (OmniUIController storeUI in storeUIComponents)
		{
			if (storeUI.Initialized)
			{
				storeUI.Reset();
				storeUI.HasVoted = false;
			}
			storeUI.gameObject.SetActive(false);
		}
	}
}
