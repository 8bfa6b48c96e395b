/*
 * Maps message keys to target state names; it is concrete so Unity can serialize it.
 */
using UnityEngine;

[System.Serializable]
public class TransitionHashTable : SerializableHashTable<string, string>
{
}
