/*
 * Drives a button menu from controller input. ProcessMenuNavigation reads an axis along the menu's
 * direction, rate-limits it with the delay in InputAttributes, moves to the next interactable
 * button and raises onInputAction. The selection is shown through the shared highlight from
 * GameInfoManager. Display shows or hides the container, resets the selection to -1, picks the
 * first usable button and raises onDisplayAction. Awake initializes GameInfoManager, sets each
 * button's initial highlight state, and selects button 0 at the end of the frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using Animator = UnityEngine.Animator;

public class Menu : MonoBehaviour 
{
	public delegate void InputAction(int aPositiveAction);
	public delegate void DisplayAction(bool aDisplayed);

	#region Inspector Visible Vars
	[SerializeField]
	private string menuName;
	[SerializeField]
	private MENU_DIRECTION menuDirection;
	[SerializeField]
	private bool autoHighlight = true;
	[SerializeField]
	private GameObject container;
	[SerializeField]
	private Button[] buttons;
	[SerializeField]
	private Menu[] subMenus;
	[SerializeField]
	private Menu parentMenu;
	[SerializeField]
	private InputAttributes inputAttributes;
	#endregion

	#region Member Vars
	/// <summary>
	/// Set only when the menu is shown, from the flag passed to Display.
	/// </summary>
	private bool loadedAsSubMenu;

	#endregion

	public event InputAction onInputAction;
	public event DisplayAction onDisplayAction;

	#region Properties
	public string MenuName { get { return menuName; } }
	public MENU_DIRECTION MenuDirection { get { return menuDirection; } }
	public GameObject Container { get { return container; } }
	public Button[] Buttons { get { return buttons; } }
	public Menu[] SubMenus { get { return subMenus; } }
	public Menu ParentMenu { get { return parentMenu; } set { parentMenu = value; } }
	public int CurrentIndex { get { return inputAttributes.CurrentSelection; } }
	/// <summary>
	/// Valid only while a button is selected, since CurrentSelection is -1 after Display resets it
	/// or after ResetMenu.
	/// </summary>
	public Button CurrentButton { get { return buttons[inputAttributes.CurrentSelection]; } }
	public MenuHighlight Highlight { get { return Singleton<GameInfoManager>.Instance.UniversalMenuHighlight; } }
	public bool LoadedAsSubMenu { get { return loadedAsSubMenu; } }
	public bool AutoHighlight { get { return autoHighlight; } }
	#endregion

	#region Unity Methods
	protected void Awake()
	{
		Singleton<GameInfoManager>.Instance.Initialize();

		if(autoHighlight)
		{
			// Every button starts unhighlighted or drawn as disabled; non-interactable buttons are
			// also skipped by UpdateSelection.
			foreach(Button b in buttons)
			{
				if(b.interactable)
					Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightButton(b, false);
				else
					Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.DisplayDisabledButton(b);
			}
		}

		StartCoroutine(FinishAwake());
	}

	private IEnumerator FinishAwake()
	{
		// The first selection waits until the end of the first frame, and takes effect only if
		// button 0 is interactable and not already selected.
		yield return new WaitForEndOfFrame();
		if(autoHighlight)
			HightlightMenuButton(0);
	}
	#endregion

	#region Public Methods
	public void ProcessMenuNavigation(NetPlayer aInputDevice)
	{
		// A menu with no buttons ignores input.
		if(buttons.Length > 0)
		{
			float resultVector = InputUtilities.GetMenuInput(menuDirection, aInputDevice);

			// Input is acted on only once CurrentDelay has reached Delay, and each move sets it
			// back to 0; an axis within ±0.1 then does nothing.
			if(inputAttributes.CurrentDelay >= inputAttributes.Delay)
			{
				if(resultVector > 0.1f)
				{
					UpdateSelection(1);
					if(onInputAction != null)
						onInputAction(1);
					inputAttributes.CurrentDelay = 0;
				}
				else if(resultVector < -0.1f)
				{
					UpdateSelection(-1);
					// Listeners receive 0, not -1, for a move in the negative direction.
					if(onInputAction != null)
						onInputAction(0);
					inputAttributes.CurrentDelay = 0;
				}
			}
			else if(resultVector == 0)
				inputAttributes.CurrentDelay = inputAttributes.Delay;
			else
				inputAttributes.CurrentDelay += NetTime.deltaTime;
		}
	}

	private void UpdateSelection(int aDirection)
	{
		// Steps from the current index in aDirection until an interactable button is found. With 4
		// buttons at index 3 moving +1, cycling wraps 4 to 0; without cycling the index stays 3
		// and the search ends. Steps are capped at buttons.Length, and a non-interactable result
		// is ignored by HightlightMenuButton.
		int newSelection = inputAttributes.CurrentSelection;
		int steps = 0;
		do
		{
			newSelection += aDirection;
			if(newSelection < 0 || newSelection >= buttons.Length)
				if(inputAttributes.Cycles)
					newSelection = (int) Mathf.Repeat(newSelection, buttons.Length);
				else
				{
					newSelection = inputAttributes.CurrentSelection;
					break;
				}
			if(buttons[newSelection].interactable)
				break;
		}while(newSelection != inputAttributes.CurrentSelection && ++steps < buttons.Length);

		if(newSelection != inputAttributes.CurrentSelection)
			HightlightMenuButton(newSelection);
	}

	public void HightlightMenuButton(int aSelection)
	{
		// Re-selecting the current index or a non-interactable button does nothing. The old button
		// is unhighlighted only if its index is in range, which skips -1. The sound and new
		// highlight need autoHighlight.
		if(inputAttributes.CurrentSelection != aSelection)
			if(buttons[aSelection].interactable)
			{
				if(autoHighlight)
					if(inputAttributes.CurrentSelection >= 0 && inputAttributes.CurrentSelection < buttons.Length)
						Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightButton(buttons[inputAttributes.CurrentSelection], false);
				inputAttributes.CurrentSelection = aSelection;
				if(autoHighlight)
				{
					AudioController.PlayOneShot(Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightSoundName, transform.position);
					Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightButton(buttons[inputAttributes.CurrentSelection], true);
				}
			}
	}

	/// <summary>
	/// The default -1 clicks the current selection; a non-negative index past the end of the array
	/// is ignored.
	/// </summary>
	public void ClickButton(int aButtonIndex = -1)
	{
		if(aButtonIndex >= 0)
		{
			if(buttons.Length > aButtonIndex)
				buttons[aButtonIndex].onClick.Invoke();
		}
		else
			buttons[inputAttributes.CurrentSelection].onClick.Invoke();
	}

	public bool IsMenuHorizontal() { return menuDirection == MENU_DIRECTION.horizontal; }

	public void Display(bool aDisplay, bool aLoadedAsSubMenu = false)
	{
		container.SetActive(aDisplay);
		if(aDisplay)
		{
			loadedAsSubMenu = aLoadedAsSubMenu;
			if(inputAttributes.CurrentSelection > 0)
				Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightButton(buttons[inputAttributes.CurrentSelection], false);
			// Resetting to -1 ensures the following selection always counts as a change, even for
			// button 0.
			inputAttributes.CurrentSelection = -1;
			// Needs at least one button, since buttons[0] is read. When button 0 is unusable or
			// autoHighlight is off, the search starts forward from -1.
			if(buttons[0].interactable && autoHighlight)
				HightlightMenuButton(0);
			else
				UpdateSelection(1);
		}

		// Listeners are notified both when the menu is shown and when it is hidden.
		if(onDisplayAction != null)
			onDisplayAction(aDisplay);
	}

	public void ResetMenu()
	{
		// Forgets the index only; any highlight already drawn stays as it is.
		inputAttributes.CurrentSelection = -1;
	}
	#endregion

	[System.Serializable]
	public class InputAttributes
	{
		[SerializeField]
		[Tooltip("Does input cycle in the menu")]
		private bool cycles;
		/// <summary>
		/// Runtime-only and not serialized; starts at 0, so the first input after load waits for
		/// the delay unless the axis was released first.
		/// </summary>
		private float currentInputDelay = 0;
		[SerializeField]
		[Tooltip("Delay between processed input")]
		private float delay = 0.2f;
		/// <summary>
		/// -1 means no button is selected.
		/// </summary>
		private int currentSelection = -1;

		public float Delay { get { return delay; } }
		public bool Cycles { get { return cycles; } }
		public float CurrentDelay { get { return currentInputDelay; } set { currentInputDelay = value; } }
		public int CurrentSelection { get { return currentSelection; } set {currentSelection = value; } }
	}
}
