/*
 * Lets a player type a new profile name. With a mouse device the player types into the focused
 * InputField. With a controller the player cycles one character at a time through
 * ProfileEditorData.Characters and locks each in. DoEnable resets the field, sets the prompt icons
 * and shows the create screen, and input comes back on at the end of the frame. Start saves a
 * permanent profile if the name is not a duplicate and finishes editing, while Back sends the
 * "Back" transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileEditorCreate : State 
{
	#region Private Variables
	[SerializeField]
	private InputField profileInputField;
	/// <summary>
	/// LockCharacter stops advancing at caretIndex maxNameLength - 1, so with 12 a controller-built
	/// name holds at most 12 characters.
	/// </summary>
	[SerializeField]
	private int maxNameLength = 12;
	/// <summary>
	/// Seconds between repeated character cycles while the stick is held.
	/// </summary>
	[SerializeField]
	private float inputDelay = 0.2f;
	[SerializeField]
	private GameObject selectScreen;
	[SerializeField]
	private GameObject createScreen;
	[SerializeField]
	private RectTransform inputCaret;
	[SerializeField]
	private PromptContainer[] inputPrompts;
	[SerializeField]
	private GameObject controllerPromptsContianer;

	private ProfileEditorData editorData;
	private NetPlayer inputDevice;
	/// <summary>
	/// Position in editorData.Characters of the character under the caret. It is reset to 0
	/// whenever the caret advances.
	/// </summary>
	private int currentCharacterIndex;
	/// <summary>
	/// Index in the field's text of the character being edited. After SetupInitialCharacter and
	/// LockCharacter the text holds caretIndex + 1 characters.
	/// </summary>
	private int caretIndex;
	private float currentInputDelay;
	private float caretObjectOffset;
	private Animator caretAnimator;
	private Vector2 caretStartingPosition;
	#endregion
	//
	public override List<string> SetupTransitionKeys()
	{
		List<string> transitions = new List<string>();
		transitions.Add("Back");
		transitions.Add("Close");
		return transitions;
	}
	//
	public override void Initialize()
	{
		base.Initialize();
		editorData = GetComponent<ProfileEditorData>();
		caretAnimator = inputCaret.GetComponent<Animator>();
		// Spacing per character for the caret. PositionCaret sets x to the starting x plus this
		// times caretIndex, so caretIndex 3 adds 17.94.
		caretObjectOffset = 5.98f;
		caretStartingPosition = inputCaret.anchoredPosition;
	}

	public override void DoEnable()
	{
		// Input stays off until FinishEnable runs at the end of the frame, so DoAction does
		// nothing in the frame this state is entered.
		editorData.PlayerDescription.CanInput = false;
		inputDevice = editorData.PlayerDescription.InputDevice;
		editorData.PlayerDescription.SetActiveControllerMap("Profile Create Menu");

		// Setup prompts
		if (inputPrompts != null)
		{
			foreach(PromptContainer prompt in inputPrompts)
			{
				Rewired.ActionElementMap map = inputDevice.source.controllers.maps.GetFirstElementMapWithAction(prompt.ActionKey, true);
				if (map != null)
				{
					Sprite promptIcon = InputPromptManager.GetPromptSprite(editorData.PlayerDescription.InputDevice.deviceGUID, map.elementIdentifierName);
					prompt.Icon.sprite = promptIcon;
				}
			}
		}

		ClearTextField();

		// Mouse devices type straight into the field, so the caret and controller prompts are
		// hidden. Otherwise the field starts with the first selectable character.
		if (inputDevice.hasMouse)
		{
			inputCaret.gameObject.SetActive(false);
			controllerPromptsContianer.SetActive(false);
		}
		else 
		{
			SetupInitialCharacter();
			controllerPromptsContianer.SetActive(true);
		}

		selectScreen.SetActive(false);
		createScreen.SetActive(true);

		StartCoroutine(FinishEnable());
	}

	private IEnumerator FinishEnable()
	{
		yield return new WaitForEndOfFrame();
		editorData.PlayerDescription.CanInput = true;
		if (inputDevice.hasMouse)
		{
			profileInputField.ActivateInputField();
		}
	}

	private void SetupInitialCharacter()
	{
		profileInputField.text = editorData.Characters[currentCharacterIndex].ToString();
		PositionCaret();
	}
	//
	public override void DoAction()
	{
		if (editorData.PlayerDescription.CanInput)
		{
			if (!inputDevice.hasMouse)
			{
				if (inputDevice.GetButtonUp("mInteract"))
				{
					DeleteCharacter();
					AudioController.PlayOneShot("event:/UI/BTN_Locked", transform.position);
				}
				else if (inputDevice.GetButtonUp("mAccept"))
				{
					LockCharacter();
					AudioController.PlayOneShot("event:/UI/TXT_Typewriter_End", transform.position);
				}
				else
				{
					float x_axis = InputUtilities.GetMenuInput(MENU_DIRECTION.vertical, editorData.PlayerDescription.InputDevice, false);
					// Hold-to-repeat works like this. A push fires at once and resets the timer.
					// Holding fires again each time the timer passes inputDelay. Letting go fills
					// the timer, so the next push fires immediately. With inputDelay 0.2, holding
					// for half a second cycles at about 0, 0.2 and 0.4 seconds.
					if (currentInputDelay >= inputDelay)
					{
						if (x_axis > 0.1f)
						{
							CycleCharacter(1);
							currentInputDelay = 0f;
						}
						else if (x_axis < -0.1f)
						{
							CycleCharacter(-1);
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

			// Back and Start are read for both mouse and controller devices.
			if (inputDevice.GetButtonUp("mBack"))
			{
				CloseMenu(true);
				AudioController.PlayOneShot("event:/UI/BTN_Back", transform.position);
			}
			else if (inputDevice.GetButtonUp("mStart"))
			{
				CreateProfile();
			}
		}
	}

	public void CreateProfile()
	{
		if (!CheckForDuplicate())
		{
			editorData.PlayerDescription.CanInput = false;
			// Trailing spaces are trimmed from the name that is saved.
			editorData.PlayerDescription.Profile = editorData.BuildInitialProfile(profileInputField.text.TrimEnd(), PROFILE_TYPE.permanent);
			GameInfoManager.Instance.SavePlayerProfile(editorData.PlayerDescription);
			CloseMenu(false);
			AudioController.PlayOneShot("event:/UI/BTN_Start", transform.position);
		}
		else
		{
			AudioController.PlayOneShot("event:/UI/BTN_Back", transform.position);
		}
	}

	private void CycleCharacter(int aDirection)
	{
		AudioController.PlayOneShot("event:/UI/BTN_Highlight", transform.position);

		if (aDirection > 0)
			caretAnimator.SetTrigger("Activate Up");
		else
			caretAnimator.SetTrigger("Activate Down");

		if (caretIndex > profileInputField.text.Length)
		{
			if (aDirection > 0)
			{
				aDirection = 0;
			}
			profileInputField.text += editorData.Characters[0];
		}
		// Mathf.Repeat wraps the index both ways. With 40 characters, index 0 stepping -1 gives
		// 39, and index 39 stepping +1 gives 0.
		currentCharacterIndex = (int)Mathf.Repeat(currentCharacterIndex + aDirection, editorData.Characters.Length);
		
		if (caretIndex != maxNameLength)
		{
			// The character at the caret is replaced through a char array because strings cannot
			// be changed in place.
			char[] inputArray = profileInputField.text.ToCharArray();
			inputArray[caretIndex] = editorData.Characters[currentCharacterIndex];
			profileInputField.text =  new string(inputArray);
		}
	}

	private void LockCharacter()
	{
		// At the last allowed slot a lock does nothing. Otherwise the caret moves right and a new
		// slot is appended, starting at the first character.
		if (caretIndex != maxNameLength - 1)
		{
			caretIndex++;
			currentCharacterIndex = 0;
			profileInputField.text += editorData.Characters[currentCharacterIndex].ToString();
			PositionCaret();
		}
	}

	private void DeleteCharacter()
	{
		// Removes the character under the caret and steps the caret back one. A one-character name
		// is left as it is.
		if (profileInputField.text.Length > 1)
		{
			profileInputField.text = profileInputField.text.Remove(caretIndex, 1);
			caretIndex--;
		}
		PositionCaret();
	}

	private bool CheckForDuplicate()
	{
		return SaveLoadUtilities.CheckForDuplicate(profileInputField.text, DATA_TYPE.profile);
	}

	private void PositionCaret()
	{
		Vector2 newPostion = caretStartingPosition;
		newPostion.x = newPostion.x + (caretObjectOffset * caretIndex);
		inputCaret.anchoredPosition = newPostion;
	}

	private void ClearTextField()
	{
		caretIndex = 0;
		currentCharacterIndex = 0;
		profileInputField.text = string.Empty;
		PositionCaret();
	}

	/// <summary>
	/// Passing true only sends "Back". Passing false marks the profile as new and hands off to
	/// FinishEditting.
	/// </summary>
	private void CloseMenu(bool aIsQuitting)
	{
		editorData.PlayerDescription.CanInput = false;
		createScreen.SetActive(false);
		if (aIsQuitting)
		{
			parentStateMachine.ReceiveMessage("Back");
		}
		else
		{
			editorData.IsNewProfile = true;
			editorData.FinishEditting(aIsQuitting);
		}
	}
}
