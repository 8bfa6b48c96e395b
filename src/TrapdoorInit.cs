/*
 * For an elite spawn, also replaces the trapdoor attack's damage and attack rate, provided an
 * attack is assigned.
 */
using UnityEngine;

public class TrapdoorInit : StationaryEnemyInit {

	[SerializeField]
	TrapdoorAttack attack;

	[Tooltip("These attributes are specific to Bombardier and will change based on whether it should be Elite.")]
	[Header("Elite Values")]
	[SerializeField]
	int eliteDamage;
	[SerializeField]
	float eliteAttackRate;

	public override void MakeElite () {
		base.MakeElite ();

		if (attack != null) {			
			attack.Damage = eliteDamage;
			attack.AttackRate = eliteAttackRate;
		}
	}
}
