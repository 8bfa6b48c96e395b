/*
 * Moves a soldier leader and its bugs over path nodes toward a target, and switches between
 * walking, a paused jump and attacking. The shared SoldierLeaderData holds the target, the path
 * runner and the bug list, and IsAttacking picks which update runs each frame. When the direct
 * path to a target fails, the closest BugNode that has a path is tried and the state machine is
 * sent "Rails". The leader despawns when no target can be found or no route can be made.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackTargetPlatformer : State {
  [SerializeField]
  private float groundSpeed = 0;
  [SerializeField]
  private float jumpSpeed = 0;
  [SerializeField]
  private float jumpPauseTime = 0;
  
  public override List<string> SetupTransitionKeys() {
    List<string> transitionKeys = new List<string>();
    transitionKeys.Add("Rails");
    transitionKeys.Add("Despawn");
    return transitionKeys;
  }
  
  private SoldierLeaderData sharedData;
  
  public override void Initialize() {
    base.Initialize();
    this.sharedData = gameObject.GetComponent<SoldierLeaderData>();
    
    // Each instance adds a random 0 to 0.25 to its ground speed. For example, a base of 2 becomes
    // somewhere between 2 and 2.25.
    float groundSpeedVariance = NetRandom.Range(0.0f, 0.25f);
    this.groundSpeed += groundSpeedVariance;
  }
  
  public override void DoEnable() {
    this.currentSpeed = this.groundSpeed;
    
    // A missing target, or one whose health reports dead, is replaced before any path is built.
    if (this.sharedData.Target == null || (sharedData.TargetHealth != null && sharedData.TargetHealth.isDead)) {
      sharedData.SetTarget(this.sharedData.Manager.RequestNewTarget(gameObject, this.sharedData.TargetingMode, this.sharedData.TargetingType));
    }
    
    // This flag ends up true only when no target exists, and in that case the leader despawns
    // below.
    bool findSuccess = true;
    if (this.sharedData.Target != null) {
      if (!this.sharedData.PathRunner.HasPath) {
        // A new path is built only if the runner has none. When the direct path fails, a reachable
        // rail node near the target is tried and the state switches to "Rails" on success.
        if (this.sharedData.PathRunner.FindPath(this.sharedData.LeaderTransform.position, sharedData.GetTargetPosition(this.sharedData.TargetTransform)) == PATH_RESULT.Failure) {
          BugNode railTarget = this.sharedData.Manager.FindClosestNodeWithPath<BugNode>(this.sharedData.Target, this.sharedData.EnemyType);
          if (railTarget != null && this.sharedData.PathRunner.FindPath(this.sharedData.LeaderTransform.position, railTarget.NodeTransform.position) == PATH_RESULT.Success) {
            this.parentStateMachine.ReceiveMessage("Rails");
          }
        }
      }
      
      findSuccess = false;
    }
    
    if (findSuccess) {
      this.sharedData.Despawn();
    } else {
      // With a target, the bugs leave idle whether or not a path was found.
      foreach (Bug bug in this.sharedData.Bugs) {
        bug.Animator.SetBool("Idle", false);
      }
    }
  }
  
  public override void DoAction() {
    if (this.sharedData.IsAttacking) {
      this.Attacking();
    } else {
      this.Tracking();
    }
  }
  
  private void Tracking() {
    // Retargeting is skipped mid-jump, so a jump always finishes toward its cached node.
    if (!this.isJumping) {
      if (this.sharedData.Target == null || this.sharedData.TargetHealth.isDead) {
        this.sharedData.SetTarget(this.sharedData.Manager.RequestNewTarget(gameObject, this.sharedData.TargetingMode, this.sharedData.TargetingType));
        
        if (this.sharedData.Target != null) {
          this.sharedData.PathRunner.FindPath(this.sharedData.LeaderTransform.position, this.sharedData.GetTargetPosition(this.sharedData.TargetTransform));
        } else {
          this.sharedData.Despawn();
          return;
        }
      }
    }
    
    // Attacking starts only on the ground and within AttackDistance. Bugs go idle before
    // EnableAttack makes DoAction switch to Attacking.
    if (!this.isJumping && this.sharedData.TargetDistanceCheck(this.sharedData.AttackDistance)) {
      foreach (Bug bug in this.sharedData.Bugs) {
        bug.Animator.SetBool("Idle", true);
      }
      
      this.sharedData.EnableAttack();
    } else {
      Vector3 pathDirection = Vector3.zero;
      // A false result from the runner means there is nothing to follow, and the else branch below
      // tries to repath.
      if (this.sharedData.PathRunner.PathRunnerUpdate(out pathDirection)) {
        if (pathDirection != Vector3.zero) {
          this.sharedData.UpdateWalkDirection(pathDirection);
        }
        
        PathNode currentNode = this.sharedData.PathRunner.CurrentNode;
        if (this.isJumping) {
          // A change of the current node from the one cached at takeoff marks the landing. Speed
          // returns to ground speed and both animation flags clear.
          if (this.cachedPathNode != currentNode) {
            this.isJumping = false;
            this.currentSpeed = this.groundSpeed;
            
            foreach (Bug bug in this.sharedData.Bugs) {
              bug.Animator.SetBool("Idle", false);
              bug.Animator.SetBool("Jump", false);
            }
          }
        } else if (currentNode != null && !VectorUtilities.WithinRange(this.transform.position, currentNode.Location, 2.0f)) {
          foreach (Bug bug in this.sharedData.Bugs) {
            bug.Animator.SetBool("Idle", true);
          }
          
          this.cachedPathNode = currentNode;
          StartCoroutine(ProcessJump());
        }
        
        // Movement scales by currentSpeed, which stays 0 during the jump pause, so the leader
        // holds still until ProcessJump sets jumpSpeed.
        this.sharedData.LeaderTransform.Translate(pathDirection * this.currentSpeed * NetTime.deltaTime);
      } else {
        bool despawn = true;
        
        // The leader despawns on any result except Success, or a Failure rescued by a rail node it
        // can path to.
        PATH_RESULT result = this.sharedData.PathRunner.FindPath(this.sharedData.LeaderTransform.position, this.sharedData.GetTargetPosition(this.sharedData.TargetTransform));
        switch (result) {
          case PATH_RESULT.Success:
            despawn = false;
            break;
          case PATH_RESULT.Failure:
            BugNode railTarget = this.sharedData.Manager.FindClosestNodeWithPath<BugNode>(this.sharedData.Target, this.sharedData.EnemyType);
            if (railTarget != null && this.sharedData.PathRunner.FindPath(this.sharedData.LeaderTransform.position, this.sharedData.GetTargetPosition(railTarget.NodeTransform)) == PATH_RESULT.Success) {
              this.parentStateMachine.ReceiveMessage("Rails");
              despawn = false;
            }
            break;
        }
        
        if (despawn) {
          this.sharedData.Despawn();
        }
      }
    }
  }
  
  private void Attacking() {
    // A dead or missing target is replaced, and the leader despawns if none is available.
    if (this.sharedData.Target == null || this.sharedData.TargetHealth.isDead) {
      this.sharedData.SetTarget(this.sharedData.Manager.RequestNewTarget(gameObject, this.sharedData.TargetingMode, this.sharedData.TargetingType));
      
      if (this.sharedData.Target == null) {
        this.sharedData.Despawn();
        return;
      }
    }
    
    // The walk direction keeps facing the target while attacking.
    this.sharedData.UpdateWalkDirection(sharedData.TargetTransform.position - sharedData.LeaderTransform.position);
    
    // A dead target or one out of range ends the attack. The path is reset and the bugs leave idle
    // before Tracking resumes.
    if ((this.sharedData.TargetHealth != null && this.sharedData.TargetHealth.isDead) || !sharedData.TargetDistanceCheck(this.sharedData.AttackDistance)) {
      this.sharedData.DisableAttack();
      this.sharedData.PathRunner.ResetPath();
      
      foreach (Bug bug in this.sharedData.Bugs) {
        bug.Animator.SetBool("Idle", false);
      }
    }
  }
  
  /// <summary>
  /// This is the node that was current when the jump began. Any change from it is read as the
  /// landing.
  /// </summary>
  private PathNode cachedPathNode;
  /// <summary>
  /// While this is true, Tracking neither retargets nor enters an attack.
  /// </summary>
  private bool isJumping = false;
  private float currentSpeed = 0;
  private IEnumerator ProcessJump() {
    this.currentSpeed = 0.0f;
    this.isJumping = true;
    
    // The jump pauses at zero speed for jumpPauseTime, then moves at jumpSpeed with the Jump
    // animation until Tracking sees the node change.
    yield return NetWaitFor.Seconds(this, this.jumpPauseTime);
    
    this.currentSpeed = this.jumpSpeed;
    
    foreach (Bug bug in this.sharedData.Bugs) {
      bug.Animator.SetBool("Jump", true);
    }
  }
  
  public override void DoDisable() {
    // An active attack is ended and the bugs leave idle, so the next state starts with them not
    // idling.
    if (this.sharedData.IsAttacking) {
      this.sharedData.DisableAttack();
      
      foreach (Bug bug in this.sharedData.Bugs) {
        bug.Animator.SetBool("Idle", false);
      }
    }
  }
}
