/*
 * Chases the current target each frame and hands over to the attack once inside attack range.
 * While out of range it walks at a speed that hits can briefly lower. After enough time beyond the
 * minimum blink range, it vanishes and reappears on a circle around the target. The blinking flag,
 * shared by DoAction and the Blink coroutine, stops movement and further blinks until the stalker
 * reappears. A looping move sound follows the stalker; its parameter is set to 1 while chasing and
 * 0 while blinking, and the sound is stopped on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;

public class StalkerChase : State
{
    #region Fields

	[SerializeField] private float attackRange;

    [Tooltip ("The maximum range the stalker can be from the target")]
    [SerializeField] private float maximumRange;

	[Header("Speed")]
	[SerializeField] private float speed;
    [Tooltip("Amount to reduce the stalker's speed by when hit")]
    [SerializeField] private float reductionAmount = 0.75f;
    [Tooltip("How long the stalker's speed will be reduced after not longer being hit")]
    [SerializeField] private float reductionTime = 0.1f;

	[Header("Blink")]
    [Tooltip("Rate at which the stalker will blink towards/around the player/backpack being chased.")]
	[SerializeField] private float blinkRate;

    /// <summary>
    /// A divisor on the distance: 1.5 turns a 9 unit gap into a 6 unit circle radius.
    /// </summary>
    [Tooltip("How much distance to reduce each time a blink occurs. The amount is divisor so 2 will reduce the distance in half each time.")]
    [SerializeField] private float blinkDistanceReduction = 1.5f;

    [Tooltip("The minimum distance to blink to within a circle around the target. This is so the stalker doesn't blink to the same position it is currently at.")]
    [SerializeField] private float blinkMinimumDistance;
    [Tooltip("How long the stalker is vanished/invisible while blinking.")]
    [SerializeField] private float blinkVanishedTime = 0.3f;
    [Tooltip("The minimum range from the target to be able to blink.")]
    [SerializeField] private float blinkMinimumRange;

	[Header("Audio")]
	[FMODUnity.EventRef]
	[SerializeField] private string idleLaugh;
	[FMODUnity.EventRef]
	[SerializeField] private string idleMove;
	[FMODUnity.EventRef]
	[SerializeField] private FMOD.Studio.EventInstance moveSound;

    private LaughingStalkerSharedData sharedData;

    private int currentIdleAnimation = 1;

    /// <summary>
    /// Seconds counted toward the next blink. It grows only while the target is at least
    /// blinkMinimumRange away and is zeroed on enable and at the end of each blink.
    /// </summary>
    private float currentBlinkRate;
    /// <summary>
    /// Either zero or the negative reduction; it is added to speed when moving.
    /// </summary>
    private float speedModifier;

    private bool blinking;
    private bool speedReduced;

    private Coroutine speedCoroutine;

    #endregion
    #region Setup

    public override List<string> SetupTransitionKeys()
    {
        List<string> returnValue = new List<string>();

        returnValue.Add("Attack");

        return returnValue;
    }

    public override void Initialize()
    {
        base.Initialize();

        sharedData = GetComponent<LaughingStalkerSharedData>();

		moveSound = FMODUnity.RuntimeManager.CreateInstance(idleMove);
		AudioController.Start(moveSound, "move");
    }

    #endregion

    public override void DoEnable()
    {
        base.DoEnable();
        
        // Each entry into the chase restarts the blink countdown.
        currentBlinkRate = 0f;
    }

    public override void DoAction()
    {
        base.DoAction();

		AudioController.Set3DAttributes(moveSound, transform.position.To3DAttributes());

		if (!blinking)
		{
			// Picks a new target when there is none, when it is dead, or when it is the backpack
			// while held, so a held backpack is never chased.
			if (sharedData.Target == null
				 || sharedData.TargetHealth.isDead
				|| HiveManager.Instance.Backpack != null && HiveManager.Instance.Backpack.gameObject == sharedData.Target
					&& HiveManager.Instance.Backpack.IsHeld
				)
			{
				sharedData.FindTarget();
			}

			AudioController.SetParameterValue(moveSound, "move", 1f);

			Transform target = sharedData.Target.transform;

			float distance = Vector3.Distance(target.position, transform.position);

			if (distance <= attackRange)
			{
				// Sent on each frame that the target is in range while this state runs.
				parentStateMachine.ReceiveMessage("Attack");
			}
			else
			{
				if(distance >= blinkMinimumRange)
				{
					currentBlinkRate += NetTime.deltaTime;
				}

				// Reaching blinkRate starts Blink instead of moving this frame. Blink sets
				// blinking before its first wait, so later frames skip this branch until it
				// finishes.
				if (currentBlinkRate >= blinkRate)
				{
					sharedData.CreateBlinkExplosion();
					StartCoroutine(Blink(distance));
				}
				else
				{
					// Example: a speed of 3 with one hit's 0.75 reduction moves at 2.25 units per
					// second.
					transform.position = Vector2.MoveTowards(transform.position, target.position, (speed + speedModifier) * NetTime.deltaTime);
				}
			}
		}
		else
		{
			AudioController.SetParameterValue(moveSound, "move", 0f);
		}
    }

    public void ReduceSpeed()
    {
        // Only the first hit in a streak lowers the speed, so repeated hits do not stack the
        // reduction.
        if (!speedReduced)
        {
            speedModifier -= reductionAmount;
            speedReduced = true;
        }

        if (speedCoroutine != null)
        {
            StopCoroutine(speedCoroutine);
        }

        // Restarting the timer on every hit keeps the speed lowered until reductionTime has passed
        // after the last hit.
        speedCoroutine = StartCoroutine(ProcessSpeedReduction());
    }

    private IEnumerator ProcessSpeedReduction()
    {
        yield return NetWaitFor.Seconds(this, reductionTime);

        // Resets the modifier to zero rather than adding the amount back.
        speedModifier = 0f;
        speedReduced = false;
        speedCoroutine = null;
    }

    private IEnumerator Blink(float aDistance)
    {
        blinking = true;
        // Parks the stalker at a fixed point, keeping its depth, for the vanished time.
        transform.position = new Vector3(500, 500, transform.position.z);

        yield return NetWaitFor.Seconds(this, blinkVanishedTime);

        // The target is checked again after vanishing. Only in this case is the distance measured
        // again, and then from the parked point.
        if (sharedData.Target == null || sharedData.TargetHealth.isDead)
        {
            sharedData.FindTarget();
            aDistance = Vector3.Distance(sharedData.Target.transform.position, transform.position);
        }

        // maximumRange caps the distance before the divisor is applied.
        aDistance = Mathf.Clamp(aDistance, 0, maximumRange);

        // Find a position around the player, at the distance of the vector
        Vector3 blinkPosition = Vector3.zero;
        // Draws points on the circle around the target, retrying until one is at least
        // blinkMinimumDistance from the stalker's current position, which is the parked point.
        do
        {
            blinkPosition = (Vector3)NetRandom.onUnitCircle * aDistance / blinkDistanceReduction + sharedData.Target.transform.position;
        }
        while (Vector3.Distance(blinkPosition, transform.position) < blinkMinimumDistance);

        blinkPosition.z = transform.position.z;
        transform.position = blinkPosition;

        sharedData.CreateBlinkExplosion();

        // Arriving clears damage-over-time effects on the stalker.
        sharedData.Health.RemoveAllDOTs();

        currentBlinkRate = 0f;
        blinking = false;
    }

    /// <summary>
    /// Picks a random idle animation different from the last one; does nothing while attacking.
    /// </summary>
    public void SwitchIdleAnimation()
    {
        if (sharedData.Attacking)
            return;

        // to prevent the character from going into the same idle animation twice
        int type;
        do
        {
            type = NetRandom.Range(1, 4); // 1 = Idle, 2 = LookAround, 3 = YawnStretch
        }
        while(currentIdleAnimation == type);

        currentIdleAnimation = type;

        int rareLaugh;

        switch (type)
        {
            case 1:
                sharedData.Animator.SetInteger("Idle Type", 1);
                sharedData.Animator.SetTrigger("Idle");

                // The laugh plays only when a second draw from the same range returns 1.
                rareLaugh = NetRandom.Range(1, 4);
                if (rareLaugh == 1)
                {
                    AudioController.PlayOneShot(idleLaugh, transform.position);
                }
                break;
            case 2:
                sharedData.Animator.SetInteger("Idle Type", 2);
                // A 0 or 1 draw, converted to bool, picks the facing for the look-around and
                // stretch idles.
                sharedData.Animator.SetBool("Facing Right", System.Convert.ToBoolean(NetRandom.Range(0, 2)));
                sharedData.Animator.SetTrigger("Idle");
                break;
            case 3:
                sharedData.Animator.SetInteger("Idle Type", 3);
                sharedData.Animator.SetBool("Facing Right", System.Convert.ToBoolean(NetRandom.Range(0, 2)));
                sharedData.Animator.SetTrigger("Idle");
                break;
        }
    }

    public override void DoDisable()
    {
        base.DoDisable();

		// The next chase starts from idle type 1, and the move sound is started again.
		currentIdleAnimation = 1;
		AudioController.Start(moveSound, "move");
    }

	void OnDestroy()
	{
		UnloadFMODEvent();
	}

	private void UnloadFMODEvent()
	{
		if (moveSound != null)
		{
			AudioController.Stop(moveSound, "move");
		}
	}
}
