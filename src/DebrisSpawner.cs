using UnityEngine;
/// <summary>
///   Spawns the passed in debris and emerges it from the ground.
/// </summary>
public class DebrisSpawner : MonoBehaviour
{
    /// <summary>
    ///   Debris to spawn. Give this a Emerge state to make it appear like
    ///   it's emerging from the ground
    /// </summary>
    [SerializeField]
    private GameObject debris = null;

    /// <summary>
    ///   Delay of when debris is spawned after effects are created.
    /// </summary>
    [SerializeField]
    private float delay;

    /// <summary>
    ///   Amount of random spacing between debris spawning using the delay.
    /// </summary>
    [SerializeField]
    private float delayModifier;

    /// <summary>
    ///   Particles to play when the debris is spawned.
    /// </summary>
    [SerializeField]
    private ParticleSystem particles = null;

    /// <summary>
    ///   Pool to spawn the debris object out of.
    /// </summary>
    private ObjectPool pool;

    /// <summary>
    ///   Coroutine fort he process of falling debris;
    /// </summary>
    private Coroutine fellCoroutine;

    /// <summary>
    ///   Get the debris pool by using the debris prefab and create one if it doesn't already exist.
    /// </summary>
    public void Initialize()
    {
        // Pools are looked up by prefab, so every spawner sharing the same debris prefab draws
        // from one pool instead of making its own.
        pool = HiveManager.Instance.GetPool(debris);

        if(pool == null)
        {
            // The new pool gets a fresh parent object. Its size comes from the prefab's
            // PoolableObject, so the prefab must carry that component or this throws.
            GameObject poolGo = new GameObject("Debris Pool");
            pool = poolGo.AddComponent<ObjectPool>();
            pool.Initialize<FallingProjectile>(debris, debris.GetComponent<PoolableObject>().poolSize, false);
        }
    }

    /// <summary>
    ///   Creates the dust effect of the debris falling.
    /// </summary>
    public void FellDust()
    {
        ParticlesController.Play(particles);
    }

    /// <summary>
    ///   Starts the process of falling debris.
    /// </summary>
    public void FellDebris()
    {
        // Only one fall runs at a time. A call made while a fall is waiting is ignored, not
        // queued.
        if (fellCoroutine == null)
            fellCoroutine = StartCoroutine(ProcessFellingDebris());
    }

    /// <summary>
    ///   Process for falling debris. Waits for the delay then actives a falling debris.
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator ProcessFellingDebris()
    {
        ParticlesController.Play(particles);

        var debris = pool.GetObjectComponent<FallingProjectile>();
        debris.gameObject.SetActive(true);
        debris.transform.rotation = this.transform.rotation;
        // The debris starts 0.15 units below the spawner so it emerges from under the ground
        // rather than popping in on it.
        debris.transform.position = this.transform.position + (Vector3.down * 0.15f);

        // Emerge the debris but don't let it fall.
        debris.Emerge();

        // After some delay, let the debris fall.
        yield return NetWaitFor.Seconds(this, delay + NetRandom.Range(-delayModifier, delayModifier));

        // The wait lies in delay ± delayModifier. For example, 1.0 ± 0.3 gives anywhere from 0.7
        // to 1.3 seconds. If delayModifier exceeds delay, the result can be zero or less.
        debris.BeginFall();

        // Clearing the handle lets the next FellDebris call start a new fall.
        fellCoroutine = null;
    }
}
