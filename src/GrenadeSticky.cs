/*
 * A grenade that, on its first collision, stops, locks and becomes a child of whatever it hit, so
 * it moves along with that object. A grenade that is still stuck when it is repooled is exploded
 * instead.
 */
using TNetSdk;
using UnityEngine;
using FMODUnity;

public class GrenadeSticky : LaunchThrownWeaponProjectile
{
    [SerializeField, EventRef] private string stickSound;

    public override void Initialize()
    {
        base.Initialize();

        Rigidbody.onCollision += Stick;
    }

    public override void OnThrow()
    {
        base.OnThrow();

        // Scale goes back to one on each throw, since being parented to a scaled object can leave
        // it changed.
        transform.localScale = Vector3.one;
    }

    private void Stick(Collider2D aCollider)
    {
        Rigidbody.ResetVelocity();
        Rigidbody.Locked = true;
        transform.SetParent(aCollider.transform);
        AudioController.PlayOneShot(stickSound, transform.position);
    }

    public override void Explode()
    {
        // Unlocking first lets the base explosion and any later reuse work with a free rigidbody.
        Rigidbody.Locked = false;

        base.Explode();
    }

    public override void RePool()
    {
        // Locked means the grenade is stuck to something, so it goes through the explosion path
        // instead of going straight back to the pool.
        if (Rigidbody.Locked)
        {
            Explode();
        }
        else
        {
            base.RePool();
        }
    }
}
