/*
 * A pooled bomb that, once thrown, either waits for a remote detonation or runs a fuse of varying
 * length. It then spawns a pooled explosion credited to its shooter and returns itself to the
 * pool.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LaunchThrownWeaponProjectile : PooledTimedDestroy
{
    [SerializeField]
    private WeaponSupplier.eBombTypes type;

    [HideInInspector]
    public GameObject shooter;

    [SerializeField]
    private SpriteRenderer mySprite;

    [SerializeField, FMODUnity.EventRef, Header("FMOD Events")]
    private string fuseSoundName;

    [SerializeField]
    private float fuseTime;

    [SerializeField]
    private float fuseTimeVariance;

    [SerializeField]
    private Explosion explosion;

    /// <summary>
    /// LaunchThrownWeapon reads this as the base of its maximum ammo.
    /// </summary>
    public int bombCount = 4;

    public WeaponSupplier.eExplosionTypes ExplosionType
    {
        get
        {
            // Without an explosion the bomb counts as a standard bomb.
            return (null == this.explosion) ? WeaponSupplier.eExplosionTypes.BombStandard : this.explosion.Type;
        }
    }

    public WeaponSupplier.eBombTypes Type
    {
        get
        {
            return type;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void RePool()
    {
        Rigidbody.ResetVelocity();
        mySprite.enabled = true;
        currentTime = 0f;
        // Detaches the bomb from any parent it was given while live before it goes back to the
        // pool.
        base.transform.parent = null;
        base.RePool();
    }

    public virtual void Explode()
    {
        if (null != explosion)
        {
            ObjectPool pool = HiveManager.Instance.GetPool(explosion.gameObject);
            if (null != pool)
            {
                Explosion explosionInstance = pool.GetObjectComponent<Explosion>();
                // The explosion is credited to shooter, which the thrower sets on each throw.
                explosionInstance.Setup(shooter, base.transform.position, null, default(Color));
                explosionInstance.Detonate(true);
            }
        }
        // The bomb returns to the pool even when no explosion or pool is found.
        RePool();
    }

    public virtual void BeginCountdown()
    {
        StartCoroutine(Countdown());
    }

    public virtual void OnThrow()
    {
    }

    private IEnumerator Countdown()
    {
        if (!string.IsNullOrEmpty(fuseSoundName))
        {
            AudioController.PlayOneShot(fuseSoundName, transform.position);
        }
        // For example, fuseTime 3 with variance 0.5 waits between 2.5 and 3.5 seconds.
        yield return NetWaitFor.Seconds(this, fuseTime + NetRandom.Range(-fuseTimeVariance, fuseTimeVariance));
        Explode();
        yield break;
    }
}
