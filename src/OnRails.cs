/*
 * Moves a flying leader along its path runner toward a node near its target. Each tick it replaces
 * a missing or dead target, despawning if none is left, and switches to tracking once within track
 * distance. Otherwise it steps along the path at speed units per second and bends its curve by the
 * step. When the path ends, it re-paths to the target's closest node or despawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnRails : State
{
    [SerializeField]
    private float speed;
    private FlyerLeaderData sharedData;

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

        sharedData = gameObject.GetComponent<FlyerLeaderData>();
    }

    public override void DoAction()
    {
        if (sharedData.Target == null || sharedData.TargetHealth != null && sharedData.TargetHealth.isDead)
        {
            sharedData.SetTarget(sharedData.Manager.RequestNewTarget(this.gameObject, sharedData.TargetingMode, sharedData.TargetingType), true);

            if (sharedData.Target != null)
            {
                // A new target makes the current path stale, so the path is reset.
                sharedData.PathRunner.ResetPath();
            }
            else
            {
                sharedData.Despawn();
                return;
            }
        }

        if (sharedData.TargetDistanceCheck(sharedData.TrackDistance))
        {
            sharedData.PathRunner.ResetPath();
            parentStateMachine.ReceiveMessage("Tracking");
        }
        else
        {
			Vector3 translation;
			
			if(sharedData.PathRunner.PathRunnerUpdate(out translation))
			{
	            // Facing updates only on a nonzero step inside the active vicinity.
	            if (translation != Vector3.zero && sharedData.InActiveVicinity)
	            {
	                sharedData.UpdateWalkDirection(translation);
	            }

	            sharedData.LeaderTransform.Translate(translation * speed * NetTime.deltaTime);
			}
			else
			{
				// we're at the goal
				// if we're not near the target... pathfind rails again
				bool despawn = true;
				// At the path's end there are three outcomes: Tracking if the leader is already at
				// the closest node, a fresh path to that node if one is found, or despawn when
				// there is no target, no node or no path.
				if(sharedData.Target != null )
				{
    				BugNode node = sharedData.Manager.FindClosestNodeWithPath<BugNode>(sharedData.Target, sharedData.EnemyType);
    
    				if (node != null)
    				{
    					if(sharedData.PathRunner.IsAtNode(node.EnvironmentData))
    					{	
    						parentStateMachine.ReceiveMessage("Tracking");
    						despawn = false;
    					}
    					else if(sharedData.PathRunner.FindPath(transform.position, node.NodeTransform.position) == PATH_RESULT.Success)
    					{
    						despawn = false;
    					}
    				}
				}
				
				if(despawn)
				{
					sharedData.Despawn();
					return;
				}
			}

            sharedData.MorphCurve(translation * sharedData.morphDistance);
        }
    }
}
