/*
 * Fixes SerializableHashTable to string keys and GameObject values as a non-generic class Unity
 * can serialize.
 */
using System;
using UnityEngine;

[Serializable]
public class StringHashTable : SerializableHashTable<string, GameObject>
{
}
