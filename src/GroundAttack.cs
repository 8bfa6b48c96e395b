/*
 * Melee state for a ground bug. Once timeBetweenAttacks plus a random offset of 0 to 0.25 has
 * passed, it turns on a hit collider object, triggers "Attack" and keeps the collider on for
 * lengthOfAttack using a coroutine, then resets the timer. The collider's local x position is
 * mirrored when the animator's WalkDirection is 2.
 */
using UnityEngine;
using System.Collections;

public class GroundAttack : State
{
	[SerializeField]
	GameObject attackCollisionObject;
	[SerializeField]
	float timeBetweenAttacks, lengthOfAttack;

  OnCollision onCollision;
  Vector3 attackCollisionPosition;
  Vector3 negAttackCollisionPosition;

  Bug bug;
  float currentTime = 0;
  bool isAttacking = false;
  float attackTimeOffset = 0;

  public override System.Collections.Generic.List<string> SetupTransitionKeys()
  {
    System.Collections.Generic.List<string> transitionKeys = new System.Collections.Generic.List<string>();
    return transitionKeys;
  }
  
  public override void Initialize()
  {
    base.Initialize();
    onCollision = attackCollisionObject.GetComponent<OnCollision>();
    onCollision.Initialize();

    attackCollisionPosition = onCollision.transform.localPosition;
    negAttackCollisionPosition = attackCollisionPosition;
    // Only x is negated: a position of (0.5, 0.2) becomes (-0.5, 0.2).
    negAttackCollisionPosition.x = -negAttackCollisionPosition.x;

    bug = gameObject.GetComponent<Bug>();
    attackCollisionObject.SetActive( false );
    // Starting the timer at timeBetweenAttacks means the first attack comes after just the random
    // offset.
    currentTime = timeBetweenAttacks;
    isAttacking = false;
  }


  public override void DoEnable ()
  {
    attackTimeOffset = NetRandom.Range( 0.0f, 0.25f );
    isAttacking = false;
    attackCollisionObject.SetActive( false );
  }

  public override void DoAction ()
  {
    if( !isAttacking )
    {
      // Facing is updated only between attacks, so the collider does not flip during a swing.
      if( bug.Animator.GetInteger( "WalkDirection" ) == 2 )
      {
        attackCollisionObject.transform.localPosition = negAttackCollisionPosition;
      }
      else
      {
        attackCollisionObject.transform.localPosition = attackCollisionPosition;
      }

      currentTime += NetTime.deltaTime;
      if( currentTime >= ( timeBetweenAttacks + attackTimeOffset ) )
      {
        Attack();
      }
    }
  }

  void Attack ()
  {
    // Clearing the trigger helper before turning the collider on keeps contacts from an earlier
    // attack from carrying over.
    onCollision.TriggerHelper.Clear();
    attackCollisionObject.SetActive( true );
    bug.Animator.SetTrigger( "Attack" );
    isAttacking = true;
    StartCoroutine( ProcessAttack() );
  }

  IEnumerator ProcessAttack ()
  {
    yield return NetWaitFor.Seconds( this, lengthOfAttack );
    isAttacking = false;
    currentTime = 0;
    attackCollisionObject.SetActive( false );
  }
  
  public override void DoDisable()
  {
    // Stopping a pending ProcessAttack keeps it from changing state after leaving, and the full
    // timer makes the next entry attack quickly.
    StopAllCoroutines();
    attackCollisionObject.SetActive( false );
    currentTime = timeBetweenAttacks;
    isAttacking = false;
  }
}
