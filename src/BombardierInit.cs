/*
 * For an elite spawn, also swaps the projectile prefab, launch force and fire rate on the
 * referenced Bombardier attack, and skips this if no attack is assigned.
 */
using UnityEngine;

public class BombardierInit : StationaryEnemyInit {

	[Header("Bombardier Attributes")]
	[Tooltip("These attributes are specific to Bombardier and will change based on whether it should be Elite.")]
	[SerializeField]
	BombardierAttack attack;

	[SerializeField]
	GameObject eliteShotPrefab;
	[SerializeField]
	float eliteShotForce;
	[SerializeField]
	float eliteFireRate;

	public override void MakeElite () {
		base.MakeElite ();

		if (attack != null) {			
			attack.launchAttributes.Update (eliteShotPrefab, eliteShotForce, eliteFireRate);
		}
	}
}
