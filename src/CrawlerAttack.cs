/*
 * Melee attack state for a crawler. Each DoAction checks whether the bug's target is within
 * attackRange and, if no attack is underway, enables a damage collider and triggers the "Attack"
 * animation. When the animation tagged "Attacking" finishes, the collider is disabled and its
 * targets are cleared. The state sends no transitions.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class CrawlerAttack : State
{
    [SerializeField]
    private CrawlerDamageOnCollision damageOnCollision;
    [SerializeField]
    private float attackRange;

    private Bug bug;
    /// <summary>
    /// Blocks new attacks until FinishAttack runs. It is also reset on disable so the flag cannot
    /// stay set if the animation wait never completes.
    /// </summary>
    private bool attacking;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionMessages = new List<string>();
        return transitionMessages;
    }

    public override void Initialize()
    {
        base.Initialize();
        bug = GetComponent<Bug>();
        damageOnCollision.gameObject.SetActive(false);
        // The collider starts disabled and is active only during an attack.
        damageOnCollision.Initialize(bug);
    }

    public override void DoAction()
    {
        CheckDistanceToTarget();
    }

    private void Attack()
    {
        attacking = true;
        damageOnCollision.gameObject.SetActive(true);
        bug.Animator.SetTrigger("Attack");
        StartCoroutine(MecanimAnimator.WaitForAnimationByTag(bug.Animator, "Attacking", 0, FinishAttack, this, 0.01f));
    }

    private void FinishAttack()
    {
        attacking = false;
        damageOnCollision.gameObject.SetActive(false);
        damageOnCollision.ClearTargets();
    }

    private void CheckDistanceToTarget()
    {
        if (bug.Target != null && !attacking && VectorUtilities.WithinRange(bug.TargetTransform.position, transform.position, attackRange))
        {
            Attack();
        }
    }

    void OnDisable()
    {
        attacking = false;
        damageOnCollision.gameObject.SetActive(false);
    }

    public override void DoDisable()
    {
        damageOnCollision.gameObject.SetActive(false);
        damageOnCollision.ClearTargets();
    }
}
