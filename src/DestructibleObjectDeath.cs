using FMODUnity;
using System.Collections;
using UnityEngine;

/// <summary>
///     Controls what happens when a destructible object (DESTRUCTIBLE OBJECT REWORKED)
///         with this script is killed.
/// </summary>
public class DestructibleObjectDeath : MonoBehaviour
{
    /// <summary>
    ///     Will the object drop loot?
    /// </summary>
    [SerializeField]
    private bool dropsLoot;

    /// <summary>
    ///     Which specific loot will the object drop?
    /// </summary>
    [SerializeField]
    private GameObject itemToDrop;

    /// <summary>
    ///     For use with dropping items,
    ///     determines how many items will be dropped.
    /// </summary>
    [SerializeField]
    private int numOfLoots = 6;

    /// <summary>
    ///     Will the object explode on its demise?
    /// </summary>
    [SerializeField]
    private bool doesExplode = false;

    /// <summary>
    ///     Will the object be destroyed upon death?
    /// </summary>
    [SerializeField]
    private bool dontDestroy = false;

    /// <summary>
    ///     Explosion spawned when the object explodes.
    /// </summary>
    [SerializeField]
    private GameObject explosionPrefab = null;

    /// <summary>
    ///     Animator for the titular object.
    /// </summary>
    [SerializeField]
    private Animator animator;

    /// <summary>
    ///     Get all gibs on this parent game object.
    /// </summary>
    [SerializeField]
    private GameObject gibParent = null;

    /// <summary>
    ///     Death occurs, disable these objects :)
    /// </summary>
    [SerializeField]
    private GameObject[] disableTheseOnDeath = null;

    /// <summary>
    ///     Objects "health" component.
    /// </summary>
    private Health health;

    /// <summary>
    ///     All gibbed objects.
    /// </summary>
    private GameObject[] gibs;

    /// <summary>
    /// Will play the audio file when the health of the object is equal to 0
    /// </summary>
    [HeaderAttribute("FMOD Events")]
    [SerializeField]
    [EventRef]
    private string deathSoundName;

    /// <summary>
    ///     The item dropped upon death.
    ///     For completion animations.
    /// </summary>
    public GameObject ItemToDrop
    {
        get { return itemToDrop; }
        set { itemToDrop = value; }
    }

    /// <summary>
    ///     The amount of loot to drop upon death.
    ///     For completion animations.
    /// </summary>
    public int NumOfLoots
    {
        get { return numOfLoots; }
        set { numOfLoots = value; }
    }

    /// <summary>
    /// On start get the health.
    /// </summary>
    private void Start()
    {
        // Health is optional. Every later use checks it for null.
        health = this.GetComponent<Health>();

        if(gibParent != null)
        {
            // The gibs are captured once at Start. Children added to gibParent later are not
            // dropped.
            gibs = new GameObject[gibParent.transform.childCount];

            // Since we're using a normal array so add each child directly to the gibs array.
            for(int i = 0; i < gibs.Length; i++)
            {
                gibs[i] = gibParent.transform.GetChild(i).gameObject;
            }
        }
    }

    /// <summary>
    ///     Handles the wind down of the object and commits to the on death functions.
    /// <para><see cref="StartDeathProcess"/></para>
    /// </summary>
    public void StartDeathProcess()
    {
        if (health != null)
            health.isDead = true;

        // An unset event reference is skipped, so no sound is played. A null reference does not
        // equal the empty string, so it would still reach PlayOneShot.
        if(deathSoundName != string.Empty)
            AudioController.PlayOneShot(deathSoundName, transform.position);

        if(dropsLoot)
            Singleton<LootDropper>.Instance.DropObjects(this.transform.position, numOfLoots, itemToDrop);

        if (animator != null)
        {
            // With an animator, ProcessDeath waits until the animation tagged "Death" on layer 0
            // finishes. The animator controller must therefore have a "Died" trigger leading to a
            // state with that tag.
            animator.SetTrigger("Died");
            StartCoroutine(MecanimAnimator.WaitForAnimationByTag(animator, "Death", 0, ProcessDeath, this));
        }
        else
            ProcessDeath();

        // Gibs are handed off right away, while any death animation is still playing.
        if (gibs != null && gibs.Length > 0)
            Singleton<LootDropper>.Instance.DropObjects(gibs);

        if (disableTheseOnDeath != null)
        {
            // Every entry must be non-null, or the loop throws partway through.
            foreach (var go in disableTheseOnDeath)
                go.SetActive(false);
        }
    }

    /// <summary>
    ///     Re-Pools the spawned things,
    ///         if the object explodes, choose the explosion type.
    /// <para><see cref="StartDeathProcess"/></para>
    /// </summary>
    private void ProcessDeath()
    {
        // Pooled children are returned before this object can be destroyed, so they are not
        // destroyed along with it.
        GameObjectUtilities.RepoolRecursively(gameObject);

        // Explosion needs a prefab, whichever flag asks for it. Without a prefab the object is
        // only hidden or destroyed.
        if ((doesExplode || health != null && health.explodesOnDeath) && explosionPrefab != null)
            Explode();
        else
            StartCoroutine(Hide());
    }

    /// <summary>
    ///     Shows and destroys the explosion coming from the object.
    /// <para><see cref="StartDeathProcess"/></para>
    /// </summary>
    private void Explode()
    {
        // No explosion appears unless a pool already exists for the prefab, because no pool is
        // created here. The object is still destroyed.
        var pool = HiveManager.Instance.GetPool(explosionPrefab);

        if (pool != null)
        {
            var exp = pool.GetObjectComponent<Explosion>();
            exp.transform.position = gameObject.transform.position;
            exp.Detonate();
        }

        // With dontDestroy set, the object stays in the scene after death and only the side
        // effects happen.
        if (!dontDestroy)
            Destroy(gameObject);
    }

    /// <summary>
    ///     Hides the object.
    /// <para><see cref="StartDeathProcess"/></para>
    /// </summary>
    /// <returns>
    ///     A constructor representing a delayed disappearance of the object.
    /// </returns>
    private IEnumerator Hide()
    {
        // Destruction is put off until the end of the frame so this frame's rendering and
        // callbacks can still touch the object.
        yield return new WaitForEndOfFrame();

        if (!dontDestroy)
            Destroy(gameObject);
    }
}
