/*
 * Moves a flying leader along a path to its target and switches into attack when it gets close
 * enough. On entry it makes sure there is a target and a path, falling back to rails toward the
 * target's closest node, and despawns if there is no target. Each tick it either tracks, pathing
 * and moving toward the target, or attacks, facing the target until it leaves range or dies.
 * Leaving the state ends any attack in progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackTarget : State
{
    [SerializeField]
    protected float speed;
    protected FlyerLeaderData sharedData;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();
        transitions.Add("Rails");
        transitions.Add("Despawn");
        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();

        sharedData = gameObject.GetComponent<FlyerLeaderData>();
    }

    public override void DoEnable()
    {
        if (sharedData.Target == null || sharedData.TargetHealth != null && sharedData.TargetHealth.isDead)
        {
            sharedData.SetTarget(sharedData.Manager.RequestNewTarget(this.gameObject, sharedData.TargetingMode, sharedData.TargetingType), true);
        }

        bool despawn = true;

        if (sharedData.Target != null)
        {
			// An existing path is reused. Without one, a direct path is tried first, then a path
			// to the closest node, which hands off to Rails.
			if(!sharedData.PathRunner.HasPath)
			{
	            if (sharedData.PathRunner.FindPath(sharedData.LeaderTransform.position, sharedData.GetTargetPosition(sharedData.TargetTransform)) == PATH_RESULT.Failure)
	            {
	                BugNode node = sharedData.Manager.FindClosestNodeWithPath<BugNode>(sharedData.Target, sharedData.EnemyType);

	                if (node != null && sharedData.PathRunner.FindPath(sharedData.LeaderTransform.position, sharedData.GetTargetPosition(node.NodeTransform)) == PATH_RESULT.Success)
	                {
	                    parentStateMachine.ReceiveMessage("Rails");
	                }
	            }
			}
            
            // Having a target is enough to stay, even if both path searches fail.
            despawn = false;
        }

        if (despawn)
        {
            sharedData.Despawn();
        }
    }

    public override void DoAction()
    {
        if (sharedData.IsAttacking)
        {
            Attacking();
        }
        else
        {
            Tracking();
        }
    }

    void Tracking()
    {
        if (sharedData.Target == null || sharedData.TargetHealth != null && sharedData.TargetHealth.isDead)
        {
            sharedData.SetTarget(sharedData.Manager.RequestNewTarget(this.gameObject, sharedData.TargetingMode, sharedData.TargetingType), true);
            if (sharedData.Target != null)
            {
                sharedData.PathRunner.FindPath(sharedData.LeaderTransform.position, sharedData.GetTargetPosition(sharedData.TargetTransform));
            }
            else
            {
                sharedData.Despawn();
                return;
            }
        }

        // In attack range the attack starts and the curve morph is cleared; the next tick takes
        // the Attacking branch.
        if (sharedData.TargetDistanceCheck(sharedData.AttackDistance))
        {
            sharedData.EnableAttack();
            sharedData.MorphCurve(Vector3.zero);
        }
        else
        {
            Vector3 translation;

            if (sharedData.PathRunner.PathRunnerUpdate(out translation))
			{
	            if (translation != Vector3.zero && sharedData.InActiveVicinity)
	            {
	                sharedData.UpdateWalkDirection(translation);
	            }
	
	            sharedData.LeaderTransform.Translate(translation * speed * NetTime.deltaTime);
	            sharedData.MorphCurve(translation * sharedData.morphDistance);
			}
			else
			{
	            // At the path's end a new direct path is tried. On failure the leader takes rails
	            // to the closest node. Any other result, or failure with no reachable node,
	            // despawns.
	            bool despawn = true;
				PATH_RESULT result = sharedData.PathRunner.FindPath(sharedData.LeaderTransform.position, sharedData.GetTargetPosition(sharedData.TargetTransform));
				switch(result)
				{
				case PATH_RESULT.Success:
					despawn = false;
					break;
					
				case PATH_RESULT.Failure:
	                // we're at the goal
	                // if we're not near the target... pathfind rails again
				    BugNode node = sharedData.Manager.FindClosestNodeWithPath<BugNode>(sharedData.Target, sharedData.EnemyType);
	
	                if (node != null && sharedData.PathRunner.FindPath(sharedData.LeaderTransform.position, sharedData.GetTargetPosition(node.NodeTransform)) == PATH_RESULT.Success)
	                {
	                    parentStateMachine.ReceiveMessage("Rails");
	                    despawn = false;
	                }
					break;
				}
				
                if (despawn)
                {
                    sharedData.Despawn();
                }
			}
        }
    }

    protected virtual void Attacking()
    {
        // Only a missing target is replaced here; a dead one is handled by the range check below.
        if (sharedData.Target == null)
        {
            sharedData.SetTarget(sharedData.Manager.RequestNewTarget(this.gameObject, sharedData.TargetingMode, sharedData.TargetingType), true);
            if (sharedData.Target == null)
            {
                sharedData.DisableAttack();
                return;
            }
        }

        if (sharedData.InActiveVicinity)
        {
            sharedData.UpdateWalkDirection(sharedData.TargetTransform.position - sharedData.LeaderTransform.position);
        }

        // The attack ends once TargetDistanceCheck fails for attack distance plus 0.8, wider than
        // the distance that started it, or once the target is dead. With attack distance 2, the
        // check for ending uses 2.8. The path is reset as well.
        if (!sharedData.TargetDistanceCheck(sharedData.AttackDistance + 0.8f) || sharedData.TargetHealth != null && sharedData.TargetHealth.isDead)
        {
            sharedData.DisableAttack();
            sharedData.PathRunner.ResetPath();
        }
    }

    /// <summary>
    /// Leaving the state mid-attack ends the attack.
    /// </summary>
    public override void DoDisable()
    {
        if (sharedData.IsAttacking)
        {
            sharedData.DisableAttack();
        }
    }
}
