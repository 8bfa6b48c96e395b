/*
 * Keeps a Dictionary beside two parallel lists that Unity can serialize. InitializeHashtable pairs
 * keyList[i] with valueList[i] and clears the lists, and InitializeEditorLists copies the pairs
 * back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[System.Serializable]
public class SerializableHashTable<Key, Value>
{
	public Dictionary<Key, Value> hashtable;

	// Editor Script List Objects
	public List<Key> keyList = new List<Key>();
	public List<Value> valueList = new List<Value>(); 

	public void InitializeHashtable()
	{
		hashtable = new Dictionary<Key, Value>(keyList.Count);

		// A repeated key makes Dictionary.Add throw, and a valueList shorter than keyList throws
		// on indexing.
		for(int i = 0; i < keyList.Count; i++)
			hashtable.Add(keyList[i], valueList[i]);

		keyList.Clear();
		valueList.Clear();
	}

	public void InitializeEditorLists()
	{
		// Appends without clearing the lists first. Keys and Values enumerate in matching order,
		// so the pairs stay aligned.
		foreach (Key k in hashtable.Keys)
		{
			keyList.Add(k);
		}

		foreach (Value v in hashtable.Values)
		{
			valueList.Add(v);
		}
	}

	public Type GetKeyType
	{
		get
		{
			return typeof(Key);
		}
	}

	public Type GetValueType
	{
		get
		{
			return typeof(Value);
		}
	}

	public bool ContainsKey(Key key)
	{
		return hashtable.ContainsKey(key);
	}

	public void Add(Key key, Value value)
	{
		hashtable.Add(key, value);
	}

}
