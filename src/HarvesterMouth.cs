/*
 * Detects colliders newly entering the Harvester mouth each time CheckForCollision is called,
 * using a NetTriggerHelper. Each qualifying object goes to the callback given to Initialize, so
 * Initialize must run first.
 */
using UnityEngine;

public class HarvesterMouth : MonoBehaviour
{
	[SerializeField]
	private LayerMask collisionLayers;
    [SerializeField]
    private GameObject weakpoint;

	private System.Action<GameObject> collisionAction;
    private NetTriggerHelper triggerHelper;
    private Collider2D objectCollider;

	public GameObject Holder 
	{
		get { return gameObject; }
	}

	public void Initialize(System.Action<GameObject> aCollisionAction)
	{
	    weakpoint.SetActive(false);
		collisionAction = aCollisionAction;
        triggerHelper = new NetTriggerHelper(collisionLayers, 4);
        objectCollider = GetComponent<Collider2D>();
	}

    /// <summary>
    /// Clears the helper's tracked state each time the mouth is toggled.
    /// </summary>
    public void Enable(bool aEnable)
    {
        // enabled only affects Unity's per-frame messages; CheckForCollision still runs when it is
        // called directly.
        enabled = aEnable;
        triggerHelper.Clear();
    }

    public void CheckForCollision()
    {
        triggerHelper.UpdateFor(objectCollider);
        var count = triggerHelper.FindEntering();
        for (var i = 0; i < count; ++i)
        {
            SyncTriggerEnter2D(triggerHelper.entering[i]);
        }
    }

    void SyncTriggerEnter2D(Collider2D aCollider)
    {
        // Accepts an object only if its layer bit is set in the mask and its tag differs from the
        // mouth's; for example, layer 8 needs bit 1 << 8 = 256.
        if ((collisionLayers.value & (1 << aCollider.gameObject.layer)) != 0 && !aCollider.CompareTag(tag) && collisionAction != null)
        {
            collisionAction(aCollider.gameObject);
        }
    }
}
