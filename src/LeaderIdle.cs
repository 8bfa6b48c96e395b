/*
 * Idle state for a path leader. While the leader is active, it periodically picks a target and
 * hands off to tracking, rail pathing or despawning. Soldier leaders set their bugs' Idle animator
 * flag on entry, and again whenever the flag was cleared on exit. Retargeting runs at most once
 * per retargetRate seconds of accumulated time and only inside the active vicinity. Leaving that
 * vicinity sends "Despawn".
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderIdle : State
{
    /// <summary>
    /// Seconds between retarget checks; with 0.1, a check runs once the accumulated tick time
    /// reaches 0.1, then the count restarts from zero.
    /// </summary>
    [SerializeField]
    private float retargetRate = 0.1f;
    private LeaderSharedData sharedData;
    private float currentRetargetRate;

    /// <summary>
    /// Whether the bugs' Idle flag was set during this activation; it is cleared on exit so the
    /// next activation sets the flag again.
    /// </summary>
    private bool idling;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();
        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();
        sharedData = base.GetComponent<LeaderSharedData>(); 
    }

    public override void DoEnable()
    {
        currentRetargetRate = 0.0f;

        if (sharedData.EnemyType == ENEMY_TYPE.Soldier)
        {
            IdleBugs(true);
        }
    }

    public override void DoAction()
    {
        // Nothing happens unless the leader is Active, whether or not it is Despawning.
        if (sharedData.Active)
        {
            if (sharedData.EnemyType == ENEMY_TYPE.Soldier && !idling)
            {
                IdleBugs(true);
            }

            if (sharedData.InActiveVicinity)
            {
                currentRetargetRate += NetTime.deltaTime;

                if (currentRetargetRate >= retargetRate)
                {
                    currentRetargetRate = 0;
                    
                    // A new target is requested when there is none or its health reports dead; a
                    // target without a health component is kept.
                    if (sharedData.Target == null || sharedData.TargetHealth != null && sharedData.TargetHealth.isDead)
                    {
                        sharedData.SetTarget(sharedData.Manager.RequestNewTarget(this.gameObject, sharedData.TargetingMode, sharedData.TargetingType), true);
                    }

                    if (sharedData.Target != null)
                    {
                        sharedData.UpdateWalkDirection(sharedData.TargetTransform.position - transform.position);

                        // Within track distance, tracking starts only if the target stands at a
                        // navigable position; otherwise the leader stays idle and checks again
                        // later.
                        if (sharedData.TargetDistanceCheck(sharedData.TrackDistance))
                        {
                            if (sharedData.PathRunner.IsInNavigablePosition(sharedData.Target))
                            {
                                sharedData.PathRunner.ResetPath();
                                parentStateMachine.ReceiveMessage("Tracking");
                            }
                        }
                        else
                        {
                            // Farther away, the leader heads for the closest node with a path:
                            // Tracking if it is already there, Rails if a path to the node is
                            // found, and otherwise it stays idle.
                            BugNode node = sharedData.Manager.FindClosestNodeWithPath<BugNode>(sharedData.Target, sharedData.EnemyType);

                            if (node != null)
                            {
                                if (sharedData.PathRunner.IsAtNode(node.EnvironmentData))
                                {
                                    parentStateMachine.ReceiveMessage("Tracking");
                                }
                                else if (sharedData.PathRunner.FindPath(transform.position, sharedData.GetTargetPosition(node.NodeTransform)) == PATH_RESULT.Success)
                                {
                                    parentStateMachine.ReceiveMessage("Rails");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                parentStateMachine.ReceiveMessage("Despawn");
            }
        }
    }

    void IdleBugs(bool aIdle)
    {
        idling = aIdle;

        foreach (Bug bug in sharedData.Bugs)
        {
            bug.Animator.SetBool("Idle", aIdle);
        }
    }

    public override void DoDisable()
    {
        idling = false;
    }
}
