using UnityEngine;

/// <summary>
/// Generic class that defines pickup behavior for all collectables
/// </summary>
public abstract class Collectable : MonoBehaviour
{
    [SerializeField]
    public bool sharedPickup;              /// <summary>Should this be picked up by any local player</summary>

    [SerializeField]
    private PoolableObject poolableComponent;
    [SerializeField, Header("FMOD Events"), FMODUnity.EventRef]
    public string pickupSoundName;

    public virtual void Pickup(PlayerSharedData aOwner)
    {
        Repool();
    }

    /// <summary>
    /// Clears the shared flag before returning to the pool so a reused instance starts unshared.
    /// </summary>
    public void Repool()
    {
        sharedPickup = false;
        poolableComponent.RePool();
    }
}
