/*
 * Runs a pooled hazard that first plays an emerge animation, then falls under a single downward
 * force with a random speed offset, and only starts reporting collisions after a delay. Callers
 * are expected to run Initialize once, then Emerge, then BeginFall; RePool undoes the animator and
 * listening state so the object can go through the same order again.
 */
using System.Collections;
using UnityEngine;

public class FallingProjectile : PooledTimedDestroy
{
    [SerializeField] private float fallSpeed;
    [SerializeField] private float fallSpeedModifier;

    [SerializeField] private Animator animator;
    [SerializeField] private OnCollision collision;
    [SerializeField] private float collisionDelay;

    public float FallSpeed { get { return fallSpeed; } }
    public float FallSpeedModifier { get { return fallSpeedModifier; } }

    /// <summary>
    /// Returns a random offset between -fallSpeedModifier and +fallSpeedModifier, e.g. a modifier
    /// of 2 gives something between -2 and 2.
    /// </summary>
    public float GetSpeedModifier()
    {
        return NetRandom.Range(-fallSpeedModifier, fallSpeedModifier);
    }

    public override void Initialize()
    {
        base.Initialize();

        collision.Initialize();
        Rigidbody.onCollision += HandleCollision;
    }

    public void Emerge()
    {
        animator.SetTrigger("Emerge");
        collision.isListening = false;
    }

    /// <summary>
    /// With fallSpeed 10 and a modifier of 2, the applied force is straight down with a size
    /// between 8 and 12.
    /// </summary>
    public void BeginFall()
    {
        animator.SetBool("Falling", true);
        Rigidbody.AddForce(new FixedVector2(0, -1 * (fallSpeed + GetSpeedModifier())));
        StartCoroutine(EnableCollision());
    }

    private IEnumerator EnableCollision()
    {
        yield return NetWaitFor.Seconds(this, collisionDelay);
        // Clearing the trigger helper drops contacts gathered during the delay, so they are not
        // reported once listening turns on.
        collision.TriggerHelper.Clear();
        collision.isListening = true;
    }

    private void HandleCollision(Collider2D aCollider)
    {
        collision.HandleCollision(aCollider);
    }

    public override void RePool()
    {
        animator.SetBool("Falling", false);
        animator.ResetTrigger("Emerge");
        collision.isListening = false;

        // Stopping coroutines here keeps a pending EnableCollision from switching listening back
        // on after the object is back in the pool.
        base.StopAllCoroutines();
        base.RePool();
    }
}
