/*
 * Attack state for a flying bug. Initialize finds or creates a projectile pool for bulletPrefab,
 * makes an instance of the gun prefab, points its Weapon at the pool and swaps it into the
 * WeaponManager, which stays disabled until this state is entered. While active, each DoAction
 * aims the weapon at the bug's target; leaving the state stops the charge animation and disables
 * the weapon manager again.
 */
using UnityEngine;

public class FlyingAttack : State
{
  [SerializeField]
  GameObject FlyerGunPrefab, bulletPrefab;
  Bug bug;
  WeaponManager weaponManager;
  BugLaunchWeapon bugWeapon;
  ObjectPool projectilePool;

  public override System.Collections.Generic.List<string> SetupTransitionKeys()
  {
    System.Collections.Generic.List<string> transitionKeys = new System.Collections.Generic.List<string>();
    transitionKeys.Add( "IdleLevel" );
    
    return transitionKeys;
  }

  public override void Initialize()
  {
    base.Initialize();
    projectilePool = HiveManager.Instance.GetPool( bulletPrefab );
    // A new pool is created only if HiveManager has none for this prefab, and it is sized by the
    // prefab's PoolableObject.poolSize.
    if( projectilePool == null )
    {
				GameObject projectile = new GameObject("Buzzer projectile pool");
      projectilePool = projectile.AddComponent<ObjectPool>();
      projectilePool.Initialize<Projectile>( bulletPrefab, bulletPrefab.GetComponent<PoolableObject>().poolSize, false );
    }

    bug = GetComponent<Bug>();
		weaponManager = GetComponent<WeaponManager>();
		if( FlyerGunPrefab != null )
    {
      GameObject go = GameObject.Instantiate( FlyerGunPrefab ) as GameObject;
      bugWeapon = go.GetComponent<BugLaunchWeapon>();
      Weapon bulletType = go.GetComponent<Weapon>();
      if( bulletType != null )
      {
        bulletType.SetBulletType( projectilePool );
      }
      
      weaponManager.SwapWeapons( go );
    }
    weaponManager.Initialize();
		weaponManager.enabled = false;
  }
  
  public override void DoEnable()
  {
		weaponManager.enabled = true;
    // On each entry the shoot time is reset with 1 and a fire rate between 1 and 2 is picked.
    bugWeapon.ResetShootTime( 1 );
    bugWeapon.fireRate = NetRandom.Range( 1f, 2f );
  }

  public override void DoAction()
  {
    // The aim position is updated only while the bug has a target.
    if( bug.Target != null )
    {
		  weaponManager.SetTargetPosition( bug.TargetTransform.position );
    }
  }
   
  public override void DoDisable()
  {
    bugWeapon.StopChargeAnim();
		weaponManager.enabled = false;
  }
}
