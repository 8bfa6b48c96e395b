/*
 * Moves a soldier leader along its path and does a pause-then-jump whenever the current path node
 * is more than 2 units away. Outside a jump, each tick replaces a missing or dead target,
 * despawning if none is left, and switches to tracking within track distance. During a jump both
 * checks are skipped. Movement continues until the path runner moves on to another node, which
 * restores ground speed and clears the jump animation. When the path ends, it re-paths to the
 * target's closest node or despawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OnRailsPlatformer : State
{
    [SerializeField]
    private float groundSpeed;
    [SerializeField]
    private float jumpSpeed;
    [SerializeField]
    private float jumpPauseTime;
    private SoldierLeaderData sharedData;
    /// <summary>
    /// Speed used for translation: groundSpeed normally, 0 during the jump pause and jumpSpeed for
    /// the rest of the jump.
    /// </summary>
    private float currentSpeed;
    private bool isJumping;
    /// <summary>
    /// Node that was current when the jump began; the jump ends once the current node differs from
    /// it.
    /// </summary>
    private PathNode cachedPathNode;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();
        transitions.Add("Tracking");
        transitions.Add("Despawn");
        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();

        sharedData = gameObject.GetComponent<SoldierLeaderData>();
    }

    public override void DoEnable()
    {
        // Entry resets to ground movement and clears the bugs' Idle flag.
        currentSpeed = groundSpeed;

        isJumping = false;

        foreach (Bug bug in sharedData.Bugs)
        {
            bug.Animator.SetBool("Idle", false);
        }
    }

    public override void DoAction()
    {
        if (!isJumping)
        {
            if (sharedData.Target == null || sharedData.TargetHealth.isDead)
            {
                sharedData.SetTarget(sharedData.Manager.RequestNewTarget(this.gameObject, sharedData.TargetingMode, sharedData.TargetingType), true);

                if (sharedData.Target != null)
                {
                    sharedData.PathRunner.ResetPath();
                }
                else
                {
                    sharedData.Despawn();
                    return;
                }
            }
        }

        // A jump in progress is never cut short by a switch to tracking.
        if (!isJumping && sharedData.TargetDistanceCheck(sharedData.TrackDistance))
        {
            sharedData.PathRunner.ResetPath();
            parentStateMachine.ReceiveMessage("Tracking");
        }
        else
        {
            Vector3 translation;

            if (sharedData.PathRunner.PathRunnerUpdate(out translation))
            {
                if (translation != Vector3.zero)
                {
                    sharedData.UpdateWalkDirection(translation);
                }

                PathNode currentNode = sharedData.PathRunner.CurrentNode;

                if (isJumping)
                {
                    if (cachedPathNode != currentNode)
                    {
                        isJumping = false;

                        currentSpeed = groundSpeed;

                        foreach (Bug bug in sharedData.Bugs)
                        {
                            bug.Animator.SetBool("Idle", false);
                            bug.Animator.SetBool("Jump", false);
                        }
                    }
                }
                else if (currentNode != null && !VectorUtilities.WithinRange(transform.position, currentNode.Location, 2.0f))
                {
                    // A current node more than 2 units away marks a gap. The bugs idle through the
                    // pause, the jump coroutine starts, and the node is cached so landing can be
                    // detected.
                    foreach (Bug bug in sharedData.Bugs)
                    {
                        bug.Animator.SetBool("Idle", true);
                    }

                    StartCoroutine(ProcessJump());

                    cachedPathNode = currentNode;
                }

                // Translation scales by currentSpeed, so the leader stands still during the jump
                // pause.
                sharedData.LeaderTransform.Translate(translation * currentSpeed * NetTime.deltaTime);
            }
            else
            {
                // we're at the goal
                // if we're not near the target... pathfind rails again
                bool despawn = true;
                // Same end-of-path rule as the flying rails state: Tracking at the closest node, a
                // new path toward it, or despawn.
                if (sharedData.Target != null)
                {
                    BugNode node = sharedData.Manager.FindClosestNodeWithPath<BugNode>(sharedData.Target, sharedData.EnemyType);

                    if (node != null)
                    {
                        if (sharedData.PathRunner.IsAtNode(node.EnvironmentData))
                        {
                            parentStateMachine.ReceiveMessage("Tracking");
                            despawn = false;
                        }
                        else if (sharedData.PathRunner.FindPath(transform.position, node.NodeTransform.position) == PATH_RESULT.Success)
                        {
                            despawn = false;
                        }
                    }
                }

                if (despawn)
                {
                    sharedData.Despawn();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Sets isJumping at once so the caller's checks stop, waits jumpPauseTime seconds through
    /// NetWaitFor, then switches to jumpSpeed with the Jump animation.
    /// </summary>
    IEnumerator ProcessJump()
    {
        currentSpeed = 0;
        isJumping = true;

        yield return NetWaitFor.Seconds(this, jumpPauseTime);

        currentSpeed = jumpSpeed;

        foreach (Bug bug in sharedData.Bugs)
        {
            bug.Animator.SetBool("Jump", true);
        }
    }
}
