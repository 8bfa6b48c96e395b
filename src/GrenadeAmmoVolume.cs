/*
 * A trigger zone that refills a player's ammo and plays an equip sound when a collider on
 * triggerLayers enters it. Collisions are found by polling a NetTriggerHelper each frame, not
 * through Unity trigger callbacks.
 */
using UnityEngine;
using TNetSdk;

public class GrenadeAmmoVolume : MonoBehaviour
{
    public LayerMask triggerLayers;

    private NetTriggerHelper triggerHelper;
    private Collider2D objectCollider;

	private void Start ()
    {
        triggerHelper = new NetTriggerHelper(triggerLayers);
        objectCollider = GetComponent<Collider2D>();
    }
	
	private void Update ()
    {
        triggerHelper.UpdateFor(objectCollider);

        // Returns how many colliders started overlapping this frame; they sit in entering[0]
        // through entering[count - 1].
        int count = triggerHelper.FindEntering();

        for (int i = 0; i < count; i++)
        {
            SyncTriggerEnter2D(triggerHelper.entering[i]);
        }
	}

    private void SyncTriggerEnter2D(Collider2D col)
    {
        // The shift binds tighter than &, so this tests the layer's bit: layer 8 gives 1 << 8 =
        // 256. The entering object must have an InputWeaponManager on the same GameObject as its
        // collider.
        if ((triggerLayers.value & 1 << col.gameObject.layer) != 0)
        {
            col.GetComponent<InputWeaponManager>().FillAmmo();
            AudioController.PlayOneShot("event:/UI/BTN_Equip", transform.position);
        }
    }
}
