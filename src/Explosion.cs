using System.Collections;
using UnityEngine;

/// <summary>
///     Explosion class that handles specific attributes of an explosion
///     <para>Contains:</para>
///     <para> Force, Damage, Magnitude, and Explosion type.</para>
/// </summary>
public class Explosion : PooledTimedDestroy
{
    /// <summary>
    ///     The owner of this bomb
    /// </summary>
    [HideInInspector]
    public GameObject owner;
    
    /// <summary>
    ///     Radius of the explosion.
    /// </summary>
    [SerializeField]
    private float bombRadius = 10.0f;

    /// <summary>
    ///     Damage dealt to player upon activation of explosion.
    /// </summary>
    [SerializeField]
    private int damage = 100;

    /// <summary>
    ///     Magnitude of screen shake effects.
    /// </summary>
    [SerializeField]
    private float explosionMagnitude = 1.0f;

    /// <summary>
    ///     Layers the explosion hits.
    /// </summary>
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("collisionLayers")]
    protected LayerMask damageLayers;

    /// <summary>
    ///     Damage over time effect
    /// </summary>
    [SerializeField]
    private GameObject dotObject;

    /// <summary>
    ///     Dot key
    /// </summary>
    [SerializeField]
    private string dotKey;

    /// <summary>
    ///     Will the impact create vibration in the camera?
    /// </summary>
    [SerializeField]
    private bool allowCameraShake;

    /// <summary>
    ///     Rendering of the object explosion.
    /// </summary>
    [SerializeField]
    private SpriteRenderer spriteRenderer = null;

    /// <summary>
    ///     Animations of the objects explosion.
    /// </summary>
    [SerializeField]
    private Animator spriteAnimator = null;

    /// <summary>
    ///     Particles of the explosion.
    /// </summary>
    [SerializeField]
    private ParticleSystem particleSystem = null;

    /// <summary>
    ///     Explosions type, used primarily for checking which type of explosion this is.
    ///     <para><see cref="WeaponSupplier.eExplosionTypes"/></para>
    /// </summary>
    [SerializeField]
    private WeaponSupplier.eExplosionTypes explosionType;

    /// <summary>
    ///     Light for the explosion.
    /// </summary>
    [SerializeField]
    private Light explosionLight = null;

    /// <summary>
    ///     Custom explosion collider.
    /// </summary>
    [SerializeField]
    private BoxCollider2D customExplosionCollider = null;

    /// <summary>
    ///     Delay before we damage anything.
    /// </summary>
    [SerializeField]
    private float hitDelay = 0;

    /// <summary>
    /// When set, targets are healed by damage instead of hurt, and the weakpoint and achievement
    /// logic is skipped.
    /// </summary>
    [SerializeField]
    [Tooltip("Heals target health by damage amount instead of hurting it")]
    private bool heals = false;

    /// <summary>
    /// Sound event played on detonation.
    /// </summary>
    [HeaderAttribute("FMOD Events")]
    [SerializeField]
    [FMODUnity.EventRef]
    private string explosionSoundName;

    /// <summary>
    /// Gets the explosion type
    /// </summary>
    public WeaponSupplier.eExplosionTypes Type
    {
        get { return explosionType; }
    }

    /// <summary>
    ///     Sets the owner, position, material and light color of the explosion.
    /// </summary>
    /// <param name="aOwner">Owner of the bomb.</param>
    /// <param name="aPosition">Position to place the explosion.</param>
    /// <param name="aColorizedMaterial">Material to be colored, optional</param>
    /// <param name="aLightColor">Color to set the explosion light source to.</param>
    public void Setup(GameObject aOwner, Vector3 aPosition, Material aColorizedMaterial = null, Color aLightColor = new Color())
    {
        owner = aOwner;
        transform.position = aPosition;

        if(aColorizedMaterial != null)
            spriteRenderer.material = aColorizedMaterial;

        // A default Color (all zero) means "no color given", so a fully transparent black can
        // never be applied.
        if (aLightColor != new Color())
            explosionLight.color = aLightColor;
    }

    /// <summary>
    ///     For use when the explosion is going to impact the environment.
    /// </summary>
    /// <param name="aScreenShake">Will the camera shake upon a successful explosion impact?</param>
    public void Detonate(bool aScreenShake = true)
    {
        // Shake needs both the per-prefab allowCameraShake and the per-call aScreenShake.
        if (allowCameraShake)
        {
            if(aScreenShake)
                StartCoroutine(DoScreenShake());
        }

        if(spriteAnimator != null)
        {
            // The rotation is reset so the explosion animation always plays upright.
            transform.rotation = Quaternion.identity;
            spriteAnimator.SetTrigger("Explode");
        }

        // Sound Settings.
        if (!string.IsNullOrEmpty(explosionSoundName))
        {
            AudioController.PlayOneShot(explosionSoundName, transform.position);
        }

        StartCoroutine(FinishDetonation());
    }

    /// <summary>
    ///     Finishes the explosion by hiding the sprite, animation, and playing its particles.
    /// </summary>
    /// <returns>
    ///     A construct of waiting/delaying an explosion for the set amount of time.
    /// </returns>
    IEnumerator FinishDetonation()
    {
        // Damage lands hitDelay seconds after detonation so it lines up with the animation. The
        // camera shake follows 0.05 seconds later.
        yield return NetWaitFor.Seconds(this, hitDelay);

        HitCheck();
        ParticlesController.Play(particleSystem);

        // The sprite is hidden only when an animator drives it, so a static sprite stays visible.
        if (spriteRenderer && spriteAnimator != null)
            spriteRenderer.enabled = false;
    }

    /// <summary>
    ///     Updates time value found in <see cref="PooledTimedDestroy"/> class.
    /// </summary>
    protected override void Update()
    {
        HandleTime();
    }

    /// <summary>
    ///     Checks the area around theexplosion position gets all colliders in a radius, or creates a radius with an area.
    ///     <para>Then, if the colliders are not null, find their health from them and checks the objects tag
    ///         to tell whether a weakpoint was hit, then heals or deals damage.</para>
    /// </summary>
    private void HitCheck()
    {
        Collider2D[] colliders = null;

        int enemyKillCount;
        Health otherHealth;
        
        if (customExplosionCollider != null)
        {
            Bounds bounds = customExplosionCollider.bounds;
            // The custom box replaces the radius check entirely.
            colliders = Physics2D.OverlapAreaAll((Vector2)bounds.min, (Vector2)(customExplosionCollider.bounds.max), damageLayers);
        }
        else
            colliders = Physics2D.OverlapCircleAll((Vector2)transform.position, bombRadius, damageLayers);
        
        if (colliders != null)
        {
            enemyKillCount = 0;

            foreach (Collider2D collider in colliders)
            {
                otherHealth = collider.gameObject.GetComponent<Health>();

                // Some cases healths are on the root objects.
                if (otherHealth == null)
                    otherHealth = collider.transform.root.GetComponent<Health>();

                if(heals)
                    HealDamage(otherHealth, damage);
                else
                {
                    // Achievement #10: Kill 12 Enemies at Once (enemies)
                    if (colliders.Length >= 20)
                    {
                        if (SteamAchievements.Instance.IsGrenadeKillAchievementLocked)
                        {
                            if (collider.gameObject.CompareTag("Enemy"))
                                enemyKillCount += 1;

                            if (enemyKillCount == 20)
                                SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_KILL_12_ONE_GRENADE);
                        }
                    }

                    // Weakpoints are told apart only by the collider's own tag, even when Health
                    // came from the root.
                    if (collider.transform.gameObject.CompareTag("Weakpoint"))
                        DealDamage(otherHealth, damage, true);
                    else
                        DealDamage(otherHealth, damage, false);
                }
            }
        }
    }

    private void HealDamage(Health otherHealth, int damage)
    {
        if (otherHealth == null)
            return;

        // Progress is reported with the full amount before healing, whatever the target actually
        // regains.
        otherHealth.AchievementProgress(damage);
        otherHealth.Heal(damage);

        if (dotObject != null)
            otherHealth.AddToDotList(dotKey, dotObject);
    }

    /// <summary>
    ///     Damages the other health parameter by damage.
    /// </summary>
    /// <param name="otherHealth">Other health we're dealing damage to.</param>
    /// <param name="damage">Damage amount.</param>
    private void DealDamage(Health otherHealth, int damage, bool isWeakpoint)
    {
        if (otherHealth != null)
        {
            // Damage is credited to owner, which Setup sets and which may be null if Setup was
            // never called.
            otherHealth.DoDamage(damage, owner, Health.DamageTYPE.explosion, isWeakpoint, false, false);

            if (dotObject != null)
            {
                otherHealth.AddToDotList(dotKey, dotObject, isWeakpoint);
            }
        }
    }

    /// <summary>
    ///     Delays screen shake effects for the explosion.
    /// </summary>
    /// <returns>
    ///     A constructor representing a delayed start of screen shake.
    /// </returns>
    private IEnumerator DoScreenShake()
    {
        yield return NetWaitFor.Seconds(this, hitDelay + 0.05f);

        Singleton<GameInfoManager>.Instance.MainCameraShake.StartShake(explosionMagnitude, false); 
    }

    /// <summary>
    ///     Re-Pools this object after a set amount of time.
    /// </summary>
    public override void RePool()
    {
        // The reset trigger is sent only while the object is active, because an inactive animator
        // does not take triggers reliably.
        if (spriteAnimator != null && gameObject.activeSelf)
            spriteAnimator.SetTrigger("Reset");

        // The timer is cleared before returning to the pool so the next use gets its full
        // lifetime.
        currentTime = 0;

        base.RePool();
    }
}
