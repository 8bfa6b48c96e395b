/*
 * Drives a backpack object that is either held or lying loose. Initialize caches sibling
 * components and, unless the mission is complete, starts a looping alert sound. PickedUp and
 * Dropped switch between two modes: held has the collider and modification checks off and damage
 * effects cleared, while loose has the collider on, invincibility, a raised alert sound and a
 * push. While loose and nearly still, Update starts a coroutine that replays an indicator
 * animation until pickup. Initialize must run before the other members, because they use the
 * components it fetches.
 */
using FMODUnity;
using FMOD.Studio;
using System.Collections;
using UnityEngine;

public class BackpackController : MonoBehaviour
{
	[HeaderAttribute("FMOD Events")]
	[EventRefAttribute]
	[SerializeField]
	private string backpackAlertSoundName;

	/// <summary>
	/// Its "state" parameter is set to 1 on a drop and to 0 when the indicators are turned off.
	/// </summary>
	private EventInstance alertSound;

	[HideInInspector]
	public Health health;

	[ReadOnly]
	public bool isIngested;

	[HideInInspector]
	public bool missionComplete;

	[SerializeField]
	private GameObject indicatorUI;

	[SerializeField]
	private GameObject contextUI;

	[SerializeField]
	private Light backpackLight;

	[SerializeField]
	private SpriteRenderer spriteToCheck;

	[SerializeField]
	private float timedInvincibility = 1f;

	[SerializeField]
	private float indicatorRepeatRate = 2f;

	private Rigidbody2DExtended objectRigidbody;

	private Animator animator;

	private Coroutine repeatingIndicatorCoroutine;

	/// <summary>
	/// Starts true, so Update cannot start the indicator coroutine before the first Dropped call.
	/// </summary>
	private bool isHeld = true;

	/// <summary>
	/// The first PickedUp call skips the pickup sound; every later call plays it.
	/// </summary>
	private bool isFirstPickup = true;

	private CheckForModification modificationCheck;

	private Collider2D collider;

	private StateMachine parentStateMachine;

	/// <summary>
	/// Update snaps the light back to this position whenever its local z is not -0.2.
	/// </summary>
	private static Vector3 lightLocalPosition = new Vector3(0f, 0f, -2f);

	public Rigidbody2DExtended Rigidbody
	{
		get
		{
			return objectRigidbody;
		}
	}

	public StateMachine StateMachine
	{
		get
		{
			return parentStateMachine;
		}
	}

	public Collider2D BackpackCollider
	{
		get
		{
			return collider;
		}
	}

	public bool IsInDeath
	{
		get
		{
			return health.isDead || health.isDying;
		}
	}

	public bool IsDead
	{
		get
		{
			return health.isDead;
		}
	}

	public bool IsDying
	{
		get
		{
			return health.isDying;
		}
	}

	public CheckForModification ModificationCheck
	{
		get
		{
			return modificationCheck;
		}
	}

	public bool IsHeld
	{
		get
		{
			return isHeld;
		}
	}

	/// <summary>
	/// Also reports true while this component is disabled, whatever the sprite's visibility.
	/// </summary>
	public bool IsVisible
	{
		get
		{
			return spriteToCheck.isVisible || !base.enabled;
		}
	}

	/// <summary>
	/// Fills the cached fields the other members read. missionComplete must already be set for it
	/// to suppress the alert sound.
	/// </summary>
	public void Initialize(InitLevelSharedData aLevelSharedData)
	{
		health = GetComponent<Health>();
		health.Initialize(aLevelSharedData.GameUI.BackpackHealthUI, true);
		modificationCheck = GetComponent<CheckForModification>();
		animator = GetComponent<Animator>();
		collider = GetComponent<Collider2D>();
		parentStateMachine = GetComponent<StateMachine>();
		if (!missionComplete)
		{
			alertSound = RuntimeManager.CreateInstance("event:/Backpack/BACKPACK_ALERT");
			AudioController.Start(alertSound, "state", 0f);
		}
		objectRigidbody = GetComponent<Rigidbody2DExtended>();
		// Sets a z of -0.2 while keeping local x and y; Update resets the
		// light to (0, 0, -2) whenever z differs from -0.2.
		backpackLight.transform.localPosition = new Vector3(backpackLight.transform.localPosition.x, backpackLight.transform.localPosition.y, -0.2f);
	}

	private void Update()
	{
		// While any desync flag is set, this forces invincibility every frame, overriding the
		// reset in PickedUp.
		if (NetSync.DesyncFlags != 0)
		{
			health.isInvincible = true;
		}
		// Needs all four conditions. For example, a backpack sliding at speed 0.7 gets no
		// indicator until it slows below 0.5, and a second coroutine is never started while the
		// first handle is held.
		if (health.health > 0 && !isHeld && repeatingIndicatorCoroutine == null && Rigidbody.Velocity.magnitude < (Fixed32)0.5f)
		{
			repeatingIndicatorCoroutine = StartCoroutine(RepeatingIndicator());
		}
		if (backpackLight.transform.localPosition.z != -0.2f)
		{
			backpackLight.transform.localPosition = lightLocalPosition;
		}
	}

	/// <summary>
	/// Unlocks the rigidbody, which releases the lock set by EnableFloating. The collider and
	/// modification checks are disabled last, after the state machine has been told to idle.
	/// </summary>
	public void PickedUp(bool aDisable = false)
	{
		Rigidbody.ResetVelocity();
		Rigidbody.Locked = false;
		isHeld = true;
		if (isFirstPickup)
		{
			isFirstPickup = false;
		}
		else
		{
			AudioController.PlayOneShot("event:/Backpack/BACKPACK_PICKUP", base.transform.position);
		}
		if (aDisable)
		{
			DisableBackpackAndUI();
		}
		modificationCheck.ClearModifications();
		health.RemoveAllDOTs();
		health.isInvincible = false;
		// Sends Idle only when the current state is not already BackpackIdle.
		if (parentStateMachine.CurrentState.GetType() != typeof(BackpackIdle))
		{
			parentStateMachine.ReceiveMessage("Idle");
		}
		collider.enabled = false;
		modificationCheck.enabled = false;
	}

	/// <summary>
	/// Uses permanent invincibility if asked, otherwise the timed invincibility from the inspector,
	/// then re-enables the collider and modification checks.
	/// </summary>
	public void Dropped(Vector3 aForce = default(Vector3), bool aDisable = false, bool aPermanentInvincibility = false)
	{
		isHeld = false;
		if (aPermanentInvincibility)
		{
			health.isInvincible = true;
		}
		else
		{
			health.ActivateTimedInvincibility(timedInvincibility);
		}
		if (HiveManager.Instance.GameUI != null)
		{
			HiveManager.Instance.GameUI.BackpackHealthUI.DisplayUI = true;
		}
		animator.ResetTrigger("Idle");
		animator.SetTrigger("Icon Indicate");
		// A dead or dying backpack does not raise the alert sound.
		if (!IsInDeath)
		{
			AudioController.SetParameterValue(alertSound, "state", 1f);
		}
		if (aDisable)
		{
			DisableBackpackAndUI();
		}
		collider.enabled = true;
		modificationCheck.enabled = true;
		modificationCheck.ResetCooldown();
		// default(Vector3) is the zero vector, so Dropped() with no force pushes (0, -1) instead.
		if (aForce != default(Vector3))
		{
			objectRigidbody.AddForce((FixedVector2)aForce);
		}
		else
		{
			objectRigidbody.AddForce((FixedVector2)Vector3.down);
		}
	}

	/// <summary>
	/// Only the first call while unlocked sends Float; later calls do nothing until PickedUp
	/// unlocks the rigidbody.
	/// </summary>
	public void EnableFloating()
	{
		if (!objectRigidbody.Locked)
		{
			objectRigidbody.Locked = true;
			parentStateMachine.ReceiveMessage("Float");
		}
	}

	private IEnumerator RepeatingIndicator()
	{
		// Runs until pickup; the handle is cleared when the loop ends or in DisableBackpackAndUI,
		// so a later drop can restart it.
		while (!isHeld)
		{
			animator.ResetTrigger("Idle");
			animator.SetTrigger("Indicate");
			yield return NetWaitFor.Seconds(this, indicatorRepeatRate);
		}
		repeatingIndicatorCoroutine = null;
	}

	/// <summary>
	/// Hides the health and context UI, stops the indicator loop and returns the animator to Idle.
	/// PickedUp and Dropped call it when aDisable is true.
	/// </summary>
	public void DisableBackpackAndUI()
	{
		if (HiveManager.Instance.GameUI != null)
		{
			HiveManager.Instance.GameUI.BackpackHealthUI.DisplayUI = false;
		}
		contextUI.SetActive(false);
		if (repeatingIndicatorCoroutine != null)
		{
			StopCoroutine(repeatingIndicatorCoroutine);
			repeatingIndicatorCoroutine = null;
		}
		animator.ResetTrigger("Indicate");
		animator.ResetTrigger("Icon Indicate");
		animator.SetTrigger("Idle");
		AudioController.SetParameterValue(alertSound, "state", 0f);
	}

	/// <summary>
	/// Only sets the alert's state parameter to 0, the same as the last step of
	/// DisableBackpackAndUI.
	/// </summary>
	public void TurnOffIndicatorUI()
	{
		AudioController.SetParameterValue(alertSound, "state", 0f);
	}

	private void OnDestroy()
	{
		UnloadFMODEvent();
	}

	/// <summary>
	/// Stops the alert immediately; OnDestroy calls it so the sound does not outlive the object.
	/// </summary>
	public void UnloadFMODEvent()
	{
		if (alertSound != null)
		{
			AudioController.Stop(alertSound, "state", 0f, STOP_MODE.IMMEDIATE);
		}
	}

	public void EnableLight(bool aIsDarkLevel)
	{
		backpackLight.enabled = aIsDarkLevel;
	}
}
