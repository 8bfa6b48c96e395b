/*
 * Holds the scene references for the online part of the loadout screen, exposes them through
 * read-only properties, and publishes the enabled component through a static Instance.
 * OnJoinOtherIDE switches the Steam backend on or off. If a lobby is open, it closes it first and
 * hosts again afterwards, then reports the change in chat and relabels its button.
 * UpdateGameDescription builds the description text from two localization keys. The nested
 * serializable classes group the per-player slot widgets and the delay controls so they can be
 * wired in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using EventSystem = UnityEngine.EventSystems.EventSystem;

public class LoadoutSceneOnlineUI : MonoBehaviour
{
	#region Serialized Fields
	[SerializeField]
	private FadeUI contents;
	[SerializeField]
	private Text gameDescription;
	[SerializeField]
	private PlayerStatusUI[] playerStatusUI;
	[SerializeField]
	private LobbyDelayUI delayUI;
	[SerializeField]
	private GameObject joinOtherIDE;
	#endregion

	/// <summary>
	/// Set in OnEnable only while empty, and cleared in OnDisable only by the object that holds it,
	/// so a second enabled instance logs an error and leaves the first in place.
	/// </summary>
	public static LoadoutSceneOnlineUI Instance;

	#region Properties
	public FadeUI Contents { get { return contents; } }
	public Text GameDescription { get { return gameDescription; } }
	public PlayerStatusUI[] StatusUI { get { return playerStatusUI; } }
	public LobbyDelayUI DelayUI { get { return delayUI; } }
	#endregion

	public void OnEnable() 
	{
		// The mode button is hidden every time this object is enabled, and nothing in this class
		// shows it again.
		joinOtherIDE.SetActive(false);

		if(Instance == null) { Instance = this; }
		else { Debug.LogError("Multiple LoadoutSceneOnlineUI instances?"); }
	}

	/// <summary>
	/// When Steam is unavailable, only a chat message is posted and the backend state is left
	/// untouched.
	/// </summary>
	public void OnJoinOtherIDE()
	{
		if(draterex.steam.Steam.isAvailable)
		{
			// Both flags are read before the lobby is closed, because closing may change them and
			// the host call below needs the state from before the switch.
			bool wasInLobby = draterex.Lobby.isActive;
			bool wasOnline = draterex.Status.isOnline;
			if(wasInLobby) { draterex.Lobby.close(); }
			// Flips the current state, so two calls in a row return to the starting mode.
			draterex.steam.Steam.setActive(!draterex.steam.Steam.isActive);
			FiniteSingleton<ChatController>.Instance.AddMessage("Switched Steam " + (!draterex.steam.Steam.isActive ? "off" : "on") + ".", -1);
			// Hosts again only if a lobby was open: it passes -1 when the player was not online
			// beforehand, otherwise the fixed value 5394.
			if(wasInLobby) { draterex.MP.host(!wasOnline ? -1 : 5394); }
			// Read after the toggle: the label shows "LAN" when Steam is now inactive and "Steam"
			// when it is active.
			joinOtherIDE.GetComponentInChildren<Text>().text = "Mode: " + (!draterex.steam.Steam.isActive ? "LAN" : "Steam");
		}
		else
			FiniteSingleton<ChatController>.Instance.AddMessage("Steam is not available.", -1);

		// Clears the UI selection so the clicked button does not stay selected.
		EventSystem.current.SetSelectedGameObject(null);
	}

	public void UpdateGameDescription(DIFFICULTY aDifficulty, GAME_TYPE aGameType)
	{
		// Keys are formed by appending the enum names, so a difficulty value named X looks up
		// "UI-Lobby-Difficulty_X"; the two localized strings are joined with one space.
		gameDescription.text = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue("UI-Lobby-Difficulty_" + aDifficulty.ToString()), LanguageManager.Instance.GetTextValue("UI-Lobby-GameType_" + aGameType.ToString()));
	}

	public void OnDisable()
	{
		// The identity check keeps a disabled duplicate from clearing the reference held by the
		// first instance.
		if(Instance == this) { Instance = null; }

		Debug.Log("LSOUI Disable");
	}

	[System.Serializable]
	public class PlayerStatusUI
	{
		[SerializeField]
		private Button containerButton;
		[SerializeField]
		private PlayerSlot filledSlot;
		[SerializeField]
		private GameObject emptySlot;
		[SerializeField]
		private GameObject selector;

		/// <summary>
		/// Starts false and changes only through ReadySlot.
		/// </summary>
		private bool readied = false;

		#region Properties
		public Button ContainerButton { get { return containerButton; } }
		public PlayerSlot FilledSlot { get { return filledSlot; } }
		public GameObject EmptySlot { get { return emptySlot; } }
		public GameObject Selector { get { return selector; } }
		public bool Readied { get { return readied; } }
		#endregion

		/// <summary>
		/// Stores the flag and swaps the visuals: true hides the waiting animator's object and
		/// shows the ready text, false does the reverse; FilledSlot and both of these fields must
		/// be assigned.
		/// </summary>
		public void ReadySlot(bool aReady)
		{
			readied = aReady;

			FilledSlot.WaitingAnimator.gameObject.SetActive(!aReady);
			FilledSlot.ReadyTextField.gameObject.SetActive(aReady);
		}
	}

	[System.Serializable]
	public class PlayerSlot
	{
		[SerializeField]
		private GameObject container;
		[SerializeField]
		private Animator waitingAnimator;
		[SerializeField]
		private Image background;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text nameTextField;
		[SerializeField]
		private Text readyTextField;
		[SerializeField]
		private PromptContainer actionPrompt;
		[SerializeField]
		private Text latencyField;

		#region Properties
		public GameObject Container { get { return container; } }
		public Animator WaitingAnimator { get { return waitingAnimator; } }
		public PromptContainer ActionPrompt { get { return actionPrompt; } }
		public Image Icon { get { return icon; } }
		public Image Background { get { return background; } }
		public Text NameTextField { get { return nameTextField; } }
		public Text ReadyTextField { get { return readyTextField; } }
		public Text LatencyField { get { return latencyField; } }
		#endregion
	}

	[System.Serializable]
	public class LobbyDelayUI
	{
		[SerializeField]
		private GameObject container;
		[SerializeField]
		private Text delayField;
		[SerializeField]
		private Text warningField;
		[SerializeField]
		private Button decreaseButton;
		[SerializeField]
		private Button increaseButton;

		public GameObject Container { get { return container; } }
		public Text DelayField { get { return delayField; } }
		public Text WarningField { get { return warningField; } }
		public Button DecreaseButton { get { return decreaseButton; } }
		public Button IncreaseButton { get { return increaseButton; } }
	}
}
