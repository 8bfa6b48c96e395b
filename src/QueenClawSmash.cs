/*
 * A queen claw state that triggers the "Smash" animation. Collision detonates a pooled explosion
 * at collisionPoint. FinalCollision does the same, then lets each debris spawner tile in the level
 * roll whether it drops debris. "Finished" is the only transition key.
 */
using System.Collections.Generic;
using UnityEngine;

public class QueenClawSmash : State
{
    public override System.Collections.Generic.List <string> SetupTransitionKeys ()
    {
        System.Collections.Generic.List <string> list = new System.Collections.Generic.List <string> ();
        list.Add ("Finished");

        return list;
    }

    public override void Initialize ()
    {
        base.Initialize ();

        extension = GetComponent <QueenExtension> ();
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        foreach (var animator in extension.SharedData.Animators)
        {
            animator.SetTrigger (extension.AnimationPrefix + "Smash");
        }
    }

    public void Collision ()
    {
        // The pool is looked up by the explosion prefab on every call. If HiveManager has none
        // registered, no explosion happens and no pool is created here.
        var pool = HiveManager.Instance.GetPool (collisionExplosion.gameObject);
        if (pool != null)
        {
            var explosion = pool.GetObjectComponent <Explosion> ();

            explosion.transform.position = collisionPoint.position;
            explosion.Detonate (true);
        }
    }

    public void FinalCollision ()
    {
        Collision ();

        foreach (var spawner in HiveManager.Instance.LevelSharedData.DebrisSpawnerTiles)
        {
            // Each tile rolls NetRandom.Range(0, 3) on its own and drops debris only on a result
            // of 1, so the number of falling tiles varies from smash to smash.
            if (NetRandom.Range (0, 3) == 1)
            {
                spawner.FellDebris ();
            }
        }
    }

    [SerializeField]
    private Transform collisionPoint;
    [SerializeField]
    private GameObject collisionExplosion;

    private QueenExtension extension;
}
