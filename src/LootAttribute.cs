/*
 * Serializable loot entry that pairs a prefab with an amount and a drop force. Its drop location
 * is read from an optional object's current position on each access, falling back to the origin.
 */
using UnityEngine;
using System;

[Serializable]
public class LootAttribute
{
    [SerializeField]
    private GameObject prefab;

    public GameObject Prefab { get { return prefab; } }

    [SerializeField]
    private int amount;

    public int Amount { get { return amount; } }

    [SerializeField]
    private GameObject dropLocation;

    public Vector2 DropLocation { get { return dropLocation != null ? (Vector2)dropLocation.transform.position : Vector2.zero; } }

    [SerializeField]
    private Vector2 dropForce;

    public Vector2 DropForce { get { return dropForce; } }
}
