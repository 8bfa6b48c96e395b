using UnityEngine;

/// <summary>
/// Base class for an object that will be pooled
/// </summary>
public class PoolableObject : MonoBehaviour {

	public int poolSize;

	private ObjectPool _owner;
	
	public virtual void Initialize()
	{

	}

	/// <summary>
	/// Objects with no owner pool are destroyed instead of reused.
	/// </summary>
	public virtual void RePool()
	{
		if(_owner != null)
		{
			_owner.PoolObject(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public virtual void SetOwner(ObjectPool obj)
	{
		_owner = obj;
	}

}
