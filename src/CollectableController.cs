/*
 * Each frame asks NetTriggerHelper for this collider's overlaps with Pickup-layer objects, and for
 * each one calls the collectable's Pickup with this player's shared data, then plays its pickup
 * sound here.
 */
using UnityEngine;

/// <summary>
/// Controls paydirt (bitbub) pickup handling
/// </summary>
public class CollectableController : MonoBehaviour
{
    private NetTriggerHelper triggerHelper;
    private Collider2D objectCollider;
    private PlayerSharedData playerSharedData;

    void Start()
    {
        LayerMask pickupLayer = 1 << LayerMask.NameToLayer("Pickup");
        triggerHelper = new NetTriggerHelper(pickupLayer, 8);
        objectCollider = GetComponent<Collider2D>();
        playerSharedData = GetComponent<PlayerSharedData>();
    }

	void Update()
	{   
		int lCount = triggerHelper.UpdateFor(objectCollider);
		for (int i = 0; i < lCount; i++)
		{
            SyncTriggerEnter2D(triggerHelper.current[i]);
        }   
	}

    private void SyncTriggerEnter2D(Collider2D aCollider)
    {
        // Every collider reported on the Pickup layer is expected to carry a Collectable.
        Collectable lCollectable = aCollider.gameObject.GetComponent<Collectable>();
        lCollectable.Pickup(playerSharedData);
        AudioController.PlayOneShot(lCollectable.pickupSoundName, transform.position);
    }
}
