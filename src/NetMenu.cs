/*
 * Runs the multiplayer menu screen. Start resets multiplayer state and installs an error callback,
 * then either starts local play for challenge games or enables input. Each frame, Update picks the
 * visible menu from shared lobby and connection status, then reads player 0's input to move the
 * highlight or press the highlighted button. Button handlers call draterex.MP and Lobby to host,
 * join, start or reset. Errors reach errorText through the callback and stay shown until
 * dismissed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Steamworks;

public class NetMenu : MonoBehaviour {
	[SerializeField]
	Menu mainMenu;
	[SerializeField]
	Menu hostMenu;
	[SerializeField]
	Menu joinMenu;
	[SerializeField]
	Menu lobbyMenu;
	[SerializeField]
	Menu errorMenu;
	[SerializeField]
	Menu connectingMenu;
	[SerializeField]
	Menu startingMenu;
	public GameObject lobbyPlayerCountLabel;
	public InputField hostPortField;
	public InputField joinUrlField;
	public InputField joinPortField;
	public Text modeLabel;

	// Internal stuff
	Menu currentMenu;
	float currentInputDelay = 0f;
	int currentSelection = 0;
	bool canInput = false;
	string errorText = string.Empty;

	void Start() {
        CameraUtilities.AttachCameraToCanvas(GetComponent<Canvas>());
		
		ChangeMenu(mainMenu);
		// The callback only records text. Update switches to the error menu while errorText is
		// non-empty. "connection_timeout" becomes a readable message, and any other code is shown
		// as given.
		draterex.Lobby.onError = (et, host, port) => {
			switch (et) {
			case "connection_timeout":
				errorText = "Connection timed out."; break;
			default:
				errorText = et; break;
			}
		};
		draterex.MP.reset();
		modeLabel.text = NetControllerImpl.CanUseSteam ? 
			!draterex.MP.hasSteam ? "m=UDP" : "m=Steam" :
			"No Steam :(";

		// Challenge games return before Activate, so canInput stays false and Update never runs
		// its logic.
		if (Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Challenge) {
			LoadLocal();
			return;
		}

		Activate();
	}
	void Activate() {
		canInput = true;
	}
	public void ChangeMenu(Menu aMenu) {
		// Choosing the menu already shown does nothing, so Update can call this every frame
		// without resetting the selection.
		if (currentMenu != aMenu) {
			if (currentMenu != null)
				currentMenu.Container.SetActive(false);
			
			currentMenu = aMenu;
			currentMenu.Container.SetActive(true);

			// Selection resets to index 0 before highlighting, so the new menu's first button gets
			// the highlight.
			currentSelection = 0;
			HighlightSelection(currentSelection);
		}
	}
	void Update() {
		if (!canInput)
			return;

		// Order sets priority: an active flow beats a pending error, which beats connecting, which
		// beats the lobby.
		if (draterex.Flow.isActive)
			ChangeMenu(startingMenu);
		else if (errorText != string.Empty) {
			ChangeMenu(errorMenu);
			GameObject.Find("ErrorLabel").GetComponent<Text> ().text = errorText;
		}
		else if (draterex.Status.isConnecting)
			ChangeMenu(connectingMenu);
		else if (draterex.Lobby.isActive) {
			ChangeMenu (lobbyMenu);
			GameObject.Find("DelayLabel").GetComponent<Text> ().text = draterex.Status.delayMs + "ms";
			GameObject.Find("StartButtonText").GetComponent<Text> ().text = draterex.Status.isServer ? "Start" : string.Empty;
			// The "/4" matches the four slots set when hosting.
			lobbyPlayerCountLabel.GetComponent<Text>().text = draterex.Slot.countActive() + "/4 players";
		}

		if (Singleton<GameInfoManager>.Instance.GetPlayerDescription(0).InputDevice.GetButtonUp("Accept")) {
			currentMenu.Buttons[currentSelection].onClick.Invoke();
			
		} else {
			float tuInput = InputUtilities.GetMenuInput(currentMenu.MenuDirection, Singleton<GameInfoManager>.Instance.GetPlayerDescription(0).InputDevice, false);


			//Check if we currently have delay
			if (currentInputDelay >= .2f) {
				//Check Input States

				if( tuInput > .1f ) {
					UpdateCursor(1);
					currentInputDelay = 0f;
				}
				else if ( tuInput < -.1f ) {
					UpdateCursor(-1);
					currentInputDelay = 0f;
				}
				
				
			}
			else {
				//No input, reset delay so we are responsive
				if (tuInput == 0.0f) {
					currentInputDelay = .2f;
				}
				else {
					currentInputDelay += NetTime.deltaTime;
				}
			}
		}	
	}

	void UpdateCursor(int aDirection) {
		// The index wraps. With 3 buttons, 2 + 1 gives 0 and 0 - 1 gives 2.
		int newSelection = (int)Mathf.Repeat(currentSelection + aDirection, currentMenu.Buttons.Length);
		while (!currentMenu.Buttons[newSelection].interactable) {
			newSelection = (int)Mathf.Repeat (newSelection + aDirection, currentMenu.Buttons.Length);
			// If the search wraps back to the start, the selection stays where it was, because no
			// other button is interactable.
			if (newSelection == currentSelection) {
				newSelection = currentSelection;
				break;
			}
		} 
		HighlightSelection (newSelection);
	}
	public void HighlightSelection(int aNewSelection) {
		if ( currentMenu.Buttons != null && currentMenu.Buttons.Length > 0 ) {
			currentMenu.Highlight.HighlightButton(currentMenu.Buttons[currentSelection], false, false );
			currentSelection = aNewSelection;
			currentMenu.Highlight.HighlightButton(currentMenu.Buttons[currentSelection], true, false );
		}
	}
	public void LoadLocal() {
		NetControllerImpl.StartLocal ();
	}
	public void OnHost() {
		int port = 5394;
		// Non-numeric text does nothing. The slot count is set only when host reports success.
		if ( Int32.TryParse(hostPortField.text, out port)) {
			if(draterex.MP.host (port))
				draterex.Lobby.set_slotCount(4);
		}
	}
	public void OnJoin() {
		int port = 5394;
		if ( Int32.TryParse(joinPortField.text, out port) ) {
			draterex.MP.join (joinUrlField.text, port);
		}
	}
	public void OnDelayDec() {
		draterex.Status.delay -= 1;
	}
	public void OnDelayInc() {
		draterex.Status.delay += 1;
	}
	public void OnStart () {
		draterex.MP.start ();
	}
	public void OnErrorMenuDismiss () {
		errorText = string.Empty;
		ChangeMenu (mainMenu);
	}
	public void OnMultiReset () {
		draterex.MP.reset ();
	}
	public void OnMainMenuHost() {
		if (draterex.MP.hasSteam) {
			// The Steam path passes 1 instead of a typed port.
			if(draterex.MP.host (1))
				draterex.Lobby.set_slotCount(4);
		} else {
			ChangeMenu(hostMenu);
		}
	}
	public void OnMainMenuJoin() {
		if (draterex.MP.hasSteam) {
			// Steam joins go through the friends overlay instead of the join menu.
			SteamFriends.ActivateGameOverlay("Friends");
		} else {
			ChangeMenu(joinMenu);
		}
	}
	public void OnMainMenuMode() {
		if (NetControllerImpl.CanUseSteam) {
			draterex.steam.Steam.setActive (!draterex.MP.hasSteam);
			// The label reads hasSteam after the toggle, so it shows the new mode.
			modeLabel.text = !draterex.MP.hasSteam ? "m=UDP" : "m=Steam";
		}
	}
	public void OnMainMenuBack() {
		SceneManager.LoadScene("MainMenu");
	}
}
