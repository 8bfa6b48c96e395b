using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static interface for interacting with loot throughout characters
/// </summary>
[System.Serializable]
public class LootManager : MonoBehaviour
{
	#region Fields
	// The table of loot
	[SerializeField]
	private StringHashTable lootTable;                              // The full set of loot

	/// <summary>
	/// The cache is static and shared by every LootManager, and Initialize replaces it with an
	/// empty map, so GetRigidbody must not be called before Initialize or after OnDestroy or quit,
	/// when it is null.
	/// </summary>
	private static Dictionary<GameObject, Rigidbody2DExtended> rigidbodyMapping;       // cache the rigidbody component of each loot object to decrease reads

	[Tooltip("Horizontal force used by the Loot Dropper")]
	[SerializeField]
	private float horizontalForce = 150.0f;                         // Max horizontal force dropped loot will be impulsed with

	[Tooltip("Vertical force used by the Loot Dropper")]
	[SerializeField]
	private float verticalForce = 250.0f;                           // Max vertical force dropped loot will be impulsed with
	#endregion
	#region Functions
	/// <summary>
	/// Setup all externally called data
	/// </summary>
	public void Initialize()
	{
		// Initialize the loot table out of the editor to avoid serialization issues with caching
		lootTable.InitializeHashtable();
		// Init object pools to supply scene with loot requested
		InitializePools();
		// Init the rigidbody cache
		rigidbodyMapping = new Dictionary<GameObject, Rigidbody2DExtended>();
		// Setup the loot dropper
		Singleton<LootDropper>.Instance.Initialize(horizontalForce, verticalForce);
	}

	/// <summary>
	/// Setup the pool objects used for this scene
	/// </summary>
	private void InitializePools()
	{
		// Create parent
		GameObject poolsParent = new GameObject("Loot Manager Pools Container");
		// For all loot
		foreach (string key in lootTable.hashtable.Keys)
		{
			// Cache the object
			GameObject lootData = lootTable.hashtable[key];
			// Cache the pool size
			PoolableObject poolable = lootData.GetComponent<PoolableObject>();
			// GetComponent returns null when the prefab has no PoolableObject, so every loot table
			// entry must carry one.
			int poolSize = poolable.poolSize;
			// If there is to be a pool...
			if (poolSize > 0)
			{
				// Create a gameobject
				GameObject poolGO = new GameObject(key + " object pool");
				// Set the parent to the pools management object
				poolGO.transform.parent = poolsParent.transform;
				// Create the pool and fill it
				ObjectPool pool = poolGO.AddComponent<ObjectPool>();
				// A pool is only created for a positive pool size, so loot with a size of zero or
				// less gets no pool here.
				pool.Initialize(lootData, poolSize, false);
			}
		}
	}

	/// <summary>
	/// Get the rigidbody for a given loot object, caches results for faster lookups in the future
	/// </summary>
	/// <param name="lootObject">Loot object whose rigidbody we want</param>
	/// <returns>Rigidbody component</returns>
	public static Rigidbody2DExtended GetRigidbody(GameObject lootObject)
	{
		// The key is the GameObject instance, so each pooled copy is looked up once and then
		// served from the cache.
		Rigidbody2DExtended mapping;
		// Attempt to retrieve the rigidbody from cache otherwise get the component and save it in cache
		if (!rigidbodyMapping.TryGetValue(lootObject, out mapping))
		{
			// Cache this object
			mapping = lootObject.GetComponent<PooledTimedDestroy>().Rigidbody;
			// Store the rigidbody
			rigidbodyMapping[lootObject] = mapping;
		}

		// A null Rigidbody is cached too, so the component is not read again for that object.
		return mapping;
	}

	/// <summary>
	/// called when we quit the game
	/// </summary>
	void OnApplicationQuit()
	{
		// Restore the editor lists of the loot table
		lootTable.InitializeEditorLists();
		// empty the rigidbody mapping
		rigidbodyMapping = null;
	}

	/// <summary>
	/// Called when this object is destroyed, Clean up references.
	/// </summary>
	void OnDestroy()
	{
		// This clears the shared static cache, which also affects any other LootManager that is
		// still alive.
		rigidbodyMapping = null;
	}
	#endregion
}
