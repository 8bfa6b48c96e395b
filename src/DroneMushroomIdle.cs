/*
 * Idle state for a drone that fires pooled gas projectiles while EliteDroneIdle keeps it in its
 * action window, once each time its own timer passes fireRate. Initialize finds or creates the
 * pool and starts the shoot sound. PerformAction launches a shot and sets the sound's shoot
 * parameter to 0.5, while ResetAction clears the timer and sets it back to 0. Disabling or
 * destroying the drone stops the sound.
 */
using UnityEngine;

public class DroneMushroomIdle : EliteDroneIdle
{
	[SerializeField]
	float fireRate = 0.5f;
	[SerializeField]
	float fireForce = 200f;
	[SerializeField]
	GameObject gasPrefab;

	float currentFireRate;
    ObjectPool pool;

	[FMODUnity.EventRef]
	[SerializeField]
	string shootSoundPath;
	FMOD.Studio.EventInstance shootSound;

	public override void Initialize()
	{
		base.Initialize();

		pool = HiveManager.Instance.GetPool(gasPrefab);
		if (pool == null)
		{
			GameObject poolHolder = new GameObject("Gas Cloud enemy projectile pool");
			pool = poolHolder.AddComponent<ObjectPool>();
			pool.Initialize<Projectile>(gasPrefab, gasPrefab.GetComponent<PoolableObject>().poolSize, false);
		}

		shootSound = FMODUnity.RuntimeManager.CreateInstance(shootSoundPath);
		AudioController.Start(shootSound, "shoot");
	}
		
	protected override void PerformAction()
	{
		// The timer only grows while PerformAction is running. With fireRate 0.5 at 60 frames per
		// second, a shot leaves about every 30 frames, because the check is strictly greater.
		currentFireRate += NetTime.deltaTime;
		if (currentFireRate > fireRate)
		{
			currentFireRate = 0;
			// The angle in degrees is the unsigned angle between the position vector and up,
			// signed by up.y. It sets both the unit launch direction and the extra spin applied to
			// the projectile about its forward axis.
			Fixed32 angle = (Fixed32)(Vector3.Angle(transform.position, transform.up) * Mathf.Sign(transform.up.y));
			FixedVector2 fireEffectFirePos = FixedVector2.InDirection(angle * FixedMath.Deg2Rad);

			Projectile projectile = pool.GetObjectComponent<Projectile>();
			projectile.gameObject.SetActive(true);
			projectile.transform.position = transform.position;
			projectile.transform.Rotate(projectile.transform.forward * (float)angle);

			projectile.Launch((Fixed32)fireForce, fireEffectFirePos, gameObject);

			AudioController.Set3DAttributes(shootSound, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
			AudioController.SetParameterValue(shootSound, "shoot", 0.5f);
        }
	}

    protected override void ResetAction()
    {
        base.ResetAction();
        currentFireRate = 0;
        AudioController.SetParameterValue(shootSound, "shoot", 0);
    }

    public override void DoDisable()
    {
        base.DoDisable();
        UnloadFMODEvent();
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    public void UnloadFMODEvent()
    {
        if (shootSound != null)
        {
            AudioController.Stop(shootSound, "shoot", 0, FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
