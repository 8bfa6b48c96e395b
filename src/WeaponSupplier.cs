/*
 * Registry of weapon, bomb and explosion prefabs keyed by enums and filled from serialized hash
 * tables. Awake builds each table's lookup, then creates an ObjectPool for every bullet, bomb and
 * explosion prefab. GetBulletPool and GetBombPool later find those pools through HiveManager by
 * prefab object, so they only work after Awake. The string-based getters parse enum names and fall
 * back to a default entry for unknown names.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WeaponSupplier : MonoBehaviour 
{
	/// <summary>
	/// Awake casts loop indices to this enum, so member order is also the table key order.
	/// </summary>
	public enum eWeaponTypes
	{
		#region All Types

		PulseRifleLevel1,
		PulseRifleLevel2,
		PulseRifleLevel3,
		FlameThrowerLevel1,
		FlameThrowerLevel2,
		FlameThrowerLevel3,
		PlasmaChargerLevel1,
		PlasmaChargerLevel2,
		PlasmaChargerLevel3,
		CryoCannonLevel1,
		CryoCannonLevel2,
		CryoCannonLevel3,
		MissileLauncherLevel1,
		MissileLauncherLevel2,
		MissileLauncherLevel3,
		ShotgunLevel1,
		ShotgunLevel2,
		ShotgunLevel3,
        /// <summary>
        /// Has no bullet prefab; Awake skips its numeric value (18) when building pools.
        /// </summary>
        Thrown,
        GasGunLevel1,
        GasGunLevel2,
        GasGunLevel3,
        BrassBlessingLevel1,
        BrassBlessingLevel2,
        BrassBlessingLevel3,
        GammaRayLevel1,
        GammaRayLevel2,
        GammaRayLevel3,
        TeslaGunLevel1,
        TeslaGunLevel2,
        TeslaGunLevel3,
        UltraRayLevel1,
        UltraRayLevel2,
        UltraRayLevel3,
        RailgunLevel1,
        RailgunLevel2,
        RailgunLevel3
		#endregion
	}

	/// <summary>
	/// Awake casts 0 to Count-1 to this enum, so the bomb table is expected to hold an entry for
	/// each of those values.
	/// </summary>
	public enum eBombTypes
	{
		Standard,
		ProximityTrigger,
		RemoteDetonator,
		StickyFuse,
		GasGrenade,
		ClusterGrenade,
        ClusterGrenadeMini,
		PinwheelGrenade,
		HealingGrenade
	}

	public enum eExplosionTypes
	{
		Pulse,
		MissileSmall,
		MissileLarge,
		ChargeLevel1,
		ChargeLevel2,
		ChargeLevel3,
		BombStandard,
		BombProximity,
		BombRemote,
		BombSticky,
		CaretakerEgg,
		ExplosiveEgg,
		BeamIn,
		BeamInTeleport,
		JumperDeath,
		BugPlasma,
        ChargeLevel1Mini,
        ChargeLevel2Mini,
        ChargeLevel3Mini,
		GasCloud,
        VomitExplosion,
        BombClusterMini,

        BugDeathExplosion,
        BugDeathExplosionMini,
        FloaterExplosion,
        HealingExplosion,
        PinwheelExplosion,

        StalkerBlinkExplosion,
        DoorExplosion,
        QueenBeamExplosion,
        QueenSmashExplosionQLeft,
        QueenSmashExplosionQRight,
        QuantumBlinkExplosion,
        BugPlasmaMini
    }

	/// <summary>
	/// Only read by GetPatternPrefab; no pool is built from it.
	/// </summary>
	[SerializeField]
	private WeaponTypeHashTable allPatterns;

    [SerializeField]
    private WeaponTypeHashTable allBulletTypes;
	
	[SerializeField]
	private BombTypeHashTable allBombTypes;

	[SerializeField]
	private ExplosionTypeHashTable allExplosionTypes;

    public List<EquipmentData> equipmentData;

	private void Awake()
	{
		// The lookups have to be built before the loops below read hashtable.
		allPatterns.InitializeHashtable();
		allBulletTypes.InitializeHashtable();
		allBombTypes.InitializeHashtable();
		allExplosionTypes.InitializeHashtable();

		GameObject weaponPoolsContainer = new UnityEngine.GameObject("Weapon Pools Container");
		// Iterates by index, so it assumes the bullet table's keys run from 0 to Count-1 in enum
		// order.
		for (int i = 0; i < allBulletTypes.hashtable.Count; i++)
		{
			/*			no object exists for eWeaponTypes.Thrown, will cause HiveManager exception	 */
			if (i == (int)WeaponSupplier.eWeaponTypes.Thrown) { continue; }

			GameObject poolObj					=		new UnityEngine.GameObject("Bullet object pool");
			ObjectPool pool						=		poolObj.AddComponent<ObjectPool>();

            GameObject bulletObject = allBulletTypes.hashtable[(eWeaponTypes)i];

			// Pool size comes from the prefab's PoolableObject, so every pooled bullet prefab
			// needs that component. Prefabs with a Projectile use the typed Initialize.
			if (bulletObject.GetComponent<Projectile>() != null)
			{
				// Passing true makes the bullet pool player-count based.
				pool.Initialize<Projectile>(bulletObject, bulletObject.GetComponent<PoolableObject>().poolSize, true);
			} else
			{
				pool.Initialize(bulletObject, bulletObject.GetComponent<PoolableObject>().poolSize, true);
			}
		}

		for (int i = 0; i < allBombTypes.hashtable.Count; i++)
		{
			GameObject poolObj					=		new UnityEngine.GameObject("Bomb object pool");
			ObjectPool pool						=		poolObj.AddComponent<ObjectPool>();

            LaunchThrownWeaponProjectile bombProjectile  = allBombTypes.hashtable[(eBombTypes)i];

            pool.Initialize<LaunchThrownWeaponProjectile>(bombProjectile.gameObject, bombProjectile.poolSize, true);
        }

		for (int i = 0; i < allExplosionTypes.hashtable.Count; i++)
		{
			GameObject poolObj					=		new UnityEngine.GameObject("Explosion object pool");
			ObjectPool pool						=		poolObj.AddComponent<ObjectPool>();

            Explosion explosion = allExplosionTypes.hashtable[(eExplosionTypes)i];

			// Explosions are pooled with aPlayerCountBased false, unlike bullets and bombs.
			pool.Initialize<Explosion>(explosion.gameObject, explosion.poolSize, false);
		}
	}

    /// <summary>
    /// Calls InitializeEditorLists on each table when the application quits.
    /// </summary>
    void OnApplicationQuit()
    {
        allPatterns.InitializeEditorLists();
        allBulletTypes.InitializeEditorLists();
        allBombTypes.InitializeEditorLists();
        allExplosionTypes.InitializeEditorLists();
    }

	/// <summary>
	/// Returns the stored prefab reference; no instance is created.
	/// </summary>
	public GameObject GetPatternPrefab(eWeaponTypes aKey)
	{
        return allPatterns.hashtable[aKey];
	}

	/// <summary>
	/// Matches by the same prefab object that Awake passed to the pool's Initialize.
	/// </summary>
	public ObjectPool GetBulletPool(eWeaponTypes aKey)
	{
		return HiveManager.Instance.GetPool(allBulletTypes.hashtable[aKey].gameObject);
	}

    public ObjectPool GetBombPool(eBombTypes aKey)
	{
        return HiveManager.Instance.GetPool(allBombTypes.hashtable[aKey].gameObject);
	}

	/// <summary>
	/// The name must match a member exactly, because IsDefined on a string is case-sensitive, and a
	/// null name throws. Example: "ShotgunLevel2" gives ShotgunLevel2, while "shotgunlevel2" gives
	/// PulseRifleLevel1.
	/// </summary>
	public eWeaponTypes GetWeaponType(string aKey)
	{
        if (System.Enum.IsDefined(typeof(eWeaponTypes), aKey) == true)
        {
            return (eWeaponTypes)System.Enum.Parse(typeof(eWeaponTypes), aKey);
        }

        return eWeaponTypes.PulseRifleLevel1;
	}

	/// <summary>
	/// Same matching rules as GetWeaponType; unknown names give Standard.
	/// </summary>
	public eBombTypes GetBombType(string aKey)
	{
		if(System.Enum.IsDefined(typeof(eBombTypes), aKey) == true)
		{
			return (eBombTypes)System.Enum.Parse(typeof(eBombTypes), aKey);
		}
		
		return eBombTypes.Standard;
	}

	/// <summary>
	/// Returns the projectile component for the named bomb, and the Standard entry for unknown
	/// names.
	/// </summary>
	public LaunchThrownWeaponProjectile GetBombData(string aKey)
	{
		if(System.Enum.IsDefined(typeof(eBombTypes), aKey) == true)
		{
			return allBombTypes.hashtable[(eBombTypes)System.Enum.Parse(typeof(eBombTypes), aKey)];
		}
		
		return allBombTypes.hashtable[eBombTypes.Standard];
	}
}
