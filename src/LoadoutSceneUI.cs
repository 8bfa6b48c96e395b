/*
 * Holds inspector references to the loadout scene's sub-controllers, buttons and menus, and
 * exposes them read-only. Its one behaviour is DisplayMenu, which tracks the current menu and
 * shows or hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;

public class LoadoutSceneUI : MonoBehaviour 
{
	#region Inspector Serialized Variables
	[SerializeField]
	private LoadoutSceneOnlineUI onlineUI;
	[SerializeField]
	private FadeUI cover;
	[SerializeField]
	private LoadoutChallengeUI challengeUI;
	[SerializeField]
	private CountdownTimerUI countdownTimerUI;
	[SerializeField]
	private ChatController chatUI;
	[SerializeField]
	private LeaderboardsUIController leaderboardsUI;
	[SerializeField]
	private FadeUI fadeUI;

	[Header("Buttons")]
	[SerializeField]
	private Button onlineVisibilityButton;
	[SerializeField]
	private Button modeSwitchButton;
	[SerializeField]
	private Button matchmakerButton;
	[SerializeField]
	private Button leaderboardsToggleButton;

	[Header("Menus")]
	[SerializeField]
	private Menu modeSwitchMenu;
	[SerializeField]
	private Menu kickMenu;
	[SerializeField]
	private Menu leaveMenu;

	/// <summary>
	/// Not serialized; starts null and is set only when DisplayMenu receives a menu.
	/// </summary>
	private Menu currentMenu;
	#endregion

	#region Properties
	public LoadoutSceneOnlineUI OnlineUI { get { return onlineUI; } }
	public FadeUI Cover { get { return cover; } }
	public LoadoutChallengeUI ChallengeUI { get { return challengeUI; } }
	public CountdownTimerUI CountdownTimer { get { return countdownTimerUI; } }
	public ChatController ChatUI { get { return chatUI; } }
	public LeaderboardsUIController LeaderboardsUI { get { return leaderboardsUI; } }
	public FadeUI FadeUI { get { return fadeUI; } }
	public Button OnlineVisibilityButton { get { return onlineVisibilityButton; } }
	public Button ModeSwitchButton { get { return modeSwitchButton; } }
	public Button MatchmakerButton { get { return matchmakerButton; } }
	public Button LeaderboardsToggleButton { get { return leaderboardsToggleButton; } }
	public Menu ModeSwitchMenu { get { return modeSwitchMenu; } }
	public Menu KickMenu { get { return kickMenu; } }
	public Menu LeaveMenu { get { return leaveMenu; } }
	public Menu CurrentMenu { get { return currentMenu; } }
	#endregion

	#region Public Methods
	/// <summary>
	/// A non-null menu becomes current before being shown or hidden; with no menu the call acts on
	/// the last one given, so at least one menu must have been passed earlier, since currentMenu
	/// starts null.
	/// </summary>
	public void DisplayMenu(bool aDisplay, Menu aNewMenu = null)
	{
		if(aNewMenu != null) {currentMenu = aNewMenu; }

		currentMenu.Display(aDisplay);
	}
	#endregion
}
