/*
 * Pooled continuous beam that a weapon moves every frame through UpdateProjectile. The beam grows
 * out from the pivot at a speed set by growthRate and stops at the first collider on allHitLayers.
 * It damages that collider at fixed intervals and also adds a damage-over-time entry to it. The
 * beam sprite is stretched and its texture tiled to match the current length, using a material
 * copy made for this instance in Initialize.
 */
using UnityEngine;

public class CryoCannonProjectile : PoolableObject
{
    [HideInInspector]
    public GameObject shooter;

    [SerializeField]
    private GameObject beamEnd;
    [SerializeField]
    private GameObject beam;
    [SerializeField]
    private GameObject muzzleFlash;
    [SerializeField]
    private LayerMask allHitLayers;
    [SerializeField]
    private Health.DamageTYPE damageType = Health.DamageTYPE.ice;
    [SerializeField]
    private GameObject dotObject;
    [SerializeField]
    private int damage;
    [SerializeField]
    private string dotKey;
    [SerializeField]
    private float damageInterval;
    [SerializeField]
    private float growthRate = 1f;

    /// <summary>
    /// One minus the beam renderer's original world width, used to correct the beam's x scale.
    /// </summary>
    private float sizeDifference;
    private float currentTime;
    private float attackTime;
    private Material beamMaterial;

    /// <summary>
    /// A single-slot buffer, so the raycast allocates nothing and reports only the nearest hit.
    /// </summary>
    private RaycastHit2D[] beamRaycast = new RaycastHit2D[1];

    public override void Initialize()
    {
        base.Initialize();

        Renderer beamRenderer = beam.GetComponent<Renderer>();
        if (beamRenderer == null)
        {
            beamRenderer = beam.GetComponentInChildren<Renderer>();
        }
        Vector3 originalSize = beamRenderer.bounds.size;

        sizeDifference = 1 - originalSize.x;

        // Copying the material means texture scale changes affect only this beam.
        beamMaterial = new Material(beamRenderer.material);
        beamRenderer.material = beamMaterial;
    }

    public void UpdateProjectile(float aMaxLength, GameObject aPivot, Vector3 aDirection)
    {
        float newLength = aMaxLength;

        // Lerp clamps its factor to 0..1, so with growthRate 2 the beam reaches full length after
        // 0.5 seconds.
        currentTime += NetTime.deltaTime * growthRate;

        newLength = Mathf.Lerp(0f, aMaxLength, currentTime);

        newLength = Mathf.Clamp(newLength, 0f, aMaxLength);

        attackTime += NetTime.deltaTime;

        if (Physics2D.RaycastNonAlloc(aPivot.transform.position, aDirection, beamRaycast, newLength, allHitLayers) > 0)
        {
            newLength = Vector3.Distance(beamRaycast[0].point, aPivot.transform.position);
            // Storing the fraction of length that was hit lets the beam keep growing from the
            // blocked length, not from zero, once the obstacle is gone.
            currentTime = newLength / aMaxLength;

            // Damage lands at most once per damageInterval while something is hit. The timer keeps
            // running when nothing is hit.
            if (attackTime >= damageInterval)
            {
                AttemptToDamage(beamRaycast[0].collider);
                attackTime = 0f;
            }
        }

        float rotation1 = Mathf.Atan2(aDirection.y, aDirection.x) * Mathf.Rad2Deg;
        Quaternion direction = Quaternion.AngleAxis(rotation1, Vector3.forward);

        gameObject.transform.position = aPivot.transform.position;

        muzzleFlash.transform.position = aPivot.transform.position;
        muzzleFlash.transform.rotation = direction;

        beamEnd.transform.position = aPivot.transform.position;
        beamEnd.transform.rotation = direction;
        // The beam end is placed at the pivot, rotated, then moved newLength along its own right
        // axis so it sits at the tip.
        beamEnd.transform.Translate(Vector3.right * newLength);

        beam.transform.position = aPivot.transform.position;
        // For example, an original width of 0.8 gives sizeDifference 0.2, so length 5 sets the x
        // scale to 6. The y scale is kept and z is 1.
        beam.transform.localScale = Vector3.right * (newLength + (sizeDifference * newLength)) + Vector3.up * beam.transform.localScale.y + Vector3.forward;
        beam.transform.rotation = direction;
        // Moving the beam by half its length makes the stretched sprite span from the pivot to the
        // tip.
        beam.transform.Translate(Vector3.right * (newLength / 2));

        Vector3 newScale = beam.transform.localScale;
        // Texture tiling grows with the beam; for example, x scale 6 gives 0.3 repeats. The y
        // tiling is kept as it was.
        newScale.x = 0.1f * Mathf.Abs(newScale.x) / 2;
        newScale.y = beamMaterial.GetTextureScale("_MainTex").y;
        beamMaterial.SetTextureScale("_MainTex", newScale);
    }

    private void AttemptToDamage(Collider2D aCollider)
    {
        // Looks for Health on the collider first, then on its root.
        Health health = aCollider.gameObject.GetComponent<Health>();
        if (health == null)
        {
            health = aCollider.transform.root.GetComponent<Health>();
        }

        // Colliders tagged Weakpoint pass the weakpoint flag to both the damage and the DoT entry.
        if (aCollider.transform.gameObject.tag == "Weakpoint")
        {
            DealDamage(health, damage, true);
        }
        else
        {
            DealDamage(health, damage);
        }
    }

    private void DealDamage(Health otherHealth, int damage)
    {
        DealDamage(otherHealth, damage, false);
    }

    private void DealDamage(Health otherHealth, int damage, bool isWeakpoint)
    {
        // If no Health was found, neither damage nor DoT is applied.
        if (otherHealth != null)
        {
            otherHealth.DoDamage(damage, shooter, damageType, isWeakpoint, false, false);
            otherHealth.AddToDotList(dotKey, dotObject, isWeakpoint);
        }
    }

    public override void RePool()
    {
        // Resetting the timers makes a reused beam grow from zero and wait a full interval before
        // its first damage.
        currentTime = 0f;
        attackTime = 0f;
        base.RePool();
    }
}
