/*
 * A queen attack state that, after StartAttack, spawns pooled tentacles on the ground under every
 * living player and under a free backpack every attackRate seconds, for attackLength seconds.
 * DoEnable fires the "Tentacles-Attack" trigger on every animator. DoAction advances two timers
 * with NetTime.deltaTime and fires "Tentacles-Finish" once the attack time is past. The active
 * flag gates all of this: StartAttack sets it, and time expiry, Cleanup and DoDisable clear it.
 * "Finished" is the only transition key.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class QueenBodyTentacles : State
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

        // A single-slot hit buffer shared by every raycast. SpawnTentacle reads slot 0, so each
        // spawn must follow the raycast that found its spot before the next raycast overwrites it.
        groundCollisions = new RaycastHit2D [1];

        tentaclePool = HiveManager.Instance.GetPool (tentaclePrefab);
        if (tentaclePool == null)
        {
            var poolObject = new GameObject ("Queen Tentacle Pool");
            tentaclePool   = poolObject.AddComponent <ObjectPool> ();

            // The pool size comes from the prefab's PoolableObject component.
            tentaclePool.Initialize <Tentacle> (tentaclePrefab, tentaclePrefab.GetComponent <PoolableObject> ().poolSize, true);
        }
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        foreach (var animator in extension.SharedData.Animators)
        {
            animator.SetTrigger (extension.AnimationPrefix + "Tentacles-Attack");
        }
    }

    public void StartAttack ()
    {
        active            = true;
        // Starting the wave timer at attackRate makes the first wave spawn on the first DoAction
        // after StartAttack, not one interval later.
        currentAttackTime = attackRate;
        currentTime       = 0.0f;

        AudioController.PlayOneShot (tentacleStartSoundPath, gameObject.transform.position);
    }

    public override void DoAction ()
    {
        base.DoAction ();

        if (active)
        {
            currentTime       += NetTime.deltaTime;
            currentAttackTime += NetTime.deltaTime;

            // With attackRate 0.5, waves come at about 0, 0.5 and 1.0 seconds after StartAttack,
            // and so on.
            if (currentAttackTime >= attackRate)
            {
                foreach (var description in GameInfoManager.Instance.AllPlayerDescriptions)
                {
                    // Health is checked first, so dead players skip the raycast. A living player
                    // gets a tentacle only if groundLayers lie within 300 units straight below
                    // them.
                    if (description.PlayerSharedData.Health.health > 0 &&
                        Physics2D.RaycastNonAlloc (description.Player.transform.position, Vector3.down, groundCollisions, 300.0f, groundLayers) > 0)
                    {
                        SpawnTentacle ();
                    }
                }

                var backpackController = HiveManager.Instance.Backpack;
                if (backpackController != null && !backpackController.IsHeld && !backpackController.IsDead &&
                    Physics2D.RaycastNonAlloc (backpackController.transform.position, Vector3.down, groundCollisions, 300.0f, groundLayers) > 0)
                {
                    SpawnTentacle ();
                }

                // The timer is reset to zero instead of having attackRate subtracted, so any
                // overshoot past attackRate is dropped.
                currentAttackTime = 0.0f;
            }

            // Clearing active here stops further waves, and the finish trigger fires only once per
            // StartAttack.
            if (currentTime > attackLength)
            {
                active = false;

                foreach (var animator in extension.SharedData.Animators)
                {
                    animator.SetTrigger (extension.AnimationPrefix + "Tentacles-Finish");
                }
            }
        }
    }

    /// <summary>
    /// Reports the end of the attack to the QueenExtension on this object.
    /// </summary>
    private void FinishAttack ()
    {
        extension.FinishAction ();
    }

    private void SpawnTentacle ()
    {
        var tentacle = tentaclePool.GetObjectComponent <Tentacle> ();
        // Uses the hit point of the raycast that was just made for this target.
        tentacle.transform.position = groundCollisions [0].point;
        tentacle.Activate (tentacleEmergeDelay);
    }

    public void Cleanup ()
    {
        active = false;
    }

    public override void DoDisable ()
    {
        base.DoDisable ();

        active = false;
    }

    [SerializeField]
    private GameObject tentaclePrefab;
    [SerializeField]
    private LayerMask groundLayers;

    [SerializeField]
    [Tooltip ("How long the attack will last")]
    private float attackLength;
    [SerializeField]
    private float attackRate;
    [Tooltip ("How long the tentacle waits before emerging from the ground and dealing damage")]
    [SerializeField]
    private float tentacleEmergeDelay;

    [SerializeField]
    [EventRef]
    private string tentacleStartSoundPath;

    private QueenExtension extension;

    private ObjectPool tentaclePool;

    private RaycastHit2D[] groundCollisions;

    private bool active;

    /// <summary>
    /// Total time since StartAttack; currentAttackTime below counts time since the last wave.
    /// </summary>
    private float currentTime;
    private float currentAttackTime;
}
