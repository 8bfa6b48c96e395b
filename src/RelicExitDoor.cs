using UnityEngine;

public class RelicExitDoor : MonoBehaviour 
{
  [HideInInspector]
  public bool isLocked;
  public SpriteRenderer mySprite;
  public Sprite closedSprite;
  public Sprite openSprite;

  private bool hasBeenLocked;

  //Change the sprite of the locked door
  public void Lock(bool locked)
  {
    isLocked = locked;
    // Locking disables the collider, so a locked door raises no further trigger events.
    GetComponent<Collider2D>().enabled = !locked;
    if (locked)
      mySprite.sprite = closedSprite;
    else
      mySprite.sprite = openSprite;
  }

  public void RemoveLock()
  {
    // Only blocks the automatic lock, and an already locked door stays locked.
    hasBeenLocked = true;
  }

  //Lock the door when the player walks through
  void OnTriggerExit2D(Collider2D col)
  {
    // Fires once, on the first exit by a Player-layer object.
    if (!hasBeenLocked && col.gameObject.layer == LayerMask.NameToLayer("Player"))
    {
      Lock(true);
      hasBeenLocked = true;
    }
  }
}
