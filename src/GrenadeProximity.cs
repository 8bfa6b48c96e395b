/*
 * A proximity mine: every frame until tripped, it casts a box of collisionSize upward for
 * tripRayLength against tripwireLayers. On the first hit it plays a sound and an animation, then
 * explodes after tripExplodeDelay.
 */
using UnityEngine;
using System.Collections;
using TNetSdk;
using FMODUnity;

public class GrenadeProximity : LaunchThrownWeaponProjectile
{
    [SerializeField] private Animator animator;
    [SerializeField] private LayerMask tripwireLayers;
    [SerializeField] private float tripRayLength = 1;
    [SerializeField] private float tripExplodeDelay = 0.5f;
    [SerializeField, EventRef] private string tripSoundPath;
    [SerializeField] private Vector2 collisionSize = new Vector2(3, 2);

    /// <summary>
    /// A buffer of one is enough, since only whether anything was hit matters, and the cast reuses
    /// it so no new array is allocated.
    /// </summary>
    RaycastHit2D[] tripRaycasts = new RaycastHit2D[1];

    private bool isTripped;

   public override void RePool()
    {
        base.RePool();

        // Clearing the flag after the base reset arms the mine again for its next use.
        isTripped = false;
    }

    protected override void Update()
    {
        base.Update();

        if (!isTripped)
        {
            // The box is rotated by the grenade's z angle, so the cast follows how the mine is
            // lying.
            int count = Physics2D.BoxCastNonAlloc(transform.position, collisionSize, transform.rotation.eulerAngles.z, Vector2.up, tripRaycasts, tripRayLength, tripwireLayers);
            if (count > 0)
            {
                isTripped = true;
                StartCoroutine(WireTripped());
            }
        }
    }

    private IEnumerator WireTripped()
    {
        AudioController.PlayOneShot(tripSoundPath, transform.position);
        animator.SetTrigger("Tripped");
        yield return NetWaitFor.Seconds(this, tripExplodeDelay);        
        Explode();
    }
}
