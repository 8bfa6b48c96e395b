using UnityEngine;

/// <summary>
///     Gathers touch from a 2D Collider to an object with this script attachment.
///     <para>Provides function to destroy objects upon position proximities upon entering.</para>
/// </summary>
public class DestructibleObjectProximityIdle : MonoBehaviour
{
    NetTriggerHelper triggerHelper;

    Collider2D objectCollider;

    /// <summary>
    ///     On loading, make trigger events layermask numbers.
    /// </summary>
    void Start()
    {
        // Only colliders on the Player layer are tracked, with up to 4 tracked at once.
        triggerHelper = new NetTriggerHelper((1 << LayerMask.NameToLayer("Player")), 4);
        objectCollider = this.GetComponent<Collider2D>();
    }
    
    /// <summary>
    ///     Checks if the trigger helper is true, if so then...
    ///     <para><see cref="SyncTriggerEnter2D(Collider2D)"/></para> 
    /// </summary>
    void Update()
    {
        // A positive count means something overlaps. Only colliders that newly entered are passed
        // on, so a player standing inside does not trigger again every frame.
        int count = triggerHelper.UpdateFor(objectCollider);

        if (count > 0)
        {
            count = triggerHelper.FindEntering();

            for (int i = 0; i < count; i++)
            {
                SyncTriggerEnter2D(triggerHelper.entering[i]);
            }
        }
    }

    /// <summary>
    ///     If the passed collider is the player, get the Destructible objects death,
    ///         then begin the dying process.
    /// </summary>
    /// <param name="col">Collider that's interacting with this particular trigger volume.</param>
    private void SyncTriggerEnter2D(Collider2D col)
    {
        // Being on the Player layer is not enough: the tag must also be "Player". The object must
        // carry DestructibleObjectDeath, or this throws.
        if (col.gameObject.CompareTag("Player"))
        {
            gameObject
                .GetComponent<DestructibleObjectDeath>()
                .StartDeathProcess();
        }
    }
}
