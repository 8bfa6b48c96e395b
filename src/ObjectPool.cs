/*
 * Keeps a stack of inactive instances of one prefab, registered with HiveManager under that
 * prefab, and hands them out and takes them back instead of instantiating and destroying each
 * time. Initialize fills the stack up front. SpawnObject pops an instance, creating one if the
 * stack is empty, then detaches and activates it. PoolObject parks the instance again and is
 * reached from PoolableObject.RePool through the owner set at creation. The generic variants also
 * cache one component per instance so GetObjectComponent can skip GetComponent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools GameObjects for quick, easy re-use
/// </summary>
public class ObjectPool : MonoBehaviour {

	protected const int defaultPoolSize = 50;

	private GameObject prefab;
	private bool trackActivity;

	protected Stack<GameObject> pooledObjects;						// contains complete GameObjects
	/// <summary>
	/// Entries are added at creation by CreateObject&lt;T&gt; or lazily by GetObjectComponent; the
	/// map stays null until one of those or Initialize&lt;T&gt; runs.
	/// </summary>
	protected Dictionary<GameObject, Component> componentMap;		// used to cache component types in the case that multiple components are pulled from a single instance.

	public Stack<GameObject> GetPooledObjects()
	{
		return pooledObjects;
	}

	public bool TracksActivity
	{
		get
		{
			return trackActivity;
		}
	}

	public virtual void Initialize(GameObject aPrefab, int aAmount = defaultPoolSize, bool aPlayerCountBased = false)
	{
		prefab = aPrefab;

		HiveManager.Instance.AddPool(prefab, this);

		if(aPlayerCountBased)
		{
			// A count of zero is treated as one so the pool doesn't start empty; e.g. 50 with four
			// player descriptions gives 200 instances.
			aAmount *= Singleton<GameInfoManager>.Instance.PlayerDescriptionCount != 0 ? Singleton<GameInfoManager>.Instance.PlayerDescriptionCount : 1;
		}

		// The capacity is only a starting size; the stack still grows past it when SpawnObject
		// creates instances on demand.
		pooledObjects = new Stack<GameObject>(aAmount);
		for(int i = 0; i < aAmount; i++)
		{
			CreateObject();
		}
	}

	public virtual void Initialize<T>(GameObject aPrefab, int aAmount = defaultPoolSize, bool aPlayerCountBased = false) where T : Component
	{
		prefab = aPrefab;

		HiveManager.Instance.AddPool(prefab, this);

		if(aPlayerCountBased)
		{
			aAmount *= Singleton<GameInfoManager>.Instance.PlayerDescriptionCount != 0 ? Singleton<GameInfoManager>.Instance.PlayerDescriptionCount : 1;
		}

		pooledObjects = new Stack<GameObject>(aAmount);
		componentMap = new Dictionary<GameObject, Component>();
		for(int i = 0; i < aAmount; i++)
		{
			CreateObject<T>();
		}
	}

	protected virtual GameObject CreateObject()
	{
		var newObject = Instantiate(prefab) as GameObject;
		newObject.SetActive(false);
		newObject.transform.SetParent(transform, false);
		newObject.transform.position = new Vector3(500f, 500f, 500f); // this is something that is dumb as hell, but the hell it does, so deal with it.
		var obj = newObject.GetComponent<PoolableObject>();
		if(obj != null)
		{
			// Setting the owner lets RePool on the instance return it here instead of destroying
			// it.
			obj.SetOwner(this);
			obj.Initialize();
		}
		else
		{
			// The instance is still pushed and can be spawned, just with no owner set.
			Debug.LogError(string.Format("Prefab '{0}' does not contain component '{1}'", prefab, typeof(PoolableObject)));
		}
		pooledObjects.Push(newObject);

		return newObject;
	}
	
	protected virtual GameObject CreateObject<T>() where T : Component
	{
		var newObject = Instantiate(prefab) as GameObject;
		newObject.SetActive(false);
		newObject.transform.SetParent(transform, false);
		newObject.transform.position = new Vector3(500f, 500f, 500f); // this is something that is dumb as hell, but the hell it does, so deal with it.

		var obj = newObject.GetComponent<PoolableObject>();

		if(obj != null)
		{
			obj.SetOwner(this);
			obj.Initialize();
		}
		else
		{
			Debug.LogError(string.Format("Prefab '{0}' does not contain component '{1}'", prefab, typeof(PoolableObject)));
		}

		if(componentMap == null)
		{
			componentMap = new Dictionary<GameObject, Component>();
		}

		// When T is PoolableObject the component already fetched is reused. Otherwise T is looked
		// up, and a missing one is logged and left uncached, so GetObjectComponent fetches it
		// later.
		if(typeof(PoolableObject) == typeof(T))
		{
			componentMap.Add(newObject, obj);
		}
		else
		{
			var component = newObject.GetComponent<T>();

			if(component != null)
				componentMap.Add(newObject, component);
			else
				Debug.LogError(string.Format("Prefab '{0}' does not contain component '{1}'", prefab, typeof(T)));
		}

		pooledObjects.Push(newObject);

		return newObject;
	}

	public GameObject SpawnObject()
	{
		// An empty pool grows by one: CreateObject pushes the new instance, which is then popped
		// right away.
		if(pooledObjects.Count == 0)
		{
			CreateObject();
		}
		var obj = pooledObjects.Pop();

		obj.transform.SetParent(null, false);
		obj.SetActive(true);
		return obj;
	}

	public GameObject SpawnObject<T>() where T : Component
	{
		if(pooledObjects.Count == 0)
		{
			CreateObject<T>();
		}
		var obj = pooledObjects.Pop();

		obj.transform.SetParent(null, false);
		obj.SetActive(true);

		obj.transform.SetParent(null, false);

		return obj;
	}

	/// <summary>
	/// Spawns an instance and returns its cached T, so one call both takes the object from the pool
	/// and gives the component.
	/// </summary>
	public virtual T GetObjectComponent<T>() where T : Component
	{
		return GetObjectComponent<T>(SpawnObject<T>());
	}

	public virtual T GetObjectComponent<T>(GameObject aObject) where T : Component
	{
		if(componentMap == null)
		{
			componentMap = new Dictionary<GameObject, Component>();
		}

		Component component;
		// A miss fetches and caches the component, even when it is null. A hit is cast with as, so
		// an entry cached under a different component type comes back null.
		if(!componentMap.TryGetValue(aObject, out component))
		{
			component = aObject.GetComponent<T>();
			componentMap[aObject] = component;
		}

		return component as T;
	}

	public void PoolObject(GameObject aObject)
	{
		// The Contains check, a linear scan, keeps an instance from being pushed twice, which
		// would let two spawns hand out the same object.
		if(!pooledObjects.Contains(aObject))
		{
			aObject.transform.SetParent(transform, false);
			aObject.transform.position = Vector3.one * 500f;
			aObject.SetActive(false);
			pooledObjects.Push(aObject);
		}
	}

	public void Cleanup()
	{
		// Only instances currently in the stack are destroyed. Spawned ones are left alone, and
		// once this pool object is destroyed their RePool falls through to Destroy.
		foreach(var obj in pooledObjects)
			Destroy(obj);
		pooledObjects.Clear();

		// Unregisters the prefab so HiveManager no longer maps it to this pool.
		HiveManager.Instance.RemovePool(prefab);

		Destroy(gameObject);
	}

}
