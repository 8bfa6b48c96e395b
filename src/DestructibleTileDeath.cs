using UnityEngine;
/// <summary>
/// Death for dynamically created destructible tiles.
/// </summary>
public class DestructibleTileDeath : MonoBehaviour
{
    /// <summary>
    ///     All our gibs
    /// </summary>
    [SerializeField]
    public GameObject gibParent = null;

    /// <summary>
    ///     A reference to the tile that represents this gameobject
    /// </summary>
    [HideInInspector]
    public GameObject tile = null;

    /// <summary>
    ///     Objects "health" component.
    /// </summary>
    private Health health;

    /// <summary>
    ///     All gibbed objects.
    /// </summary>
    private GameObject[] gibs;

    /// <summary>
    ///     Grabs all of our gibs into an array
    /// </summary>
    public void Initialize()
    {
        health = GetComponent<Health>();

        // With no tile, gibs stay null and death spawns none.
        if (tile == null)
            return;

        if (tile.transform.childCount > 0)
        {
            // Only the tile's first child is treated as the gib parent, and its children become
            // the gibs.
            gibParent = tile.transform.GetChild(0).gameObject;
            gibs = new GameObject[gibParent.transform.childCount];

            // Since we're using a normal array so add each child directly to the gibs array.
            for(int i = 0; i < gibs.Length; ++i)
            {
                gibs[i] = gibParent.transform.GetChild(i).gameObject;
            }
        }
    }


    /// <summary>
    /// Spawns gibs and shatters the tiles
    /// </summary>
    public void StartDeathProcess()
    {
        // Initialize must run first. Otherwise health is null and this throws.
        health.isDead = true;

        SpawnGibs();

        // Pooled children are returned before the destroys below, so they survive this object.
        GameObjectUtilities.RepoolRecursively(gameObject);

        Destroy(gameObject);
        // The tile is destroyed along with this object, taking the gib parent with it. The gibs
        // handed off above must therefore no longer depend on it.
        Destroy(tile);
    }

    /// <summary>
    ///     Spawns gibs that represent this tile that was destroyed.
    /// </summary>
    private void SpawnGibs()
    {
        if (gibs != null)
            Singleton<LootDropper>.Instance.DropObjects(gibs);
    }
}
