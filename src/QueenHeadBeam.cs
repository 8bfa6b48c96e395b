/*
 * A queen head attack state that damages colliders through the beam's trigger while it is active.
 * It also linecasts from the beam's origin to its end every explosionRate seconds, and after
 * explosionDelay detonates a pooled explosion at the first hit on explosionLayers. DoEnable clears
 * the flag and the timer, sets a random facing and triggers "Beam". StartAttack and StopAttack
 * turn the beam on and off, and DoDisable also turns it off. "Finished" is the only transition
 * key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QueenHeadBeam : State
{
    [Serializable]
    public class Beam
    {
        public Transform Origin
        {
            get { return origin; }
        }

        public Transform End
        {
            get { return end; }
        }

        public Collider2D Collider
        {
            get { return collider; }
        }

        [SerializeField]
        private Transform    origin;
        [SerializeField]
        private Transform    end;
        [SerializeField]
        private Collider2D collider;
    }

    public override List <string> SetupTransitionKeys ()
    {
        List <string> list = new List <string> ();
        list.Add ("Finished");

        return list;
    }

    public override void Initialize ()
    {
        base.Initialize ();

        extension = GetComponent <QueenExtension> ();

        // Built once for damageLayers; DoAction feeds it the beam collider every frame.
        triggerHelper = new NetTriggerHelper (damageLayers, 16);
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        active                   = false;
        currentExplosionTime = 0.0f;

        foreach (var animator in extension.SharedData.Animators)
        {
            // The facing is rolled separately for each animator.
            animator.SetBool (extension.AnimationPrefix + "Facing-Right", Convert.ToBoolean (NetRandom.Range (0, 2)));
            animator.SetTrigger (extension.AnimationPrefix + "Beam");
        }
    }

    public void StartAttack ()
    {
        active = true;
    }

    public override void DoAction ()
    {
        base.DoAction ();

        if (active)
        {
            triggerHelper.UpdateFor (beam.Collider);

            // Damages each collider the helper places in entering, up to the count it returns.
            var count = triggerHelper.FindEntering ();
            for (int i = 0; i < count; i++)
            {
                DamageCollider (triggerHelper.entering [i]);
            }

            currentExplosionTime += NetTime.deltaTime;
            // With explosionRate 0.1 at 60 frames per second, a linecast runs about every six or
            // seven frames. The timer then resets to zero, so any overshoot is dropped.
            if (currentExplosionTime > explosionRate)
            {
                // The hit buffer has one slot, so only the first hit of the linecast gets an
                // explosion.
                if (Physics2D.LinecastNonAlloc (beam.Origin.position, beam.End.position, groundRaycasts, explosionLayers) > 0)
                {
                    // The hit point is captured now and the explosion is delayed, so several
                    // delayed explosions can be pending at once.
                    StartCoroutine (ProcessCollisionExplosion (groundRaycasts [0].point));
                }

                currentExplosionTime = 0.0f;
            }
        }
    }

    public void StopAttack ()
    {
        active = false;
    }

    private void DamageCollider (Collider2D aCollider)
    {
        var health = aCollider.GetComponent <Health> ();
        // Damage is credited to this object, with the configured damageType.
        health.DoDamage (damage, gameObject, damageType);
    }

    private IEnumerator ProcessCollisionExplosion (Vector3 aPosition)
    {
        yield return NetWaitFor.Seconds (this, explosionDelay);

        // The pool is looked up after the delay. If no pool is registered for explosionPrefab,
        // nothing detonates.
        var explosionPool = HiveManager.Instance.GetPool (explosionPrefab);
        if (explosionPool != null)
        {
            var explosion = explosionPool.GetObjectComponent <Explosion> ();
            explosion.Setup (gameObject, aPosition, null, new Color ());
            explosion.Detonate (true);
        }
    }

    public override void DoDisable ()
    {
        base.DoDisable ();

        active = false;
    }

    [SerializeField]
    private Beam            beam;

    [SerializeField]
    private LayerMask damageLayers;
    [SerializeField]
    private LayerMask explosionLayers;

    [SerializeField]
    private Health.DamageTYPE damageType     = Health.DamageTYPE.plasma;
    [SerializeField]
    public int            damage;

    [SerializeField]
    private float explosionRate  = 0.1f;
    [SerializeField]
    private float explosionDelay = 0.1f;

    [SerializeField]
    [Header ("Explosion")]
    private GameObject explosionPrefab;

    private QueenExtension extension;

    private         NetTriggerHelper triggerHelper;
    private readonly RaycastHit2D[] groundRaycasts = new RaycastHit2D [1];

    private bool active;
    private float currentExplosionTime;
}
