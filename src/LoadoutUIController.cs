/*
 * Per-player controller for a loadout station: it holds the player's description and input device,
 * the jumper character and its platform, and the door animators, and drives flow through string
 * messages sent to a StateMachine. Initialize must run first: it fetches the StateMachine and
 * OmniUIController and records the default profile name. InitializeJumper stores the jumper, its
 * sprite renderers and the door animators used by the sorting, position and door methods. The
 * parameterless OpenDoor and CloseDoor go through the shared data, while OpenDoor(bool) animates
 * this station's own doors. Reset either ends profile editing or restores the UI, doors and state
 * machine.
 */
using UnityEngine;

public class LoadoutUIController : MonoBehaviour
{
	[SerializeField]
	private ProfileEditorData profileEditorData;

	[HideInInspector]
	public float currentInputDelay = 0;
	[HideInInspector]
	public bool hasActivePlayer = false;
	[HideInInspector]
	public bool equipmentLoaded = false;
	[HideInInspector]
	public OmniUIController omniUI;

	private GameObject jumper;
	private GameObject jumperPlatform;
	private Vector3 jumperOriginalPosition;

	private Animator doorOverlayAnimator;
	private Animator doorUnderlayAnimator;

	private SpriteRenderer jumperLegs;
	private SpriteRenderer jumperTorso;
	private SpriteRenderer jumperIcon;

	private LoadoutSharedData loadoutSharedData;
	private InputWeaponManager weaponManager;
	private GooManager gooManager;
	private StateMachine stateMachine;

	private PlayerDescription playerDescription;
	private NetPlayer inputDevice;
	private bool voted = false;
	private bool returningToPreviousMenu = false;

	private string defaultProfileName;

	#region Properties
	public PlayerDescription PlayerDescription
	{
		get { return playerDescription; }
		set
		{
			playerDescription = value;
			// Setting the description also caches its input device and assigns the stored jumper
			// as its Player, so InitializeJumper must have run for that link to hold a real
			// object.
			inputDevice = playerDescription.InputDevice;
			playerDescription.Player = jumper;
		}
	}

	public void SaveProfile()
	{
		Singleton<GameInfoManager>.Instance.SavePlayerProfile(playerDescription);
	}

	private void GoBackState()
	{
		stateMachine.ReceiveMessage("Back");
	}

	private void GoNextState()
	{
		stateMachine.ReceiveMessage("Finished");
	}

	public LoadoutSharedData SharedData { get { return loadoutSharedData; } }
	public int PlayerNumber { get { return playerDescription.playerNumber; } }
	public NetPlayer Input { get { return inputDevice; } }
	public StateMachine StateMachine { get { return stateMachine; } }
	public GameObject Jumper { get { return jumper; } }
	public GameObject Platform {get { return jumperPlatform; } }
	public bool ReturningToMenu { get { return returningToPreviousMenu; } set { returningToPreviousMenu = value; } }
	public ProfileEditorData ProfileEditorData { get { return profileEditorData; } }
	#endregion

	public void Initialize(LoadoutSharedData aLoadoutSharedData)
	{
		loadoutSharedData = aLoadoutSharedData;
		voted = false;

		stateMachine = GetComponent<StateMachine>();
		omniUI = GetComponent<OmniUIController>();
		omniUI.Initialize(loadoutSharedData.WeaponSupplier, loadoutSharedData.UtilitySupplier, loadoutSharedData.SkinSupplier);
		// Captures whatever text the name field shows at initialization so ResetUI can restore it
		// later.
		defaultProfileName = omniUI.profileNameField.text;
	}

	public void InitializeJumper(GameObject aJumper, GameObject aJumperPlatform, 
		GameObject aDoorOverlay, GameObject aDoorUnderlay)
	{
		jumper = aJumper;
		jumperPlatform = aJumperPlatform;
		// The jumper must have children with exactly these names; the torso is looked up through
		// TorsoAnchor beneath the legs, not directly under the jumper.
		jumperLegs = jumper.transform.FindChild("Jumper_Legs").GetComponent<SpriteRenderer>();
		jumperTorso = jumperLegs.transform.FindChild("TorsoAnchor").transform.FindChild("Jumper_Torso").GetComponent<SpriteRenderer>();
		jumperIcon = jumper.transform.FindChild("Indicator Icon").GetComponent<SpriteRenderer>();
		ChangeJumperSortingLayer(SORT_LAYER.inactive);
		// Recorded once here so ReturnToOriginalPosition can move the jumper back later.
		jumperOriginalPosition = jumper.transform.position;

		doorOverlayAnimator = aDoorOverlay.GetComponent<Animator>();
		doorUnderlayAnimator = aDoorUnderlay.GetComponent<Animator>();
	}

	public void ChangeJumperSortingLayer(SORT_LAYER aSortLayer)
	{
		// Active puts legs and torso on "Actor" and the icon on "UI"; inactive puts all three on
		// "LoadoutActor"; any other value changes nothing.
		switch(aSortLayer)
		{
			case SORT_LAYER.active:
				jumperLegs.sortingLayerName = "Actor";
				jumperTorso.sortingLayerName = "Actor";
				jumperIcon.sortingLayerName = "UI";
				break;
			case SORT_LAYER.inactive:
				jumperLegs.sortingLayerName = "LoadoutActor";
				jumperTorso.sortingLayerName = "LoadoutActor";
				jumperIcon.sortingLayerName = "LoadoutActor";
				break;
		}
	}

	public void ReturnToOriginalPosition()
	{
		jumper.transform.position = jumperOriginalPosition;
		// After being moved back, the jumper is paused through its own state machine, idled facing
		// left, and has its weapon manager disabled.
		jumper.GetComponent<StateMachine>().ReceiveMessage("PausePlayer");
		jumper.GetComponent<PlayerSharedData>().IdleInDirection(ANGLE_4.LEFT, true, true);
		jumper.GetComponent<InputWeaponManager>().enabled = false;
	}

	public void OpenDoor()
	{
		// Delegates to the shared data instead of animating this station's doors, which is what
		// the bool overload below does.
		loadoutSharedData.OpenDoor(true);
	}

	public void CloseDoor()
	{
		loadoutSharedData.OpenDoor(false);
	}

	public void Ready()
	{
		voted = true;
		// Marks this station as voted, reports the vote and plays the ready sound, then hides the
		// jumper.
		PlayerVotingManager.Instance.Vote(0, voted);
		PlayerVotingManager.Instance.PlayReadySound();
		jumper.SetActive(false);
	}

	public void OpenDoor(bool aOpen)
	{
		if(aOpen)
		{
			// The opposite trigger is cleared first because Animator triggers stay set until
			// consumed, and a leftover Close would fire after the Open.
			doorOverlayAnimator.ResetTrigger("Close");
			doorUnderlayAnimator.ResetTrigger("Close");
			doorOverlayAnimator.SetTrigger("Open");
			doorUnderlayAnimator.SetTrigger("Open");
			AudioController.PlayOneShot("event:/Doors/SHIP-DoorClose", transform.position);
		}
		else
		{
			doorOverlayAnimator.ResetTrigger("Open");
			doorUnderlayAnimator.ResetTrigger("Open");
			doorOverlayAnimator.SetTrigger("Close");
			doorUnderlayAnimator.SetTrigger("Close");
			AudioController.PlayOneShot("event:/Doors/SHIP-DoorOpen", transform.position);
		}
	}

	public void ResetUI()
	{
		// Restores the name captured in Initialize, clears banner and icon, and sets the
		// background to white.
		omniUI.profileNameField.text = defaultProfileName;
		omniUI.DisplayBanner("Clear");
		omniUI.DisplayIcon("Clear");
		omniUI.ColorBackground(Color.white);
	}

	public void Reset()
	{
		hasActivePlayer = false;

		// While a profile is being edited, Reset only finishes the edit and leaves the omni UI,
		// doors and state machine as they are; hasActivePlayer is cleared in both branches.
		if(profileEditorData.IsEditting)
			profileEditorData.FinishEditting(true);
		else
		{
			// Visuals are reset and the door closed before the state machine receives "Reset".
			omniUI.Reset();
			OpenDoor(false);
			ResetUI();

			stateMachine.ReceiveMessage("Reset");
		}
	}
}
