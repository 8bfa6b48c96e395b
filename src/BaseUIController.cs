/*
 * Shared base for UI panels shown and hidden by toggling their own GameObject.
 */
using UnityEngine;

public abstract class BaseUIController : MonoBehaviour
{
    public virtual bool DisplayUI { set { gameObject.SetActive(value); } }

    public virtual bool Displayed { get { return gameObject.activeSelf; } }
}
