/*
 * Shows a scrolling list of saved profiles, plus optional "Guest" and "New Profile" entries, and
 * lets a player pick one, create one, or delete one by holding a button. A fixed set of listing
 * fields acts as a window over the profile list. profileOffset gives the first profile shown, and
 * currentListingIndex gives the highlighted field. Each cursor move redraws the window, moves the
 * delete prompt in the MainMenu scene and, when a LoadoutUI is set, refreshes the loadout door and
 * skin after half a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileEditorSelect : State 
{
	#region Public Classes
	/// <summary>
	/// Wraps one listing field with its Button, first child Text and first child Animator,
	/// including inactive children in the search.
	/// </summary>
	public class ProfileListing
	{
		public Text text;

		private Button button;
		private GameObject container;
		private Animator deleteAnimator;

		public ProfileListing(GameObject aObject)
		{
			container = aObject;
			button = aObject.GetComponent<Button>();
			text = aObject.GetComponentInChildren<Text>(true);
			deleteAnimator = aObject.GetComponentInChildren<Animator>(true);
		}

		public GameObject Container
		{
			get { return container; }
		}

		public Animator DeleteAnimator
		{
			get { return deleteAnimator; }
		}

		public Button Button
		{
			get { return button; }
		}
	}

	/// <summary>
	/// One list entry by name. Disabled changes how HighlightListing draws it.
	/// </summary>
	private class Profile
	{
		private string name;
		private bool disabled;

		public Profile(string aName)
		{
			name = aName;
			disabled = false;
		}

		public string Name
		{
			get { return name; }
		}

		public bool Disabled
		{
			get { return disabled; }
			set { disabled = value; }
		}
	}
	#endregion
	//
	#region Private Variables
	[SerializeField]
	private GameObject selectScreen;
	/// <summary>
	/// Listing fields reused as the visible window. Their count is the most profiles shown at once.
	/// </summary>
	[SerializeField]
	private GameObject[] profileFields;
	[SerializeField]
	private Button arrowUp;
	[SerializeField]
	private Button arrowDown;
	[SerializeField]
	private GameObject deletePrompt;
	[SerializeField]
	private PromptContainer[] inputPrompts;
	[SerializeField]
	private float inputDelay = 0.2f;
	/// <summary>
	/// Seconds mInteract must be held before the highlighted profile is deleted.
	/// </summary>
	[SerializeField]
	private float timeToDelete = 1f;

	private ProfileEditorData editorData;
	private NetPlayer inputDevice;
	/// <summary>
	/// Highlighted field within the window, from 0 to visibleListingsCount - 1.
	/// </summary>
	private int currentListingIndex;
	/// <summary>
	/// Index in profiles of the profile shown in the first field.
	/// </summary>
	private int profileOffset;
	/// <summary>
	/// Number of fields in use, which is the smaller of profileFields.Length and profiles.Count.
	/// </summary>
	private int visibleListingsCount;
	private float currentInputDelay;
	/// <summary>
	/// Text of the highlighted field, set by HighlightListing. Selection and deletion read the
	/// profile name from it.
	/// </summary>
	private Text currentProfile;
	private bool showDownArrow;
	/// <summary>
	/// Set once a held delete has fired, so holding the button longer does not delete again.
	/// </summary>
	private bool deleted;
	private bool deletionInProgress;
	private List<Profile> profiles;
	private ProfileListing[] profileListings;
	private LoadoutUIController loadoutUI;
	private Coroutine activateCoroutine;
	private Coroutine doorCoroutine;
	private Coroutine updateSkinCoroutine;
	private Coroutine arrowCoroutine;
	#endregion
	//
	public override List<string> SetupTransitionKeys()
	{
		List<string> transitions = new List<string>();
		transitions.Add("Create");
		transitions.Add("Close");
		return transitions;
	}
	//
	public override void Initialize()
	{
		base.Initialize();
		editorData = GetComponent<ProfileEditorData>();
		profiles = new List<Profile>();
		profileListings = new ProfileListing[profileFields.Length];
		for(int i = 0; i < profileFields.Length; i++)
		{
			profileListings[i] = new ProfileListing(profileFields[i]);
		}
	}

	public override void DoEnable()
	{
		// The handler is removed in DoDisable, so profile updates reach this state only while it
		// is enabled.
		SaveLoadUtilities.onProfilesUpdate += RefreshProfile;
		inputDevice = editorData.PlayerDescription.InputDevice;
		editorData.PlayerDescription.SetActiveControllerMap("Menu");

		// Setup prompts
		foreach(PromptContainer prompt in inputPrompts)
		{
			Rewired.ActionElementMap map = inputDevice.source.controllers.maps.GetFirstElementMapWithAction(prompt.ActionKey, true);
			if (map != null)
			{
				Sprite promptIcon = InputPromptManager.GetPromptSprite(editorData.PlayerDescription.InputDevice.deviceGUID, map.elementIdentifierName);
				prompt.Icon.sprite = promptIcon;
			}
		}

		UpdateProfileList();
		selectScreen.SetActive(true);

		StartCoroutine(Activate());
	}
	
	private IEnumerator Activate()
	{
		yield return NetWaitFor.Seconds (this, 0.25f);
		editorData.PlayerDescription.CanInput = true;
	}
	
	public override void DoAction()
	{
		if (editorData.PlayerDescription.CanInput)
		{
			// A hold started on an earlier frame deletes the profile once it passes timeToDelete,
			// unless another player has that profile selected. Releasing the button, or pressing
			// any button first, cancels the hold with the Cancel animation.
			if (deletionInProgress)
			{
				if (inputDevice.GetButtonTimePressed("mInteract") > timeToDelete)
				{
					if (!deleted && editorData.IsProfileNotSelected(currentProfile.text))
					{
						deleted = true;
						deletionInProgress = false;
						DeleteProfile(currentProfile);
					}
				}
				else if (inputDevice.GetButtonUp("mInteract") || inputDevice.GetAnyButtonDown())
				{
					deletionInProgress = false;
					profileListings[currentListingIndex].DeleteAnimator.SetTrigger("Cancel");
					deleted = false;
				}
			}

			if (inputDevice.GetButtonUp("mAccept"))
			{
				SelectProfile(currentProfile);
				AudioController.PlayOneShot("event:/UI/BTN_Select", transform.position);
			}
			else if (inputDevice.GetButtonDown("mInteract"))
			{
				deletionInProgress = true;
				deleted = false;
				// Only a name with a saved profile file plays the Delete animation.
				if (SaveLoadUtilities.DoesFileExist(currentProfile.text, DATA_TYPE.profile))
				{
					profileListings[currentListingIndex].DeleteAnimator.ResetTrigger("Cancel");
					profileListings[currentListingIndex].DeleteAnimator.SetTrigger("Delete");
				}
			}
			else if (inputDevice.GetButtonUp("mBack"))
			{
				CloseMenu(true);
				if (doorCoroutine != null)
				{
					StopCoroutine(doorCoroutine);
				}
				AudioController.PlayOneShot("event:/UI/BTN_Back", transform.position);
			}
			else
			{
				float x_axis = InputUtilities.GetMenuInput(MENU_DIRECTION.vertical, editorData.PlayerDescription.InputDevice, false);

				// A push moves the cursor at once, holding repeats every inputDelay seconds, and
				// releasing makes the next push immediate. A positive axis value moves down the
				// list. The arrow coroutine from the last move is stopped and both arrows are
				// reset first.
				if (currentInputDelay >= inputDelay)
				{
					if (arrowCoroutine != null)
					{
						StopCoroutine(arrowCoroutine);
						ResetArrows();
					}
					if (x_axis > 0.1f)
					{
						arrowCoroutine = StartCoroutine(ToggleArrow(arrowDown));
						UpdateCursor(1);
						currentInputDelay = 0f;
					}
					else if (x_axis < -0.1f)
					{
						arrowCoroutine = StartCoroutine(ToggleArrow(arrowUp));
						UpdateCursor(-1);
						currentInputDelay = 0f;
					}
						
				}
				else
				{
					if (x_axis == 0.0f)
					{
						currentInputDelay = inputDelay;
					}
					else
					{
						currentInputDelay += NetTime.deltaTime;
					}
				}
			}
		}
	}

	private void UpdateProfileList()
	{
		// Profiles held by an active player, and saved names containing "Guest", are left out. A
		// single "Guest" entry is added in development builds or outside MainMenu. "New Profile"
		// is added when NetPlayer.UseNet is false.
		profiles.Clear();

		foreach(string profileName in SaveLoadUtilities.profiles.Keys)
		{
			if (!GameInfoManager.Instance.IsProfileActive(profileName) && !profileName.Contains("Guest"))
			{
				profiles.Add(new Profile(profileName));
			}
		}

		if (GameInfoManager.Instance.BuildType == BUILD_TYPE.Development || 
			UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu")
		{
			profiles.Add(new Profile("Guest"));
		}

		if (!NetPlayer.UseNet)
		{
			profiles.Add(new Profile("New Profile"));
		}

		// Fields fill from the start of the list. With 5 fields and 8 profiles, all 5 fields are
		// shown and the down arrow starts visible.
		visibleListingsCount = 0;

		for(int i = 0; i < profileListings.Length; i++)
		{
			if (i < profiles.Count)
			{
				visibleListingsCount++;
				profileListings[i].Container.SetActive(true);
				profileListings[i].text.text = profiles[i].Name;
			}
			else
			{
				profileListings[i].Container.SetActive(false);
			}
		}
		currentListingIndex = 0;
		profileOffset = 0;
		showDownArrow = profiles.Count > visibleListingsCount;

		// The first highlight waits until the end of the frame and is passed with bypass set, so
		// the loadout door and skin update even though the cursor has not moved.
		StartCoroutine(FinishUpdatingProfileList());
	}

	private IEnumerator FinishUpdatingProfileList()
	{
		yield return new WaitForEndOfFrame();
		UpdateCursor(0, true);
	}

	public void SelectProfile(Text profileName)
	{
		if (editorData.PlayerDescription.CanInput)
		{
			// If nothing is highlighted yet, the first field is highlighted and its text is used
			// in place of the name that was passed in.
			if (currentProfile == null)
			{
				HighlightListing(profileListings[0], true);
				profileName = currentProfile;
			}

			if ("New Profile" == profileName.text)
			{
				parentStateMachine.ReceiveMessage("Create");
			}
			else
			{
				// The profile is loaded only if no other player has it selected. The menu closes
				// only if the player ends up with a profile.
				if (editorData.IsProfileNotSelected(profileName.text))
				{
					if ("Guest" == profileName.text)
					{
						editorData.LoadProfileData(profileName.text, PROFILE_TYPE.guest);
					}
					else
					{

						editorData.LoadProfileData(profileName.text, PROFILE_TYPE.permanent);
					}
				}

				if (editorData.PlayerDescription.Profile != null)
				{
					CloseMenu(false);
				}
			}
		}
	}

	private void DeleteProfile(Text aProfileName)
	{
		SaveLoadUtilities.DeleteProfile(aProfileName.text);
		UpdateProfileList();
	}

	private void RefreshProfile(ProfileData aProfileData)
	{
		int index = profiles.FindIndex(s => s.Name == aProfileData.name);
		if (index >= 0)
		{
			profiles[index].Disabled = true;
		}
		UpdateCursor(0);
	}

	/// <summary>
	/// In the MainMenu scene, editing finishes only once the host has a profile. Otherwise input is
	/// turned back on and the list stays open.
	/// </summary>
	private void CloseMenu(bool aIsQuitting)
	{
		editorData.PlayerDescription.CanInput = false;

		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu")
		{
			if (GameInfoManager.Instance.HostDescription.Profile != null)
			{
				editorData.IsNewProfile = false;
				editorData.FinishEditting(aIsQuitting);
			}
			else
			{
				editorData.PlayerDescription.CanInput = true;
			}
		}
		else
		{
			editorData.IsNewProfile = false;
			editorData.FinishEditting(aIsQuitting);
		}
	}

	/// <summary>
	/// Resetting the index to 0 makes the relative move land on the clicked field. For example,
	/// aListingIndex 3 moves from 0 to 3, clamped to the fields in use.
	/// </summary>
	public void UpdateCursorByMouse(int aListingIndex)
	{
		currentListingIndex = 0;
		UpdateCursor(aListingIndex);
	}

	public void UpdateCursorByArrow(int aDirection)
	{
		UpdateCursor(aDirection);
	}

	private void UpdateCursor(int aDirection, bool aBypass = false)
	{
		int deltaTime = aDirection;
		// The scroll check uses the index before clamping, so a move past either end of the window
		// is what triggers scrolling.
		bool canScrollProfiles = CanScrollProfiles(aDirection);

		// With 5 fields and index 4, moving down gives 5, which is clamped back to 4.
		currentListingIndex = Mathf.Clamp(currentListingIndex + aDirection, 0, Mathf.Max(visibleListingsCount-1, 0));

		AudioController.PlayOneShot("event:/UI/BTN_Highlight", transform.position);

		// When scrolling, the window shifts by aDirection and every field is rewritten from
		// profiles[i + profileOffset]. With 5 fields and 8 profiles, offset 3 shows profiles 3 to
		// 7 and hides the down arrow. A zero move leaves the field texts unchanged.
		if (profiles.Count > visibleListingsCount && canScrollProfiles)
		{
			profileOffset = Mathf.Clamp(profileOffset + aDirection, 0, profiles.Count-1);

			if (deltaTime != 0)
			{
				for(int i = 0; i < visibleListingsCount; i++)
				{
					Profile profile = profiles[i + profileOffset];
					profileListings[i].text.text = profile.Name;
					HighlightListing(profileListings[i], i == currentListingIndex, profile.Disabled);
				}

				if (profiles.Count > visibleListingsCount && (visibleListingsCount + profileOffset) != profiles.Count)
				{
					showDownArrow = true;
				}
				else
				{
					showDownArrow = false;
				}
			}
		}
		else
		{
			// Without scrolling only the highlight changes. Disabled profiles draw red when
			// highlighted.
			for(int i = 0; i < visibleListingsCount; i++)
			{
				HighlightListing(profileListings[i], i == currentListingIndex, profiles[i + profileOffset].Disabled);
			}
		}

		// The up arrow shows whenever the window does not start at the first profile.
		bool showUpArrow = !(profileOffset == 0);
		arrowUp.gameObject.SetActive(showUpArrow);
		arrowDown.gameObject.SetActive(showDownArrow);

		// With no fields in use there is no listing for the delete prompt or the loadout preview.
		if (visibleListingsCount == 0)
		{
			return;
		}

		UpdateMainMenu();
		UpdateLoadout(aDirection, aBypass);
	}

	/// <summary>
	/// Returns true when the move goes above the first field, or when it goes past the last field
	/// before the window reaches the end of the list. Example: with 5 fields, 8 profiles, offset 2
	/// and index 4, a step of 1 gives nextIndex 5, and 5 + 2 is not 8, so it returns true. At
	/// offset 3 it returns false.
	/// </summary>
	private bool CanScrollProfiles(int aDirection)
	{
		int nextIndex = currentListingIndex + aDirection;
		if ((nextIndex == -1 || visibleListingsCount + profileOffset != profiles.Count) &&
			(nextIndex == -1 || profileListings.Length == nextIndex))
		{
			return true;
		}
		return false;
	}

	private void UpdateMainMenu()
	{
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu")
		{
			ProfileListing currentListing = profileListings[currentListingIndex];
			if (SaveLoadUtilities.DoesFileExist(currentListing.text.text, DATA_TYPE.profile))
			{
				// The delete prompt is placed 3.5 world units to the right of the highlighted
				// field.
				Vector3 newPosition = currentListing.Container.transform.position;
				newPosition.x += 3.5f;
				deletePrompt.transform.position = newPosition;
				deletePrompt.SetActive(true);
			}
			else
			{
				deletePrompt.SetActive(false);
			}
		}
	}

	private void UpdateLoadout(int aDirection, bool bypass = false)
	{
		if (editorData.LoadoutUI != null)
		{
			loadoutUI = editorData.LoadoutUI;
			if (aDirection != 0 || bypass)
			{
				// If a reopen is already pending, the door is already closed, so only the timer
				// restarts. Otherwise the door is closed now. Either way it reopens 0.5 seconds
				// after the last move.
				if (doorCoroutine != null)
				{
					StopCoroutine(doorCoroutine);
				}
				else
				{
					editorData.LoadoutUI.OpenDoor(false);
				}
				doorCoroutine = StartCoroutine(OpenDoor());
			}

			// Restarting the coroutine means only the latest highlighted name's skin is applied,
			// 0.5 seconds after the last cursor update.
			if (updateSkinCoroutine != null)
			{
				StopCoroutine(updateSkinCoroutine);
			}
			string selectedName = profileListings[currentListingIndex].text.text;
			updateSkinCoroutine = StartCoroutine(ChangeSkin(selectedName));
		}
	}

	private void HighlightListing(ProfileListing aListingButton, bool aSelected, bool aDisabled = false)
	{
		if (aDisabled)
		{
			// A disabled listing is tinted red when highlighted and white otherwise, and uses the
			// disabled-button display instead of the normal highlight.
			aListingButton.Button.image.color = aSelected ? Color.red : Color.white;
			GameInfoManager.Instance.UniversalMenuHighlight.DisplayDisabledButton(aListingButton.Button);
		}
		else
		{
			aListingButton.Button.image.color = Color.white;
			GameInfoManager.Instance.UniversalMenuHighlight.HighlightButton(aListingButton.Button, aSelected, false);
		}

		if (aSelected)
		{
			currentProfile = aListingButton.text;
		}
	}

	private void ResetArrows()
	{
		arrowUp.image.sprite = arrowUp.spriteState.disabledSprite;
		arrowDown.image.sprite = arrowDown.spriteState.disabledSprite;
	}

	private IEnumerator ToggleArrow(Button aArrow)
	{
		// ResetArrows restores the disabled sprite on the next accepted move.
		aArrow.image.sprite = aArrow.spriteState.pressedSprite;
		yield return null;
	}

	private IEnumerator ChangeSkin(string aProfileName)
	{
		yield return NetWaitFor.Seconds(this, 0.5f);

		// The saved profile is loaded to get its palette and icon. These are stored on the
		// loadout's player description and applied to the jumper.
		ProfileData tempProfile = SaveLoadUtilities.LoadProfile(aProfileName);
		PlayerPalette newPalette = null;
		Sprite newIcon = null;
		loadoutUI.SharedData.SkinSupplier.GetProfileCustomizations(tempProfile, out newIcon, out newPalette);
		loadoutUI.PlayerDescription.palette = newPalette;
		loadoutUI.PlayerDescription.icon = newIcon;
		loadoutUI.Jumper.GetComponent<PlayerPaletteController>().SwapPalette(newPalette, newIcon);
		loadoutUI.Jumper.GetComponent<PlayerSharedData>().IdleInDirection(2, true, true, false);
	}

	private IEnumerator OpenDoor()
	{
		yield return NetWaitFor.Seconds(this, 0.5f);
		editorData.LoadoutUI.OpenDoor(true);
		// Clearing this tells UpdateLoadout that no reopen is pending, so the next move closes the
		// door again.
		doorCoroutine = null;
	}

	public override void DoDisable()
	{
		base.DoDisable();
		SaveLoadUtilities.onProfilesUpdate -= RefreshProfile;
	}
}
