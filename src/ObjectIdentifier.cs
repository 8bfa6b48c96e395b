/*
 * Gives a GameObject a string ID, created as a GUID if none was set in the inspector. It registers
 * the object with the LevelSerializer singleton on Start, and records its parent on request for
 * re-parenting during a load.
 */
using UnityEngine;

/// <summary>
/// Manages the unique ID of the GameObject for serialization purposes
/// </summary>
public class ObjectIdentifier : MonoBehaviour
{
    [ReadOnly]
    [SerializeField]
    private string id;

    /// <summary>
    /// Not serialized; only UpdateParent sets it.
    /// </summary>
    private GameObject parent;

    public void Start()
    {
        if (string.IsNullOrEmpty(id)) GenerateID();
        FiniteSingleton<LevelSerializer>.Instance.AddObject(id, this);
    }

    public void GenerateID()
    {
        id = System.Guid.NewGuid().ToString();
    }

    public string ID
    {
        get { return id; }
    }
    public GameObject Parent
    {
        get { return parent; }
    }

    public void UpdateParent()
    {
        parent = transform.parent == null ? null : transform.parent.gameObject;
    }
}
