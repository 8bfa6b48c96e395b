/*
 * Runs the stalker's grab attack. On enable, a coroutine makes the stalker invincible, pauses the
 * target player unless the target is the backpack, starts the attack animation and sound, and
 * drags the stalker toward the target each frame. ApplyAttackDamage and FinishAttack are called
 * from outside: one lands the hit, and the other ends the drag loop through the shared Attacking
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StalkerAttack : State 
{
    #region Fields

	[SerializeField] private Health.DamageTYPE damageType;

	[SerializeField] private int damage;

	[Header("Audio")]
	[FMODUnity.EventRef]
	[SerializeField] private string attackSound;

    private LaughingStalkerSharedData sharedData;

    [SerializeField] private float speed = 2f;
    #endregion

    #region Setup

    public override List<string> SetupTransitionKeys()
    {
        List<string> returnValue = new List<string>();

        return returnValue;
    }

    public override void Initialize()
    {
        base.Initialize();

        sharedData = GetComponent<LaughingStalkerSharedData>();
    }

    #endregion

	public override void DoEnable()
	{
		base.DoEnable();

        StartCoroutine(ProcessAttack());
	}

    private IEnumerator ProcessAttack()
    {
        sharedData.Health.isInvincible = true;

        // An invincible target is not paused here and is not hurt later; the backpack is never
        // paused.
        if(!sharedData.TargetHealth.isInvincible)
        {
            if(HiveManager.Instance.Backpack == null || HiveManager.Instance.Backpack.gameObject != sharedData.Target)
            {
                sharedData.Target.GetComponent<PlayerSharedData>().StateMachine.ReceiveMessage("PausePlayer");
            }
        }

        sharedData.Attacking = true;

        sharedData.Animator.SetBool("Attacking", true);
        sharedData.Animator.SetTrigger("Attack");

		AudioController.PlayOneShot(attackSound, transform.position);

        // Runs until FinishAttack clears Attacking; StopAllCoroutines in DoDisable and OnDisable
        // also ends it.
        while(sharedData.Attacking)
        {
            transform.position = Vector3.MoveTowards(transform.position, sharedData.Target.transform.position, speed * NetTime.deltaTime);

            yield return null;
        }
    }

	public void ApplyAttackDamage()
	{
		
        BackpackController backpack = HiveManager.Instance.Backpack;

        // Picks a new target when there is none or when the target is the backpack while held,
        // before the invincibility check.
        if(sharedData.Target == null || (backpack != null && backpack.gameObject == sharedData.Target && backpack.IsHeld))
        {
            sharedData.FindTarget();
        }

        if(!sharedData.TargetHealth.isInvincible)
        {
            // The backpack takes ordinary damage of the set type; any other target is killed
            // outright.
            if(backpack != null && backpack.gameObject == sharedData.Target)
            {
                sharedData.TargetHealth.DoDamage(damage, gameObject, damageType, false, false, true);
            }
            else
            {
                sharedData.TargetHealth.Kill();
            }
        }
	}

    public void FinishAttack()
    {
        sharedData.Attacking = false;
        sharedData.Animator.SetBool("Attacking", false);

        // The shared data handles what comes after the attack, once the flag and animator bool are
        // cleared.
        sharedData.RecoverAfterAttack();
    }

	public override void DoDisable()
	{
		base.DoDisable();
		StopAllCoroutines();
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}
}
