/*
 * A Scorcher enemy state plays the "Charge Shot" animation, and each FireChargeShot call launches
 * one pooled projectile from chargeOrigin at the backpack and one at each living player. The
 * backpack is targeted only when it exists and is neither held nor in death. Initialize must run
 * before any shot, because it sets the projectile pool. It gets that pool from HiveManager, or
 * builds one sized by the prefab's PoolableObject. "Idle" is the only transition key this state
 * offers.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChargeShotAttack : State
{
    [SerializeField]
    private Transform chargeOrigin;

    [SerializeField]
    private ChargeAttributes chargeAttributes;

    /// <summary>
    /// Inspector settings for the projectile prefab and its launch force. Pool is not serialized
    /// and is filled in by Initialize.
    /// </summary>
    [System.Serializable]
    private class ChargeAttributes
    {
        public GameObject Prefab
        {
            get { return prefab; }
        }

        public float Force
        {
            get { return force; }
        }
        
        public ObjectPool Pool
        {
            get { return pool; }
            set { pool = value; }
        }

        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private float force;

        private ObjectPool pool;
    }

    private ScorcherSharedData sharedData;

    public override List <string> SetupTransitionKeys ()
    {
        List <string> list = new List <string> ();
        list.Add ("Idle");

        return list;
    }

    public override void Initialize ()
    {
        base.Initialize ();
        sharedData = GetComponent <ScorcherSharedData> ();

        // Reuses the pool HiveManager already holds for this prefab. A new pool GameObject is
        // created only when GetPool returns null.
        chargeAttributes.Pool = HiveManager.Instance.GetPool (chargeAttributes.Prefab);
        if (chargeAttributes.Pool == null)
        {
            var poolObject            = new GameObject ("Scorcher charge projectile pool");
            chargeAttributes.Pool = poolObject.AddComponent <ObjectPool> ();
            // The pool size is read from the prefab's PoolableObject component, so the prefab must
            // carry one.
            chargeAttributes.Pool.Initialize <Projectile> (chargeAttributes.Prefab, chargeAttributes.Prefab.GetComponent <PoolableObject> ().poolSize, false);
        }
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        // Every master animator gets the same trigger.
        foreach (var animator in sharedData.MasterAnimators)
        {
            animator.SetTrigger ("Charge Shot");
        }
    }

    public override void DoAction ()
    {
        base.DoAction ();
    }

    public void FireChargeShot ()
    {
        if (HiveManager.Instance.Backpack &&
            !HiveManager.Instance.Backpack.IsHeld &&
            !HiveManager.Instance.Backpack.IsInDeath)
        {
            var projectile = chargeAttributes.Pool.GetObjectComponent <Projectile> ();
            // The shooter is the root of the charge origin's hierarchy, not the origin transform
            // itself.
            projectile.shooter         = chargeOrigin.root.gameObject;
            projectile.transform.position = chargeOrigin.position;
            projectile.Launch (chargeAttributes.Force, HiveManager.Instance.Backpack.gameObject);
        }

        // Each living player gets its own projectile. For example, two living players plus a free
        // backpack make three projectiles per call, while players with health at or below zero are
        // skipped.
        foreach(var description in GameInfoManager.Instance.AllPlayerDescriptions)
        {
            if(description.PlayerSharedData.Health.health > 0)
            {
                var projectile = chargeAttributes.Pool.GetObjectComponent <Projectile> ();
                projectile.shooter         = chargeOrigin.root.gameObject;
                projectile.transform.position = chargeOrigin.position;
                projectile.Launch (chargeAttributes.Force, description.Player);
            }
        }
    }

    public override void DoDisable ()
    {
        base.DoDisable ();
    }
}
