/*
 * Runs jetpack flight. On entry it leaves at once with Finished if jetpacks are disabled.
 * Otherwise it seeds the vertical timer from any knockback, clears the knockback and starts a
 * looping sound. On each frame it updates boosters and animation, places the sound and drains
 * fuel. While fuel remains, it accelerates along the horizontal packet and upward toward
 * maxVerticalSpeed, snapping to walls, the roof and sloped floors. Once fuel runs out, Descend
 * bleeds off vertical speed until a roof hit or a speed of 0 or less sends Finished. On exit it
 * hides the boosters and stops the sound.
 */
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.UI;

public class JetpackMovement : State 
{
	protected Phys2dSharedData data;
	protected JetpackSharedData jetpackData;

	protected Animator[] bodyAnimators;
	protected Animator[] jetpackAnimators;

	/// <summary>
	/// activated is false until the first animation call, which fires Activate_Standard once.
	/// </summary>
	private bool activated;
	/// <summary>
	/// facingNewDirection is the facing last animated. A change fires Idle_Standard.
	/// </summary>
	private bool facingNewDirection;

	#region Public Methods

	[Header("FMOD Events")]
	[FMODUnity.EventRef]
	[SerializeField] private string jetpackSoundName;

	private EventInstance jetSoundLoop;

	/// <summary>
	/// verticalSpeedAcceleration is how fast the vertical lerp factor grows per second.
	/// momentumLoss is the speed lost per second while descending.
	/// </summary>
	[SerializeField] private float verticalSpeedAcceleration = 1f;
	[SerializeField] private float maxVerticalSpeed = 10f;
	[SerializeField] private float momentumLoss = 1f;

	public override List<string> SetupTransitionKeys ()
	{
		List<string> keys = new List<string> ();
		keys.Add ("Finished");
		return keys;
	}

	public override void Initialize()
	{
        base.Initialize();
        PlayerSharedData playerShared = GetComponent<PlayerSharedData>();
        data = playerShared.PhysSharedData;

        bodyAnimators = playerShared.MasterAnimator.animators;
        jetpackAnimators = playerShared.MasterAnimator.optionalAnimators;
        jetpackData = GetComponent<JetpackSharedData>();

		jetpackData.BoosterLeft.SetActive(false);
		jetpackData.BoosterRight.SetActive(false);
	}

	public override void DoEnable ()
	{
		if (!HiveManager.Instance.LevelSharedData.JetpacksEnabled)
		{
			parentStateMachine.ReceiveMessage("Finished");
			return;
		}

        if (data.KnockbackVelocity != FixedVector2.zero)
        {
            // Knockback y divided by the maximum speed, clamped to [0, max]. A y of 5 with max 10
            // gives 0.5, so the climb starts halfway. A downward knockback gives 0.
            data.verticalTimer = FixedMath.Clamp(data.KnockbackVelocity.y / (Fixed32)maxVerticalSpeed, 0, maxVerticalSpeed);
        }
        else
        {
            data.verticalTimer = 0;
        }
        activated = false;
		jetpackData.JetpackActive = true;
        facingNewDirection = data.IsFacingLeft;
        // Knockback is cleared after it has seeded the timer.
        data.KnockbackVelocity = FixedVector2.zero;

		// A new sound instance is created on each entry. The early return above skips creating it.
		jetSoundLoop = RuntimeManager.CreateInstance (jetpackSoundName);
        AudioController.Start (jetSoundLoop, "state", 0);
	}

	public override void DoAction ()
	{
		AnimateInFacingDirection();

		AudioController.Set3DAttributes (jetSoundLoop, RuntimeUtils.To3DAttributes (data.playerTransform.position));

		jetpackData.ReduceJetpackTime(NetTime.deltaTime);

		// With no fuel left, the jetpack-start flag is dropped and Descend replaces normal flight
		// for this frame.
		if (jetpackData.JetpackTime <= 0)
        {
            data.potentialJetpackActivation = false;
            Descend();
            return;
        }

		if (data.horizontalPacket.Direction != Vector2.zero)
		{
			// The timer grows by deltaTime × acceleration, for example by 0.2 with an acceleration
			// of 2 and dt 0.1. The speed is then lerped from the initial speed to the maximum plus
			// the modifier.
			data.horizontalTimer += NetTime.deltaTime32 * (Fixed32)data.horizontalAcceleration;
			data.horizontalSpeed = FixedMath.Lerp(data.initialHorizontalSpeed, data.maxHorizontalSpeed + data.horizontalSpeedModifier, data.horizontalTimer);

			RaycastHit2D hit = data.phys2dCollision.CheckDirection((Fixed32)data.maxHorizontalSpeed * NetTime.deltaTime32, data.layerMask, data.horizontalPacket);

			// Only a wall whose normal points exactly against the movement (dot of -1) stops it.
			// Sloped hits pass through.
			if (hit.collider != null && Vector3.Dot(hit.normal, data.horizontalPacket.Direction) == -1)
			{
				data.phys2dCollision.SetHorizontalPosition(hit.point, (float)data.horizontalOffset);
				data.horizontalSpeed = 0;
				data.horizontalTimer = 0;
			}

			NetTools.Translate(data.playerTransform, (FixedVector2)data.horizontalPacket.Direction * data.horizontalSpeed * NetTime.deltaTime32);
		}

		data.verticalTimer += NetTime.deltaTime32 * (Fixed32)verticalSpeedAcceleration;
		// The lerp starts from the current vertical speed each frame, so speed closes on
		// maxVerticalSpeed faster as the timer grows.
		data.verticalSpeed = FixedMath.Lerp(data.verticalSpeed, maxVerticalSpeed, data.verticalTimer);
        Fixed32 fullVerticalSpeed = data.verticalSpeed + data.verticalSpeedModifier;

		NetTools.Translate(data.playerTransform, FixedVector2.up * fullVerticalSpeed * NetTime.deltaTime32);

		//Collision check with roof.
		RaycastHit2D roofHit = data.phys2dCollision.CheckDirection((Fixed32)maxVerticalSpeed * NetTime.deltaTime32, data.layerMask, data.phys2dCollision.TopPacket);
		if (roofHit.collider != null)
		{
			// The roof snap offset is -(height/1.65), so the body is placed below the hit point.
			data.phys2dCollision.SetVerticalPosition(roofHit.point, -(data.colliderSize.y / 1.65f));
		}

        //Collision check with floor
        RaycastHit2D floorHit = data.phys2dCollision.CheckDirection((Fixed32)maxVerticalSpeed * NetTime.deltaTime32, data.layerMask, data.phys2dCollision.BottomPacket);

        if (floorHit.collider != null)
        {
            // Only a floor whose normal is not straight up snaps the body and sends HitFloor. Flat
            // floor hits are ignored here.
            if (floorHit.normal.y != 1)
            {
                data.phys2dCollision.SetVerticalPosition(floorHit.point, data.colliderSize.y / 2);
                parentStateMachine.ReceiveMessage("HitFloor");
            }
        }
	}

    /// <summary>
    /// Called each frame after fuel runs out. Horizontal handling matches flight, but the probe
    /// uses the current speed instead of the maximum.
    /// </summary>
    public void Descend()
    {
        if (data.horizontalPacket.Direction != Vector2.zero)
        {
            data.horizontalTimer += NetTime.deltaTime32 * (Fixed32)data.horizontalAcceleration;
            data.horizontalSpeed = FixedMath.Lerp(data.initialHorizontalSpeed, data.maxHorizontalSpeed + data.horizontalSpeedModifier, data.horizontalTimer);

            RaycastHit2D hit = data.phys2dCollision.CheckDirection((float)(data.horizontalSpeed * NetTime.deltaTime32), data.layerMask, data.horizontalPacket);

            if (hit.collider != null && Vector3.Dot(hit.normal, data.horizontalPacket.Direction) == -1)
            {
                data.phys2dCollision.SetHorizontalPosition(hit.point, (float)data.horizontalOffset);
                data.horizontalSpeed = 0;
                data.horizontalTimer = 0;
            }

            NetTools.Translate(data.playerTransform, (FixedVector2)data.horizontalPacket.Direction * data.horizontalSpeed * NetTime.deltaTime32);
        }
        // Speed falls by momentumLoss × dt per frame. With speed 4, loss 1 and dt 0.02, it becomes
        // 3.98.
        data.verticalSpeed -= (Fixed32)momentumLoss * NetTime.deltaTime32;

        NetTools.Translate(data.playerTransform, FixedVector2.up * (data.verticalSpeed + data.verticalSpeedModifier) * NetTime.deltaTime32);

        //Collision check with roof.
        Phys2dCollision.Phys2dContactPoint result;
        RaycastHit2D roofHit = data.phys2dCollision.CheckDirection((float)(data.verticalSpeed * NetTime.deltaTime32), data.layerMask, data.phys2dCollision.TopPacket, out result);

        AnimateInFacingDirection();

        if (roofHit.collider != null)
        {
            data.phys2dCollision.SetVerticalPosition(roofHit.point, -(data.colliderSize.y / 1.65f));
            if (result == Phys2dCollision.Phys2dContactPoint.topLeftCorner || result == Phys2dCollision.Phys2dContactPoint.topRightCorner)
            {
                // On a corner hit whose normal is not almost straight down (dot above -0.98), the
                // body is lifted by width/1.65 so it can clear the edge.
                if (Vector3.Dot(Vector3.up, roofHit.normal) > -0.98f)
                {
                    data.playerTransform.Translate(Vector3.up * data.colliderSize.x / 1.65f);
                }
            }

            TriggerAnimation("Reset", jetpackAnimators);
            parentStateMachine.ReceiveMessage("Finished");
        }
        else if (data.verticalSpeed <= 0)
        {
            TriggerAnimation("Reset", jetpackAnimators);
            parentStateMachine.ReceiveMessage("Finished");
        }
    }
    #endregion
	#region Private Methods
	#endregion

	/// <summary>
	/// The booster matching the current facing is shown. The first call plays activation, and later
	/// calls play Idle_Standard only when the facing flips.
	/// </summary>
	private void AnimateInFacingDirection()
	{
        jetpackData.BoosterLeft.SetActive(data.IsFacingLeft);
        jetpackData.BoosterRight.SetActive(!data.IsFacingLeft);

		if (activated)
		{
            if (facingNewDirection != data.IsFacingLeft)
			{
				facingNewDirection = data.IsFacingLeft;
				TriggerAnimation("Idle_Standard", jetpackAnimators);
			}
		}
		else
		{
			activated = true;
			TriggerAnimation("Activate_Standard", jetpackAnimators);
		}
	}

	/// <summary>
	/// Inactive or disabled animators are skipped.
	/// </summary>
	protected void TriggerAnimation(string trigger, Animator[] givenAnimators)
	{
        foreach (Animator anim in givenAnimators)
        {
			if (anim.isActiveAndEnabled)
			{
                anim.SetTrigger(trigger);
			}
        }
	}
	public override void DoDisable ()
	{
		jetpackData.BoosterLeft.SetActive(false);
		jetpackData.BoosterRight.SetActive(false);
		jetpackData.JetpackActive = false;
		// The sound is stopped when level data is missing or jetpacks are enabled. When jetpacks
		// are disabled, DoEnable never created the sound.
		if (HiveManager.Instance.LevelSharedData == null || HiveManager.Instance.LevelSharedData.JetpacksEnabled)
		{
			AudioController.Stop (jetSoundLoop, "state", 1);
		}
	}

	void OnDestroy()
	{
		UnloadFMODEvent ();
	}

	/// <summary>
	/// Stops the loop immediately when the object is destroyed rather than fading out.
	/// </summary>
	void UnloadFMODEvent()
	{
		if (jetSoundLoop != null)
		{
            AudioController.Stop (jetSoundLoop, "state", 0, FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
	}
}
