/*
 * Runs one part of the Queen boss as a queue of attack actions that it feeds to a state machine.
 * Initialize fills the queue with a random ready action. The caller polls IsActionReady, then
 * calls StartAction, and FinishAction pops the head, starts its cooldown and sets up the next one.
 * The concurrent-action count lives in the shared QueenSharedData so several parts share one
 * limit, and animation event keys are routed to sibling attack components.
 */
using UnityEngine;
using System.Collections.Generic;

public class QueenExtension : MonoBehaviour
{
    [SerializeField]
    private string key;
    [SerializeField]
    private QueenAction[] actions;

    [SerializeField]
    private StateMachine stateMachine;

    [Header("Animation"), Tooltip("Prefix associated to the associated layer that is used in all animator calls.")]
    [SerializeField]
    private string animationPrefix;
    [SerializeField]
    private int idleAnimationsCount;

    private QueenSharedData sharedData;
    private List<QueenAction> actionQueue = new List<QueenAction>();
    private bool actionInProgress;
    private int currentIdleIndex;
    private float currentTime;

    public string Key { get { return key; } }
    public QueenAction[] Actions { get { return actions; } }
    /// <summary>
    /// Assumes the queue is not empty. Initialize and FinishAction both end in SetupNextAction,
    /// which guarantees an entry.
    /// </summary>
    public QueenAction CurrentAction { get { return actionQueue[0]; } }
    public QueenSharedData SharedData { get { return sharedData; } }
    public string AnimationPrefix { get { return animationPrefix; } }
    public bool ActionInProgress { get { return actionInProgress; } }

    public void Initialize(QueenSharedData aSharedData)
    {
        sharedData = aSharedData;

        foreach(var action in actions)
        {
            action.Initialize();
        }

        currentTime = 0f;
        SetupNextAction();
    }

    /// <summary>
    /// Counts the action against the shared concurrency limit and sends its Action key to the state
    /// machine. FinishAction must follow to release the count.
    /// </summary>
    public void StartAction()
    {
        sharedData.IncrementConcurrentActions();
        stateMachine.ReceiveMessage(actionQueue[0].Action);
        actionInProgress = true;
    }

    /// <summary>
    /// Zeroes the readiness timer, so the wait for the next action starts from this point.
    /// </summary>
    public void FinishAction()
    {
        stateMachine.ReceiveMessage("Finished");
        actionQueue[0].StartCooldown();
        sharedData.DecrementConcurrentActions();
        actionQueue.RemoveAt(0);
        actionInProgress = false;
        currentTime = 0f;
        SetupNextAction();
    }

    public QueenAction FindAction(string aKey)
    {
        return System.Array.Find(actions, a => a.Action == aKey);
    }

    /// <summary>
    /// Accepts an action only if this part's own list holds one with the same Action key. Matching
    /// is by key, so a different instance with that key is still queued.
    /// </summary>
    public void QueueAction(QueenAction aAction)
    {
        if (System.Array.Exists(actions, a => a.Action == aAction.Action))
        {
            actionQueue.Add(aAction);
        }
    }

    /// <summary>
    /// Only an empty queue draws at random, retrying until the pick is usable and off cooldown. An
    /// action already queued is used as it is. The head then gets a fresh timing offset.
    /// </summary>
    private void SetupNextAction()
    {
        QueenAction newAction = null;

        if (actionQueue.Count == 0)
        {
            do
            {
                newAction = actions[NetRandom.Range(0, actions.Length)];
            }
            while (actionQueue.Contains(newAction) 
                || !newAction.Usable 
                || newAction.IsOnCooldown);

            actionQueue.Add(newAction);
        }

        actionQueue[0].ConfigureTimingOffset();
    }

    /// <summary>
    /// Maps each animation event key to the matching method on a component of the same object.
    /// Unknown keys do nothing.
    /// </summary>
    public void TriggerActionEvent(string aEventKey)
    {
        switch(aEventKey)
        {
            case "SmashCollision":
                GetComponent<QueenClawSmash>().Collision();
                break;

            case "SmashFinalCollision":
                GetComponent<QueenClawSmash>().FinalCollision();
                break;

            case "RakeStart":
                GetComponent<QueenClawRake>().StartAttack();
                break;

            case "GazeStart":
                GetComponent<QueenHeadGaze>().StartAttack();
                break;

            case "GazeStop":
                GetComponent<QueenHeadGaze>().StopAttack();
                break;

            case "BeamStart":
                GetComponent<QueenHeadBeam>().StartAttack();
                break;
                
            case "BeamStop":
                GetComponent<QueenHeadBeam>().StopAttack();
                break;

            case "CrownStart":
                GetComponent<QueenHeadCrown>().StartAttack();
                break;

            case "CrownStop":
                GetComponent<QueenHeadCrown>().StopAttack();
                break;

            case "TelepathyStart":
                GetComponent<QueenHeadTelepathy>().StartEffects();
                break;

            case "EggVolleyStart":
                GetComponent<QueenBodyEggVolley>().StartAttack();
                break;

            case "EggVolleyStop":
                GetComponent<QueenBodyEggVolley>().StopAttack();
                break;

            case "TentaclesStart":
                GetComponent<QueenBodyTentacles>().StartAttack();
                break;
        }

        return;
    }

    /// <summary>
    /// Each call adds one frame's delta time, so time is counted only while this is polled. The
    /// wait is (Timing + TimingOffset) / aDivisor. For example, Timing 6, offset 1 and divisor 2
    /// become ready after 3.5 s.
    /// </summary>
    public bool IsActionReady(float aDivisor = 1f)
    {
        currentTime += NetTime.deltaTime;

        float timing = (actionQueue[0].Timing + actionQueue[0].TimingOffset) / aDivisor;
        return currentTime >= timing;
    }

    public void UpdateIdle()
    {
        // With more than one idle animation, picks an index different from the current one. It
        // then sets the prefixed Idle-Index integer and Idle trigger on every shared animator.
        if (idleAnimationsCount > 1)
        {
            int index = 0;

            do
            {
                index = NetRandom.Range(0, idleAnimationsCount + 1);
            }
            while (currentIdleIndex == index);

            currentIdleIndex = index;

            foreach (Animator animator in sharedData.Animators)
            {
                animator.SetInteger(animationPrefix + "Idle-Index", index);
                animator.SetTrigger(animationPrefix + "Idle");
            }
        }
    }
}
