/*
 * A concrete, non-generic string-to-State table, so Unity can serialize it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class StateHashTable : SerializableHashTable<string, State>
{}
