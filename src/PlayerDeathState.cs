/*
 * Runs the player's death and respawn. Entering marks the player dead, records the loss, disables
 * weapons, utilities and input, clears movement, drops the backpack, spawns an explosion and
 * starts SetDeadTimer. That coroutine waits for the death animation, hides and detaches the body
 * and drops gibs. It then either fails the mission or parks the body, and finally sets
 * deathAnimFinished, which DoAction waits for. DoAction counts down, then spawns a BeamIn that
 * follows the backpack; when the beam finishes it teleports the player back and sends "Revive".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This state is for when the player die. It will play the death animation and if the player has not reached the last
/// mission. Then it will either play a respawn animation when it's at base or send a incoming drop beacon when it's in
/// the field. In either situation. The player will have a short delay before respawning
/// </summary>
public class PlayerDeathState : State
{
	[SerializeField]
	GameObject beamInObject;
	
	[SerializeField]
	string jumperDeathSound;
	

	[SerializeField]
	Animator playerLegAnimator;
	
	[SerializeField]
	Animator playerTorsoAnimator;
	
	[SerializeField]
	SpriteRenderer[] playerRenderers;
	
	[SerializeField]
	float rumbleTime;
	
	[SerializeField]
	GameObject explosionPrefab;

	[SerializeField]
	PlayerStats.StatType deathStat;

	// Guaranteed to be disabled in the time the player starts the death state
	GameObject[] gibs;

	public bool IsBeaming
	{
		get
		{
			return isBeaming;
		}
	}
	
	Explosion explosion;
	/// <summary>
	/// Set when the death animation ends, not when the player dies, so the respawn countdown starts
	/// after the animation.
	/// </summary>
	float timeOfDeath;

	/// <summary>
	/// Null until the countdown ends and a living backpack exists. While it is set, DoAction keeps
	/// the beam on the backpack instead of counting down.
	/// </summary>
	BeamIn beamIn;

	PlayerStats stats;
	private bool isBeaming;

	/// <summary>
	/// Gates DoAction until SetDeadTimer has run to its end.
	/// </summary>
	private bool deathAnimFinished;
    [HideInInspector]
    public PlayerUIController playerUI;
	/// <summary>
	/// Set once the countdown reaches zero. After that, the respawn UI block in DoAction is
	/// skipped.
	/// </summary>
	private bool respawning;

	[SerializeField]
	float timedInvincibility = 1;

	private bool missionEnding;
	private PlayerSharedData playerSharedData;
    [HideInInspector]
	public bool canRespawn = true;

    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("Revive");
        return keys;
    }

    public override void Initialize()
    {
        base.Initialize();

        stats = GetComponent<PlayerStats>();
        playerSharedData = GetComponent<PlayerSharedData>();

        if (playerSharedData.PlayerDescription != null &&
            playerSharedData.PlayerDescription.palette != null)
        {
            // Gibs are fetched only when a description with a palette exists; otherwise gibs stays
            // null.
            gibs = GetComponent<GibController>().GetGibs(playerSharedData.PlayerDescription.palette.jumperType);
        }
    }

    public override void DoEnable()
    {
        deathAnimFinished = false;
        respawning = false;
        playerSharedData.Health.isDead = true;
		playerSharedData.ReturnToBackpack.MarkedToTeleport = false;
		
		stats.AddStat(deathStat);
		stats.AddJumperLost(playerSharedData.PlayerDescription.JumperName);
		
		// Play Death Animation
		playerLegAnimator.SetTrigger("Death");
		playerTorsoAnimator.SetTrigger("Death");

		playerSharedData.WeaponManager.OnDeath();
		playerSharedData.WeaponManager.EnableWeapon(false);

		playerSharedData.UtilityManager.OnDeath();
		playerSharedData.UtilityManager.EnableUtility(false);

        playerSharedData.PlayerDescription.CanInput = false;

        Phys2dSharedData data = playerSharedData.PhysSharedData;
        AudioController.PlayOneShot("event:/Death/" + jumperDeathSound, data.playerTransform.position);
		
		// Reset Speed
		data.lastHorizontalSpeed = 0;
	    data.horizontalSpeed = 0;
        data.verticalSpeed = 0;
		data.lastMovingLeft = false;
		data.lastMovingRight = false;
		data.IsFalling = false;
		data.tempIsJumping = false;
		data.lastHorizontalDirection = FixedVector2.zero;

        if (playerSharedData.PlayerBackpack.HasBackpack)
        {
            playerSharedData.PlayerBackpack.DropBackpack(Vector3.zero, false, false);
        }

        SpawnPlayerExplosion();
		
		StartCoroutine(SetDeadTimer());

        NetRandom.Log("PlayerDeathState:DoEnable");
    }

	IEnumerator SetDeadTimer()
	{
		// Everything after this, including the countdown start, waits for the leg animator's Death
		// animation.
		yield return StartCoroutine(MecanimAnimator.WaitForAnimation(playerLegAnimator, "Death", 0, null, this));
		timeOfDeath = NetTime.time;
        
        // Display the canvas after the death animation
		playerUI.DisplayRespawnUI((canRespawn && HiveManager.Instance.Backpack != null) && !HiveManager.Instance.Backpack.IsDead);
		
		// Make player invisible
		for (int count = 0; count < playerRenderers.Length; count++)
		{
			playerRenderers[count].enabled = false;
		}

		// Call DetachFromCamera because the camera no longer checks for disabled components
		DetatchFromCamera(gameObject);

        // Gibs drop at the death position before ReturnToBody moves the body away.
        Singleton<LootDropper>.Instance.DropObjects(transform.position, gibs);
        
        // Call end mission
        if (HiveManager.Instance.IsMissionFailed)
        {
            // On mission failure, the camera anchor is cleared and the level is told, unless the
            // game is already ending. The body is not moved in this branch.
            if (HiveManager.Instance.LevelSharedData != null &&
                !HiveManager.Instance.LevelSharedData.GameEnding)
            {
                Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor = null;
                HiveManager.Instance.LevelStateMachine.ReceiveMessage("MissionFailed");
            }
        }
        else
        {
            ReturnToBody();

			if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount == 1 && HiveManager.Instance.Backpack != null)
			{
				HiveManager.Instance.Backpack.StateMachine.ReceiveMessage("Hover");
			}
        }

		// DoAction stays gated until this rumble has finished.
		yield return StartCoroutine(RumbleController(1));

        deathAnimFinished = true;
        playerUI.ClearName();
	}

    void ReturnToBody()
    {
		// Starts a camera change, passing 2 seconds as the delay, when the backpack is dead,
		// draterex reports online, or respawning is blocked. ChangeCamera runs up to its first
		// wait before the body is moved.
		if ((HiveManager.Instance.Backpack != null && HiveManager.Instance.Backpack.IsDead) || (draterex.Status.isOnline || canRespawn == false))
		{
			StartCoroutine(ChangeCamera(2));
		}

		// The body is parked at (0, 50, 0) while dead.
		transform.position = new Vector3(0, 50, 0);
    }

    public override void DoAction()
    {
		// A blocked respawn is checked every tick before anything else, so no countdown or beam
		// happens while it holds.
		if (canRespawn == false)
		{
			playerUI.UpdateRespawnStatus(false, REINFORCEMENT_STATUS.blocked);
			return;
		}
		
		if (deathAnimFinished == false)
		    return;

		// Seconds left: with RespawnTimer 10, RespawnDivisor 2 and the animation ending at time
		// 100, the value at time 103 is 2. At 105 or later it is zero or less.
		float respawnTimer = timeOfDeath + (HiveManager.Instance.RespawnTimer / HiveManager.Instance.RespawnDivisor) - NetTime.time;
		
		if (respawnTimer <= 0)
		{
			// Respawn logic
			if (beamIn == null)
			{
				// If the backpack is dead here, respawning is still set, so the UI block below
				// stops running. This branch then retries each tick until a BeamIn can be created.
				respawning = true;
				
				if (HiveManager.Instance.Backpack != null && HiveManager.Instance.Backpack.IsDead == false)
				{
				    GameObject obj = (GameObject)GameObject.Instantiate(beamInObject, Vector3.one * 500, Quaternion.identity);
					beamIn = obj.GetComponent<BeamIn>();
					beamIn.Initialize(gameObject, playerSharedData.PhysSharedData.hasTelefrag, playerSharedData.PlayerDescription.palette.colorizedEffects, playerSharedData.PlayerDescription.palette.colorizedLights);
					obj.transform.position = Vector3.up * beamIn.GetHalfHeight;
					isBeaming = true;
				}
			}
			else
			{
				// Each tick the beam follows the backpack's x, and its ground level sits below the
				// backpack. With a collider height of 2, that is 0.4 below when the backpack is
				// loose and 1.6 below when it is held.
				beamIn.SetXPosition(HiveManager.Instance.Backpack.transform.position.x);

				if (HiveManager.Instance.Backpack.IsHeld == false)
					beamIn.SetGroundLevel(HiveManager.Instance.Backpack.transform.position.y - playerSharedData.PhysSharedData.colliderSize.y/5);
				else
					beamIn.SetGroundLevel(HiveManager.Instance.Backpack.transform.position.y - playerSharedData.PhysSharedData.colliderSize.y/1.25f);

				transform.position = beamIn.GetTeleportPosition();
				// The player rides along at the beam's teleport position, moved 50 units along its
				// own forward axis.
				transform.Translate(Vector3.forward * 50);
				
				// Reset player position
				if (beamIn.GetFinished)
				{
					if (beamIn.Explosion != null)
					{
						// Rumble is full strength for BeamIn, half for BeamInTeleport, and absent
						// for other explosion types.
						switch (beamIn.ExplosionType)
						{
							case WeaponSupplier.eExplosionTypes.BeamIn:
								StartCoroutine(RumbleController(1));
								break;
							case WeaponSupplier.eExplosionTypes.BeamInTeleport:
								StartCoroutine(RumbleController(0.5f));
								break;
						}
					}
					
					// Make player visible
					for (int count = 0; count < playerRenderers.Length; count++)
					{
						playerRenderers[count].enabled = true;
					}

					playerSharedData.ReturnToBackpack.Teleport(beamIn.GetTeleportPosition(), false);
					beamIn.DestroyThis();

                    // When online, only the local player takes the camera anchor. Offline, the
                    // player rejoins the camera's averaging targets, undoing DetatchFromCamera.
                    if (draterex.Status.isOnline)
                    {
                        if (draterex.Slot.isLocal(playerSharedData.PlayerDescription.playerNumber))
                        {
                            Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor = this.gameObject;
                        }
                    }
                    else
                    {
                        // Change camera's anchor to the player
                        AttachToCamera(this.gameObject);
                    }

					playerLegAnimator.SetTrigger("Reset");

					if (playerSharedData.PlayerDescription.InputDevice.hasMouse == false)
					{
						// Only do this if the player is using a controller
						if (playerSharedData.PhysSharedData.IsFacingLeft == true)
							playerTorsoAnimator.SetTrigger("ResetLeft");
						else
							playerTorsoAnimator.SetTrigger("Reset");
					}

					parentStateMachine.ReceiveMessage("Revive");
                    playerUI.UpdateName();

					// With one player and a backpack not in its death, the revived player picks
					// the backpack up straight away.
					if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount == 1 &&
						HiveManager.Instance.Backpack.IsInDeath == false)
					{
						playerSharedData.PlayerBackpack.PickupBackpack(true);
					}
				}
			}
		}
		
		// Before respawning, the UI shows the countdown while at least 0.01 s remain and shows
		// incoming below that. A dead or missing backpack shows unavailable and deactivates the
		// player's object.
		if (respawning == false)
		{
			bool isBackpackAlive = (HiveManager.Instance.Backpack != null && HiveManager.Instance.Backpack.IsDead == false);
			playerUI.DisplayRespawnUI(isBackpackAlive);

			if (isBackpackAlive == true)
			{
				playerUI.UpdateIncomingCountdown(respawnTimer);
				
				if (respawnTimer >= 0.01f)
				{
					playerUI.UpdateRespawnStatus(true, REINFORCEMENT_STATUS.counting_down);
				}
				else
				{
					playerUI.UpdateRespawnStatus(true, REINFORCEMENT_STATUS.incoming);
				}
			}
			else
			{
				playerUI.UpdateRespawnStatus(false, REINFORCEMENT_STATUS.unavailable);
				gameObject.SetActive(false);
			}
		}
    }
    /// <summary>
    /// Waits aDelay seconds only when every player is dead and draterex is offline, clearing the
    /// anchor first in a relic room. If the camera is then anchored to this player,
    /// ChangeAnchorToPlayer is called when the backpack is missing or dead or respawning is
    /// blocked. Otherwise, and only when online, the camera anchors on the backpack.
    /// </summary>
    private IEnumerator ChangeCamera(float aDelay)
    {
        if (HiveManager.Instance.LevelSharedData.AreAllPlayersDead())
        {
            if (HiveManager.Instance.LevelSharedData.InRelicRoom)
            {
                Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor = null;
            }

            if (draterex.Status.isOnline == false)
            {
                yield return NetWaitFor.Seconds(this, aDelay);
            }
        }

        if (Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor == gameObject)
        {
            if (draterex.Status.isOnline)
            {
                if (HiveManager.Instance.Backpack == null ||
                    HiveManager.Instance.Backpack.IsDead ||
                    !canRespawn)
                {
                    Singleton<GameInfoManager>.Instance.MainCameraSharedData.ChangeAnchorToPlayer();
                }
                else
                {
                    Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor = Singleton<GameInfoManager>.Instance.FindBackpack();
                }
            }
            else if(HiveManager.Instance.Backpack == null ||
              HiveManager.Instance.Backpack.IsDead ||
              !canRespawn)
            {
                Singleton<GameInfoManager>.Instance.MainCameraSharedData.ChangeAnchorToPlayer();
            }
        }
    }

    void DetatchFromCamera(GameObject aObject)
    {
        FollowAveragingTargets followTarget = Singleton<GameInfoManager>.Instance.MainCameraAveragingTargets;
        followTarget.RemoveTarget(aObject);
    }

    void AttachToCamera(GameObject aObject)
    {
        FollowAveragingTargets followTarget = Singleton<GameInfoManager>.Instance.MainCameraAveragingTargets;
        followTarget.AddTarget(aObject);
    }

	/// <summary>
	/// Takes an Explosion from the pool for explosionPrefab, colours it with the palette and
	/// detonates it. Nothing spawns when no pool exists.
	/// </summary>
	void SpawnPlayerExplosion()
	{
		ObjectPool pool = HiveManager.Instance.GetPool(explosionPrefab);
		if (pool != null)
		{
			explosion = pool.GetObjectComponent<Explosion>();
			explosion.Setup(gameObject, transform.position, playerSharedData.PlayerDescription.palette.colorizedEffects, playerSharedData.PlayerDescription.palette.colorizedLights);
			explosion.Detonate(true);
		}
	}
	
	/// <summary>
	/// Passes the same amount for both vibration values, holds for rumbleTime, then stops.
	/// </summary>
	IEnumerator RumbleController(float aRumbleAmount)
	{
        playerSharedData.PlayerDescription.InputDevice.VibrateJoystick(aRumbleAmount, aRumbleAmount);
		yield return NetWaitFor.Seconds(this, rumbleTime);
        playerSharedData.PlayerDescription.InputDevice.StopVibration();
	}

    public void EnableSpawning(bool aEnableSpawning, bool aClearBeamIn)
    {
        canRespawn = aEnableSpawning;

        if (aClearBeamIn && beamIn != null)
        {
            beamIn.DestroyThis();
        }
    }
    
    /// <summary>
    /// Unity calls this when the component or its object is disabled. Stopping vibration here
    /// covers a rumble coroutine that is cut off, for example by gameObject.SetActive(false) in
    /// DoAction.
    /// </summary>
    void OnDisable()
    {
        if (playerSharedData.PlayerDescription != null)
        {
            playerSharedData.PlayerDescription.InputDevice.StopVibration();
        }
    }

    public override void DoDisable()
    {
        if (!playerSharedData.IsPaused)
        {
            playerSharedData.WeaponManager.EnableWeapon(true);
            playerSharedData.UtilityManager.EnableUtility(true);
        }

        if (beamIn != null) { beamIn.DestroyThis(); }
        playerSharedData.JetpackSharedData.ResetJetpackTime();
        isBeaming = false;

		// The player comes back at full health with timed invincibility, and regeneration restarts
		// if it is enabled.
		Health health = playerSharedData.Health;
        health.isDead = false;
		health.health = health.maxHealth;
		health.HealthUI.UpdateHealthSlider(health.health, health.maxHealth);
		health.ActivateTimedInvincibility(timedInvincibility);

        if (health.regeneratesHealth)
        {
            health.StartHealthRegen();
        }

        playerUI.DisplayActiveUI();

        NetRandom.Log("PlayerDeathState:DoDisable");
    }
}
