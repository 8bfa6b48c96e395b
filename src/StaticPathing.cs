/*
 * Runs the crusher's walking and decision state. Each frame it keeps a player target, toggles the
 * looping walk sound, walks toward the target while ground lies ahead, and counts down reaction
 * and turn timers. When the reaction timer passes zero, it counts players on the platform and
 * queues a transition message. One queued message is sent per PerformQueuedAction call, right away
 * or on the next entry. It turns with a "Turn" message when facing away and the turn timer has run
 * out. Lower health makes reactions come faster, down to minReactionSpeed.
 */
using FMODUnity;
using FMOD.Studio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StaticPathing : State
{
    /// <summary>
    /// A means more players are inside the platform bounds than outside it; a tie or fewer gives B.
    /// </summary>
    private enum TriggerType
    {
        A,
        B
    }

    public float reactionSpeed;
    public float minReactionSpeed;
    public float turnRate;
    public float turnReactionIncrease;
    public float crushRange;
    public float minMoveSpeed;
    public float groundSpeed = 2.0f;
    public float groundCheckLength = 2.0f;
    public ParticleSystem particles;

    /// <summary>
    /// Set by a failed retarget, by the random roll in SetAction or by QueueCallForHelp, and turned
    /// into a "WithinCallRange" message on the next SetAction.
    /// </summary>
    private bool shouldCallForHelp = false;
    private int layerMask;
    private Animator animator;
    private float adjustedCurrentSpeed;
    private float actualSpeed;
    private Vector3 desiredDirection;
    private float reactionTimer;
    private Health health;
    private float turnTimer;
    private bool justTurned = false;
    private bool reacting = false;
    private float distance;
    private RaycastHit2D groundHit;
    /// <summary>
    /// Messages waiting to be sent to the state machine. Entries left over stay queued and go out
    /// on later entries.
    /// </summary>
    private Queue<string> actionsQueue = new Queue<string>();
    private CrusherSharedData crusherData;
    private Collider2D platformBounds;
    private bool shouldTurn;

    [Header("FMOD Events")]
    [SerializeField][EventRef]
    private string walkSoundName;
    private EventInstance walkSound;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();

        transitions.Add("IdleLevel");

        return transitions;
    }

    public override void OnAdd()
    {
        base.OnAdd();
    }

    public override void Initialize()
    {
        base.Initialize();

        health = gameObject.GetComponent<Health>();
        animator = gameObject.GetComponent<MasterAnimator>().animators[0];
        layerMask = 1 << LayerMask.NameToLayer("Ground");
        reactionTimer = reactionSpeed;
        crusherData = GetComponent<CrusherSharedData>();
        turnTimer = turnRate;
        // The walk sound instance is made once and stays alive, muted through its "walk"
        // parameter, until OnDestroy releases it.
        walkSound = RuntimeManager.CreateInstance(walkSoundName);
        AudioController.Start(walkSound, "walk", 0, new FMOD.ATTRIBUTES_3D());
    }

    public override void DoEnable()
    {
        // After a turn the turn timer restarts and the reaction timer is cut by
        // turnReactionIncrease, so the crusher reacts sooner.
        if (justTurned)
        {
            turnTimer = turnRate;
            reactionTimer -= turnReactionIncrease;
            justTurned = false;
        }
        reacting = false;
        shouldTurn = false;
        if (platformBounds == null)
        {
            platformBounds = crusherData.platform.GetComponent<Collider2D>();
        }
        // A message still queued from an earlier reaction is sent before the rest of the setup.
        PerformQueuedAction();
        animator.SetTrigger("Idle");

        if (crusherData.Target == null)
        {
            GameObject target = crusherData.AIManager.RequestNewTarget(this.gameObject, TARGETING_MODE.ShortestDistance, TARGETING_TYPE.Player);
            crusherData.SetTarget(target);
        }
    }

    public override void DoAction()
    {
        if (crusherData.Target == null)
        {
            GameObject target = crusherData.AIManager.RequestNewTarget(this.gameObject, TARGETING_MODE.ShortestDistance, TARGETING_TYPE.Player);
            crusherData.SetTarget(target);
        }
        var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // The walk sound is audible only while the animator is in the state named "Walk", and its
        // 3D position follows the crusher.
        if (stateInfo.IsName("Walk"))
        {
            AudioController.Set3DAttributes(walkSound, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
            AudioController.SetParameterValue(walkSound, "walk", 1);
        }
        else
        {
            AudioController.SetParameterValue(walkSound, "walk", 0);
        }
        desiredDirection = crusherData.TargetTransform.position - transform.position;
        // Only the horizontal offset to the target counts for walking and facing.
        desiredDirection.y = 0;
        if (reactionTimer < 0)
        {
            // StartCoroutine runs ReactToPlayers up to its yield at once, so the retarget and
            // action choice happen on this frame. On such frames turnTimer isn't decremented.
            StartCoroutine(ReactToPlayers());
            reactionTimer = DetermineCurrentReactionSpeed();
        }
        else
        {
            reactionTimer -= NetTime.deltaTime;
            turnTimer -= NetTime.deltaTime;
        }
        // The crusher faces against its x scale, so a matching sign means the target is behind.
        // With scale x 1 and the target to the right, both signs are positive.
        if (IsNotFacingTarget() == true)
        {
            animator.SetTrigger("Idle");
            ParticlesController.Stop(particles);
            FaceTarget();
        }
        else if (CheckForGround() == true)
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsTag("Walk"))
            {
                // While a reaction is pending, walk isn't triggered again, though the particles
                // still start.
                if (!reacting)
                    animator.SetTrigger("Walk");
                ParticlesController.Play(particles);
            }
            desiredDirection = Vector3.Normalize(desiredDirection);
            // Clamped only from below, so the walk speed is at least minMoveSpeed.
            actualSpeed = Mathf.Clamp(groundSpeed, minMoveSpeed, float.MaxValue);
            transform.Translate(desiredDirection * actualSpeed * NetTime.deltaTime);
        }
        else
        {
            animator.SetTrigger("Idle");
            ParticlesController.Stop(particles);
        }
    }

    private bool CheckForGround()
    {
        //The "*1.1" is a short hack. This was off the edge of the ground, but would switch off and on when on the edge
        groundHit = Physics2D.Raycast(transform.position + -transform.localScale.x * transform.right * 1.1f,
                                      Vector3.down + (transform.right * -transform.localScale.x),
                                      groundCheckLength, layerMask);

        return groundHit.collider != null;
    }

    IEnumerator ReactToPlayers()
    {
        CheckForCorrectTarget();
        SetAction(CheckForPlayersInZones());
        yield return null;
    }

    private TriggerType CheckForPlayersInZones()
    {
        int playersInside = 0;
        int playersOutside = 0;

        foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            GameObject player = playerDescription.Player;

            if (platformBounds.bounds.Contains(player.transform.position))
            {
                crusherData.SetTarget(player);
                playersInside++;
            }

            else
            {
                playersOutside++;
            }
        }

        // Each inside player is set as the target in turn, so the last one in the list is kept.
        return playersInside > playersOutside ? TriggerType.A : TriggerType.B;
    }

    private void SetAction(TriggerType triggerType)
    {
        if (shouldCallForHelp)
        {
            // A pending call for help is queued ahead of this reaction's own message.
            actionsQueue.Enqueue("WithinCallRange");
            shouldCallForHelp = false;
        }
        if (triggerType == TriggerType.A)
        {
            distance = Vector3.Distance(crusherData.TargetTransform.position, transform.position);
            if (distance < crushRange)
            {
                actionsQueue.Enqueue("WithinCrushRange");
            }
            else
            {
                actionsQueue.Enqueue("WithinPushRange");
            }
        }
        else
        {
            // When the roll is above 7, no message is queued now and the call for help waits for
            // the next reaction.
            int rand = NetRandom.Range(0, 11);
            if (rand > 7)
            {
                shouldCallForHelp = true;
            }
            else
            {
                actionsQueue.Enqueue("WithinCrushRange");
            }
        }
        PerformQueuedAction();
    }

    private void Turn()
    {
        justTurned = true;
        ParticlesController.Stop(particles);
        parentStateMachine.ReceiveMessage("Turn");
    }

    private void PerformQueuedAction()
    {
        if (actionsQueue.Count > 0)
        {
            reacting = true;
            ParticlesController.Stop(particles);
            if (shouldTurn)
                Turn();
            else
            {
                // Only one message is dequeued per call; Turn leaves the queue untouched.
                parentStateMachine.ReceiveMessage(actionsQueue.Dequeue());
            }
        }
    }

    /// <summary>
    /// Scales the reaction delay by the health fraction and floors it at minReactionSpeed. With
    /// reactionSpeed 4 and half health it gives 2, but 2.5 if minReactionSpeed is 2.5. At full
    /// health it is 4.
    /// </summary>
    private float DetermineCurrentReactionSpeed()
    {
        float tempReaction = reactionSpeed;
        float curHealth = (float)health.health / (float)health.maxHealth;

        if (curHealth != 1)
        {
            if (reactionSpeed * curHealth > minReactionSpeed)
            {
                tempReaction = reactionSpeed * curHealth;
            }
            else
            {
                tempReaction = minReactionSpeed;
            }
        }

        return tempReaction;
    }

    private bool IsNotFacingTarget()
    {
        return Mathf.Sign(desiredDirection.x) == Mathf.Sign(transform.localScale.x);
    }

    private void FaceTarget()
    {
        // Turning waits both for the turn timer and for any pending reaction.
        if (turnTimer < 0 && !reacting)
            Turn();
    }

    private void CheckForCorrectTarget()
    {
        // A target on the "Backpack" layer is swapped for the nearest player; if that one is also
        // on "Backpack", the crusher calls for help and keeps its target.
        if (crusherData.Target.layer == LayerMask.NameToLayer("Backpack"))
        {
            GameObject newTarget = crusherData.AIManager.RequestNewTarget(this.gameObject, TARGETING_MODE.ShortestDistance, TARGETING_TYPE.Player);
            if (newTarget.layer == LayerMask.NameToLayer("Backpack"))
            {
                shouldCallForHelp = true;
            }
            else
            {
                crusherData.SetTarget(newTarget);
            }
        }
    }

    public void QueueCallForHelp()
    {
        shouldCallForHelp = true;
    }

    public override void DoDisable()
    {
        // Leaving the state only mutes the walk sound; the instance is kept for the next entry.
        UnloadFMODEvent();
        animator.SetTrigger("Idle");
    }

    private void UnloadFMODEvent()
    {
        AudioController.SetParameterValue(walkSound, "walk", 0);
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
        // Stops and releases the sound instance when the object is destroyed.
        walkSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        walkSound.release();
    }
}
