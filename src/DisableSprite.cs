/*
 * Hides this object's sprite at start while the object stays active; it requires a SpriteRenderer.
 */
using UnityEngine;

public class DisableSprite : MonoBehaviour {
  void Start () {
    GetComponent<SpriteRenderer>().enabled = false;
  }
}
