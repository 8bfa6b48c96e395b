/*
 * Deactivates its own game object when Start runs, which hides it and stops its components
 * updating.
 */
using UnityEngine;

public class DisableObject : MonoBehaviour {
  void Start() {
    gameObject.SetActive(false);
  }
}
