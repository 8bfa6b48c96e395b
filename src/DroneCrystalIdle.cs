/*
 * Extends the elite drone idle behaviour with timed shooting. PerformAction adds frame time to a
 * counter and, each time the counter passes fireRate, takes a projectile from a shared pool,
 * places it at the launch point with a randomly spread angle, launches it and plays a shot sound.
 */
using FMODUnity;
using UnityEngine;

public class DroneCrystalIdle : EliteDroneIdle
{
    #region Editor Variables
    [SerializeField]
    private GameObject projectilePrefab;

    [SerializeField]
    private float fireRate = .75f;

    [SerializeField]
    private GameObject projectileLaunchPoint;

    [SerializeField]
    private float fireForce = 200.0f;
    #endregion

    #region Private Variables
    private float currentFireRate;
    private ObjectPool pool;
    #endregion


    [EventRef]
    [SerializeField]
    private string shootSoundPath;

    #region Overrides
    public override void Initialize()
    {
        base.Initialize();

        // A pool already registered for the prefab is reused; only when none exists is a new one
        // built, sized by the prefab's PoolableObject.poolSize.
        pool = HiveManager.Instance.GetPool(projectilePrefab);

        if (pool == null)
        {
            GameObject poolGo = new GameObject("Enemy electric orb projectile pool");
            pool = poolGo.AddComponent<ObjectPool>();
            pool.Initialize<Projectile>(projectilePrefab, projectilePrefab.GetComponent<PoolableObject>().poolSize);
        }
    }

    protected override void PerformAction()
    {
        currentFireRate += NetTime.deltaTime;

        if (currentFireRate > fireRate)
        {
            // Any time past fireRate is dropped, so shots are at least fireRate seconds apart
            // rather than catching up.
            currentFireRate = 0;

            Fixed32 angle = Vector3.Angle(transform.position, transform.up) * Mathf.Sign(transform.up.y);

            // NetRandom.Spread(50) adds a random offset to the angle so shots don't repeat the
            // same line.
            angle += NetRandom.Spread(50);

            FixedVector2 direction = FixedVector2.InDirection(angle * FixedMath.Deg2Rad);

            Projectile projectile = pool.GetObjectComponent<Projectile>();
            projectile.gameObject.SetActive(true);
            projectile.transform.position = projectileLaunchPoint.transform.position;
            projectile.transform.Rotate(projectile.transform.forward * (float)angle);

            projectile.Launch(fireForce, direction, this.gameObject);

            AudioController.PlayOneShot(shootSoundPath, transform.position);
        }
    }

    protected override void ResetAction()
    {
        base.ResetAction();

        // The next shot after a reset waits a full fireRate interval.
        currentFireRate = 0;
    }

    public override void DoDisable()
    {
        base.DoDisable();
    }
    #endregion
}
