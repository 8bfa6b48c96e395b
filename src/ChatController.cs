/*
 * Runs an in-game text chat panel. Update watches Enter, Escape and mouse releases to open the
 * input field, send its text or close it, and OnChatSend routes the text to the flow's text input,
 * to the lobby, or otherwise to slash commands through RunCommand or a local AddMessage.
 * AddMessage formats a colored line, ProcessAddingMessage instantiates it under the scroll view
 * and trims the oldest entries, and the onMessageAdded event briefly shows the faded panel again.
 * The flags isOpen, sendChat and deselecting are shared by these paths, and Activated stops
 * pending fade coroutines before any new fade begins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ChatController : FiniteSingleton<ChatController> {

	[SerializeField, Header("UI Elements")] private ScrollRect messagesContainer;
	[SerializeField]	private InputField chatInputField;
	[SerializeField]	private FadeUI[] containers;
	[SerializeField]	private GameObject messagePrefab;
	[Header("Attributes"), SerializeField, Tooltip("Delay before the UI begins its fade from not being used")]	
	private float delayBeforeFade;
	[Tooltip("Maximum number of messages the chat ui will store before removing the oldest messages"), SerializeField]
	private int maxMessageCount;
	[SerializeField] private Color systemMessageColor;
	[SerializeField, FMODUnity.EventRefAttribute, Header("FMOD")] private string chatSendSoundPath;
	[SerializeField, FMODUnity.EventRefAttribute] private string chatReceiveSoundPath;
	
	private bool sendChat = false;
	private bool deselecting = false;

	private bool isOpen = false;
	/// <summary>
	/// Returns false rather than throwing when no instance is registered, so other code can query
	/// it at any time.
	/// </summary>
	public static bool IsOpen {
		get {
			return FiniteSingleton<ChatController>.instance != null && FiniteSingleton<ChatController>.instance.isOpen; 
		}
	}
	public InputField ChatInputField {
			get { return chatInputField; }
	}

	private delegate void AddedMessage();
	private event AddedMessage onMessageAdded;

	private bool initialized = false;

	/// <summary>
	/// Runs only once; when offline the object is queued for destruction at the end of the frame,
	/// and the containers are hidden at once with a quick fade.
	/// </summary>
	private void Start() {
		if (!initialized) {
			bool isOnline = draterex.Status.isOnline;
			if (!isOnline) {
				Destroy(this.gameObject);
			}
			this.Initialize();
			StartFadeOut(true);
		}
	}


	/// <summary>
	/// Claims the singleton slot only when it is empty, and subscribes AddedMessageActivation only
	/// while the event has no handlers, so repeated calls don't stack duplicate subscriptions.
	/// </summary>
	public void Initialize() {
		if (FiniteSingleton<ChatController>.instance == null) {
			FiniteSingleton<ChatController>.instance = this;
		}
		if (onMessageAdded == null) {
			onMessageAdded += new AddedMessage(AddedMessageActivation);
		}
		initialized = true;
	}
	
	void Update () {
		PlayerDescription player = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(draterex.Slot.findLocal());
		if (player != null && player.CanInputChat) {
			// A press either marks a pending send (field open) or opens the field; the send waits
			// for the key release below, and OnSelect clears sendChat, so the press that opens
			// chat cannot also send it.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
				if (isOpen) {
				sendChat = true;
			}
			else {
				this.OnSelect();
			}
			}
			else if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)) {
				if (sendChat) {
					this.OnChatSend();
				}
			}
			else if (deselecting) {
				if (Input.GetKeyUp(KeyCode.Escape) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
					StartCoroutine(FinishDeselect());
				}
			}
		}

		// Outside flow the field stays usable; during flow it is usable only while chat is open.
		chatInputField.interactable = (isOpen || !draterex.Flow.isActive);
	}

	public void OnChatSend() {
		sendChat = false;

		string input = chatInputField.text;
		if (!string.IsNullOrEmpty(input)) {
			Debug.Log(input);

			// Routing order is active flow, then an online lobby, and only otherwise local
			// handling, where a leading '/' marks a command and plain text is echoed as slot 0.
			if (draterex.Flow.isActive) {
				draterex.input.Text.send(input);
			}

			else if (draterex.Lobby.isActive && draterex.Status.isOnline) {
				draterex.Lobby.sendMessage(input);
			}

			else {
				if ( input[0] == '/') {
                    RunCommand(0, input);
				}
				else {
                    AddMessage(input, 0);
				}
			}
			chatInputField.text = string.Empty;
			// The send sound is skipped when no event path is configured.
			if (chatSendSoundPath != string.Empty) {
				AudioController.PlayOneShot(chatSendSoundPath, transform.position);
			}
		}
		// Scrolls to the newest line and closes the field even when the input was empty, so Enter
		// on an empty field just dismisses chat.
		messagesContainer.normalizedPosition = new Vector2(0,0);
		StartCoroutine(FinishDeselect());
	}

	/// <summary>
	/// A negative id marks a system line drawn in systemMessageColor with no name; id 2 with a
	/// white fallback gives "&lt;color=#FFFFFF&gt;alias&lt;/color&gt;: hi". Nothing is shown while
	/// offline.
	/// </summary>
	public void AddMessage(string text, int id = -1) {
		if (!draterex.Status.isOnline) {
			return;

		}
		String message = null;
		if (id >= 0) {
			PlayerDescription player = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(id);
			Color color = Color.white;
			if (player != null && player.palette != null) {
				color = player.palette.highlightColor;
			}
			else {
				SkinSupplier skinSupplier = FindObjectOfType<SkinSupplier>();
				if (skinSupplier != null && skinSupplier.defaultPalette != null) {
					color = skinSupplier.defaultPalette.highlightColor;
				}
			}
			message = String.Format("<color=#{0}>{1}</color>: {2}", ColorUtility.ToHtmlStringRGB(color), draterex.Slot.getAlias(id), text);
		}
		else {
			message = String.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(systemMessageColor), text);
		}
		this.ProcessAddingMessage(message);
		AudioController.PlayOneShot(chatReceiveSoundPath, transform.position);
		if (onMessageAdded != null) {
			onMessageAdded();
		}
	}
	/// <summary>
	/// Skips the online check, the receive sound and onMessageAdded, so command feedback appears
	/// without waking the faded panel.
	/// </summary>
	private void ProcessAddingMessage(String text){
		GameObject resource = GameObject.Instantiate(messagePrefab);
		resource.transform.SetParent(messagesContainer.content, false);
		resource.SetActive(true);
		Text txt = resource.GetComponent<Text>();
		txt.text = text;
		MaintainMessageCapacity();
	}
	public void RunCommand(int p, string text) {
		// For "/timeout 30" the command is "timeout" and args "30"; with no space the whole text
		// after the slash is the command. spacePos is later reused to hold parsed integers.
		int spacePos = text.IndexOf(' ');
		bool local = draterex.Slot.isLocal(p);
		string command, args;
		if ( spacePos >= 0 ) {
			command = text.Substring(1, spacePos - 1);
			args = text.Substring(spacePos + 1).Trim();
		}
		else {
			command = text.Substring(1);
			args = string.Empty;
		}
		bool known = true;
		PlayerDescription playerDescription;
		switch (command) {
			case "timeout":
				if (args == string.Empty) {
					if (local) {
                        ProcessAddingMessage("Changes networking timeout time.");
                        ProcessAddingMessage("Usage: /timeout [duration in seconds]");
					}
					break;
				} else {
					// Only positive whole seconds are accepted and stored as milliseconds:
					// "/timeout 30" sets 30000.
					if (int.TryParse(args,out spacePos) && spacePos > 0) {
						draterex.Flow.timeout = spacePos * 1000;
                        ProcessAddingMessage(string.Format("Changed timeout to {0} seconds.", spacePos));
					} else if (local) {
                        ProcessAddingMessage(string.Format("`{0}` is not a valid timeout duration.", args));
					}
					break;
				}

			case "kickplayer":
				// Only a sender in the server slot can kick; the argument is one-based, so
				// "/kickplayer 2" checks slot 1, and the machine owning that slot leaves.
				if (int.TryParse(args,out spacePos)) {
					if (draterex.Slot.isServer(p)) {
						spacePos--;
						if (draterex.Slot.isLocal(spacePos)) {
 							draterex.MP.leave (); 
 						}
					}
				}
				break;
			case "delay":
				if (draterex.Slot.isLocal(p)) {
					if (int.TryParse(args, out spacePos)) {
						// Milliseconds become whole frames rounded up: 90 ms at framerate 60 gives
						// ceil(5.4) = 6 frames.
						if (draterex.Lobby.setInputDelay(Mathf.CeilToInt((spacePos*draterex.MP.framerate)/1000f))) {
							NetControllerImpl.TargetDelay = spacePos;
							FiniteSingleton<ChatController>.instance.AddMessage("Changing delay to " + spacePos + "ms.");
						}
						else if (!draterex.Slot.isServer(p)) {
							FiniteSingleton<ChatController>.instance.AddMessage("Only host can change delay.");
						}
					}
					else {
						FiniteSingleton<ChatController>.instance.AddMessage("Usage: /delay [ms]");
					}
				}
				break;
			case "desyncprefix":
				NetSync.Prefix = args;
				Debug.Log (args);
				break;
			case "dump":
				// An empty argument dumps under the name "chat"; the reply shows what NetSync.Dump
				// returns.
				if (args == string.Empty) {
					args = "chat";
				}
				this.ProcessAddingMessage (string.Format ("Dumped {0}.", NetSync.Dump (args)));
				break;
			case "resync":
				NetMsg.SendSyncData();
				this.ProcessAddingMessage ("Attempting basic resync...");
				break;
			case "stuck":
				// Acts only in the scene named "Hive", only for the local sender, and only while
				// that player is alive.
				UnityEngine.SceneManagement.Scene currentScene = Singleton<GameInfoManager>.Instance.ActiveScene;
				if (currentScene.name == "Hive") {
					if (local) {
						playerDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(p);
						if (!playerDescription.PlayerSharedData.Health.isDead) {
							NetMsg.SendStuck(playerDescription);
						}
					}
				}
				break;
			case "kill":
			case "suicide":
				if (Singleton<GameInfoManager>.Instance.ActiveScene.name == "Hive") {
					if (local) {
						playerDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(p);
						if (!playerDescription.PlayerSharedData.Health.isDead) {
							NetMsg.SendSuicide(playerDescription);
						}
					}
				}
				break;
			default:
				known = false;
				break;
		}
		// Unmatched commands get a second lookup only in non-Release builds, where "debugcmd"
		// forwards its args.
		if(!known && Singleton<GameInfoManager>.Instance.BuildType != BUILD_TYPE.Release) {
			known = true;
			switch (command) {
				case "debugcmd":
					TempDebugButtons.RunCommand(args);
					break;
				default:
					known = false;
					break;
			}
		}
		if (!known ) {
			if (local) {
                ProcessAddingMessage(String.Format("`{0}` is not a known command.", command));
			}
		}
	}

	/// <summary>
	/// Outside flow the local player's other input is blocked while typing; Activated then cancels
	/// any pending fade and shows the containers.
	/// </summary>
	public void OnSelect() {
		sendChat = false;
		deselecting = false;
		chatInputField.interactable = true;
		chatInputField.ActivateInputField();
		isOpen = true;
		if (!draterex.Flow.isActive) {
			Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(draterex.Slot.findLocal()).CanInput = false;
		}
		Activated();
	}

	/// <summary>
	/// Only flags the close; Update finishes it when Escape or a mouse button is released.
	/// </summary>
	public void OnDeselect() {
		deselecting = true;
	}
	private IEnumerator FinishDeselect() {
		// After a one-frame wait, clears and deactivates the field, returns input to the local
		// player outside flow, drops the UI selection and starts the delayed fade.
		yield return  NetWaitFor.Frames(1);
		chatInputField.text = string.Empty;
		chatInputField.DeactivateInputField();
		if (!draterex.Flow.isActive) {
			Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(draterex.Slot.findLocal()).CanInput = true;
		}
		EventSystem.current.SetSelectedGameObject(null);
		isOpen = false;
		deselecting = false;
		StartFadeOut(false);
	}

	private void Activated() {
		StopAllCoroutines();
		foreach (FadeUI container in containers) {
			container.DisplayObject(true, true);
		}
	}
	private void StartFadeOut(bool aQuickFade = false) {
		// No fading happens in the scene named "Loadout"; otherwise containers hide at once or
		// partially fade after delayBeforeFade seconds.
		if (Singleton<GameInfoManager>.Instance.ActiveScene.name == "Loadout") {
			return;
		}
		if (aQuickFade) {
			foreach (FadeUI container in containers) {
				container.DisplayObject(false, true);
			}
		}
		else {
			StartCoroutine(ProcessFadeOut());
		}
	}

	private IEnumerator ProcessFadeOut() {
		yield return NetWaitFor.Seconds(this, delayBeforeFade);
		foreach (FadeUI container in containers) {
			container.FadeOutPartial(false);
		}
	}

	private void AddedMessageActivation() {
		// While the field is open, new messages don't move the scroll or restart the fade.
		if (IsOpen) {
			return;
		}
		messagesContainer.normalizedPosition = new Vector2(0,0);
		Activated();
		StartFadeOut();
	}

	void OnDisable() {
		StopAllCoroutines();
	}
	private void OnDestroy () {
		// Delegate removal matches by target and method, so the fresh delegate removes the earlier
		// subscription.
		if (FiniteSingleton<ChatController>.instance == this) {
			FiniteSingleton<ChatController>.instance = null;
			onMessageAdded -= new AddedMessage(AddedMessageActivation);
		}
	}

	private void MaintainMessageCapacity() {
		// Runs after each add, removing the oldest lines while the count is at least
		// maxMessageCount, so a limit of 50 keeps 49; DestroyImmediate updates childCount at once,
		// which a deferred Destroy would not, leaving the loop endless.
		while (messagesContainer.content.childCount >= maxMessageCount) {
			DestroyImmediate(messagesContainer.content.GetChild(0).gameObject);
		}
	}
	public void Clear() {
		while (messagesContainer.content.childCount != 0) {
			DestroyImmediate(messagesContainer.content.GetChild(0).gameObject);
		}
	}
}
