/*
 * Damage-over-time object attached to a target Health. Initialize can weaken the target and flag
 * it to explode on death. Update damages the target, or heals it when healsTarget is set, every
 * damageInterval until maxTime passes or its health reaches zero. RemoveDOT then reverses both
 * flags, removes the tag entry and destroys this object. ResetTotalTime restarts the duration.
 */
using UnityEngine;

public class DOT : MonoBehaviour 
{
	[SerializeField] private float maxTime;
	[SerializeField] private float damageInterval;
	[SerializeField] private int damage;
	[SerializeField] private bool makesTargetExplode;
	[SerializeField] private bool weakensTarget;
	[SerializeField] private float weakenAmount;
	[Tooltip("Heals target health by damage amount instead of hurting it")]
	[SerializeField] private bool healsTarget;
	[SerializeField] private Health.DamageTYPE damageType = Health.DamageTYPE.phys;
	private float totalTime;
	private float currentTime;

	private Health targetHealth;
	private GameObject attacker;
	private string dotTag;

	public void Initialize(GameObject aAttacker, Health aTargetHealth, string aDotTag)
	{
		attacker = aAttacker;
		targetHealth = aTargetHealth;
		dotTag = aDotTag;

		if (weakensTarget)
		{
			targetHealth.WeakenViaDOT(weakenAmount);
		}

		if (makesTargetExplode)
		{
			targetHealth.explodesOnDeath = true;
		}
	}

	private void Update()
	{
		totalTime += NetTime.deltaTime;

		// Destroy takes effect later, so the tick below can still run in this frame.
		if (totalTime >= maxTime || targetHealth.health <= 0)
		{
			RemoveDOT();
		}

		currentTime += NetTime.deltaTime;

		// With damageInterval 0.5 and maxTime 2 this ticks roughly four times.
		if (currentTime >= damageInterval)
		{
			if (healsTarget)
			{
				targetHealth.Heal(damage);
			}
			else 
			{
			targetHealth.DoDamage(damage, attacker, damageType, true, false, false);
			}

			currentTime = 0;
		}
	}

	public void RemoveDOT()
	{
		if (targetHealth != null)
		{
			if (weakensTarget)
			{
				targetHealth.UnweakenViaDOT();
			}
			
			if (makesTargetExplode)
			{
				targetHealth.explodesOnDeath = false;
			}
			targetHealth.RemoveDotFromDictionary(dotTag);
		}
		Destroy(gameObject);
	}

	public void ResetTotalTime()
	{
		totalTime = 0;
	}
}
