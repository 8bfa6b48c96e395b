/*
 * A pooled object that returns itself to its pool after a set lifetime, moving its
 * Rigidbody2DExtended each frame until then.
 */
using UnityEngine;

public class PooledTimedDestroy : PoolableObject {

	[SerializeField]
	protected float timeToDestroy;
	[SerializeField]
	protected float timeToDestroyWiiU;
	[SerializeField]
	private bool rigidbody2DExtendedTranslate;

	protected float currentTime;
	protected float timeToDestroyModifier;
	
	protected Rigidbody2DExtended objectRigidbody;

	public Rigidbody2DExtended Rigidbody
	{
	    get
	    {
	        return objectRigidbody;
	    }
	}

    public override void Initialize()
    {
        base.Initialize();

        objectRigidbody = GetComponent<Rigidbody2DExtended>();
    }

    private void NothingUpdate()
    {

    }

    private void TranslateUpdate()
    {
        objectRigidbody.Translate();
    }

    protected virtual void Update()
    {
        // The timer runs first; e.g. timeToDestroy 2 and a modifier of 0.5 repools once 2.5
        // seconds of NetTime have accumulated.
        HandleTime();
        if(objectRigidbody != null)
            objectRigidbody.Translate(); 
    }

    /// <summary>
    /// Clears velocity, lock, rotation and timer before handing the object back, so the next spawn
    /// starts from rest with a fresh lifetime.
    /// </summary>
    public override void RePool()
    {
        if(objectRigidbody != null)
        {
            objectRigidbody.ResetVelocity();
            objectRigidbody.Locked = false;
        }
        transform.rotation = Quaternion.identity;
        currentTime = 0f;
        base.RePool();
    }

    protected virtual void HandleTime()
    {
        currentTime += NetTime.deltaTime;
        if(currentTime >= timeToDestroy + timeToDestroyModifier)
        {
            RePool();
        }
    }

}
