/*
 * Fires an instant rail. Launch casts a line along the force-scaled direction and cuts it short at
 * the first impassable hit. It then damages every collider that an angled box along the rail
 * overlaps, draws the line and emits particles spread along it. Update counts NetTime, fades width
 * and colour from the initial to the final attributes once dissipateDelay has passed, and repools
 * after the fade completes and effectLength has passed. defaultEmitterRadius is fixed by the first
 * non-zero shot and scales the particle counts of every later shot.
 */
using UnityEngine;

public class RailgunProjectile : Projectile
{
    [SerializeField]
    private LayerMask collisionLayers;
    [SerializeField]
    private LineRenderer rail;
    [SerializeField]
    private ParticleSystem[] railParticles;
    [SerializeField]
    private RailAttributes railAttributes;
    [Tooltip("Delay before dissipating")]
    [SerializeField]
    private float dissipateDelay = .4f;
    [Tooltip("The amount of time, after the delay, to dissipate")]
    [SerializeField]
    private float dissipateLength = .4f;
    [Tooltip("Total length of the projectile before repooling")]
    [SerializeField]
    private float effectLength = .4f;

    /// <summary>
    /// Seconds since launch, read from NetTime. It drives both the fade and the repool, and RePool
    /// sets it back to zero for the next use from the pool.
    /// </summary>
    private float currentEffectTime;
    /// <summary>
    /// Half the length of the first rail with a non-zero length. It is written only while it is
    /// still 0, so later shots measure their particle counts against that first rail.
    /// </summary>
    private float defaultEmitterRadius;
    /// <summary>
    /// SetupParticles writes this and Launch reads it right away in Emit, so each particle system
    /// emits the count worked out for it.
    /// </summary>
    private int currentEmissionCount;
    /// <summary>
    /// Becomes true only when the fade percentage reaches 1. Until then Update keeps fading and
    /// never repools.
    /// </summary>
    private bool dissipated;
    /// <summary>
    /// A one-slot buffer, so LinecastNonAlloc reports only the first wall hit and does not
    /// allocate.
    /// </summary>
    private RaycastHit2D[] impassableHits = new RaycastHit2D[1];

    public override void Launch(Fixed32 aForce, FixedVector2 aDirection, GameObject aOwner)
    {
        dissipated = false;
        shooter = aOwner;

        // Collisions come first because the endpoint they return, shortened at a wall, sets both
        // the rail length and the particle placement.
        Vector3 pos = HandleCollisions(aForce, aDirection);

        SetupRail(pos);
        foreach (ParticleSystem ps in railParticles)
        {
            SetupParticles(ps, pos);
            ParticlesController.Emit(ps, currentEmissionCount);
        }
    }

    private void SetupRail(Vector3 aEndpoint)
    {
        // The rail runs from the origin point to the same endpoint offset that HandleCollisions
        // used from transform.position.
        rail.SetPosition(0, Vector3.zero);
        rail.SetPosition(1, aEndpoint);

        rail.SetColors(railAttributes.InitialColor, railAttributes.InitialColor);
        rail.SetWidth(railAttributes.InitialWidth, railAttributes.InitialWidth);
    }

    private void SetupParticles(ParticleSystem aParticleSystem, Vector3 aEndpoint)
    {
        // Passing in negitive y values caused the the rotation to be negitive
        aParticleSystem.transform.Rotate(Vector3.forward, Mathf.Atan2(aEndpoint.y, aEndpoint.x) * Mathf.Rad2Deg);

        // Set the center of the rail
        aParticleSystem.transform.position = transform.position + aEndpoint / 2;

        // Set the emitter width
        ParticleSystem.ShapeModule shape = aParticleSystem.shape;
        // The radius spans half the rail on each side of the midpoint, so the emitter covers the
        // whole beam.
        shape.radius = Vector3.Distance(Vector3.zero, aEndpoint) / 2;

        // Set the emission count
        currentEmissionCount = (int)(aParticleSystem.maxParticles * (Mathf.Abs(shape.radius) / defaultEmitterRadius));
    }

    protected override void Update()
    {
        base.Update();
        currentEffectTime += NetTime.deltaTime;

        // With the defaults this runs as follows: nothing happens before 0.4 s, the rail fades
        // each frame until it is dissipated, and the next frame after that repools, since
        // effectLength is already passed.
        if (currentEffectTime >= dissipateDelay)
        {
            if (!dissipated)
            {
                Dissipate();
            }
            else if (currentEffectTime >= effectLength)
            {
                RePool();
            }
        }
    }

    private void Dissipate()
    {
        // The percentage measures the whole time since launch against delay plus length, not just
        // the fade time. With the defaults, the first fading frame at 0.4 s is already at 0.5, and
        // at 0.6 s it is 0.75.
        float dissipatePercentage = currentEffectTime / (dissipateDelay + dissipateLength);

        float width = Mathf.Lerp(railAttributes.InitialWidth, railAttributes.FinalWidth, dissipatePercentage);
        rail.SetWidth(width, width);

        Color color = Color.Lerp(railAttributes.InitialColor, railAttributes.FinalColor, dissipatePercentage);
        rail.SetColors(color, color);

        // This is reached when currentEffectTime hits dissipateDelay + dissipateLength, 0.8 s with
        // the defaults.
        if (dissipatePercentage >= 1.0f)
        {
            dissipated = true;
        }
    }

    private Vector3 HandleCollisions(Fixed32 aForce, FixedVector2 aDirection)
    {
        // The endpoint is an offset from transform.position, not a world position, and its length
        // scales with aForce.
        Vector3 endpoint = (Vector3)(aForce * aDirection);

        // Draw the original ray 
        Debug.DrawRay(rail.transform.position, endpoint, Color.green, 5000.0f);

        // See if the ray hit an obsticle
        if (Physics2D.LinecastNonAlloc(transform.position, transform.position + endpoint, impassableHits, railAttributes.ImpassableLayers) > 0)
        {
            // Hit a wall, set the ray to stop at the wall
            endpoint = (Vector3)(aDirection * (Fixed32)impassableHits[0].distance);

            // Draw the modified ray if it went through a wall
            Debug.DrawRay(rail.transform.position, endpoint, Color.red, 5000.0f);
        }

        // Grab the lenght for colliders and effects
        float length = Vector3.Distance(Vector3.zero, endpoint);
        // It stays 0 after a zero-length first shot, so the next launch sets it again.
        if (defaultEmitterRadius == 0)
        {
            defaultEmitterRadius = Mathf.Abs(length / 2.0f);
        }

        // A zero endpoint would give a zero-length box, so the damage cast is skipped and only the
        // empty rail is drawn.
        if (Vector3.zero != endpoint)
        {
            // The box is centred on the rail midpoint and rotated to the rail angle. Its direction
            // and distance are zero, so it acts as an overlap test. Its thickness is InitialWidth
            // * ColliderWidthMultiplier, for example 1 * 1.5 = 1.5.
            RaycastHit2D[] results = Physics2D.BoxCastAll((Vector2)(transform.position + endpoint / 2),
                new Vector2(length, railAttributes.InitialWidth * railAttributes.ColliderWidthMultiplier),
                Mathf.Atan2(endpoint.y, endpoint.x) * Mathf.Rad2Deg,
                Vector2.zero,
                0.0f,
                (int)collisionLayers);

            for (int i = 0; i < results.Length; ++i)
            {
                // Every collider the box overlaps gets a damage attempt, so one shot can hit
                // several targets.
                AttemptToDamage(results[i].collider);
            }
        }

        // Walls stop the rail, but the hit list is not cut at the first collider.
        return endpoint;
    }

    public override void RePool()
    {
        hitSomething = true;
        // The timers are cleared here, while dissipated is cleared in Launch, so the next shot
        // restarts the whole timeline.
        currentEffectTime = 0;
        currentTime = 0;

        foreach(ParticleSystem ps in railParticles)
        {
            // This undoes the additive rotation that SetupParticles applied.
            ps.transform.rotation = Quaternion.identity;
        }

        base.RePool();
    }

    /// <summary>
    /// Inspector-set look and collision values, exposed through read-only properties.
    /// </summary>
    [System.Serializable]
    private class RailAttributes
    {
        [SerializeField]
        private LayerMask impassableLayers;
        [SerializeField]
        private float initialWidth = 1;
        [SerializeField]
        private float finalWidth = 1;
        [SerializeField]
        private Color initialColor = Color.red;
        [SerializeField]
        private Color finalColor = Color.red;
        [Tooltip("Multiplier that it multiplied by the initial width to determine which enemies are hit")]
        [SerializeField]
        private float colliderWidthMultiplier = 1.5f;

        public float InitialWidth { get { return initialWidth; } }
        public float FinalWidth { get { return finalWidth; } }

        public Color InitialColor { get { return initialColor; } }
        public Color FinalColor { get { return finalColor; } }

        public LayerMask ImpassableLayers { get { return impassableLayers; } }
        public float ColliderWidthMultiplier { get { return colliderWidthMultiplier; } }
    }
}
