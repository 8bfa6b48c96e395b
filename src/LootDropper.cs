using System.Collections;
using UnityEngine;



/// <summary>
/// Spawns pooled pickups and throws them using a seeded generator, so every client scatters them
/// the same way.
/// </summary>
public class LootDropper : Singleton<LootDropper>
{
    #region Members...
    //-------------------------------------------------------------
    static Vector2 force = new Vector2( 150f, 250f );
    /// <summary>
    /// Seeded from NetRandom in Initialize, so the spread is repeatable across peers.
    /// </summary>
    static RNG rng = new RNG( 1 );
    //-------------------------------------------------------------
	#endregion



	#region Methods...
	//-------------------------------------------------------------
	/// <summary>
	/// Initialize the variables for this instance.
	/// </summary>
	/// <param name="aHorizontalForce">The x-component of the drop force.</param>
	/// <param name="aVerticalForce">The y-component of the drop force.</param>
	public void Initialize( float aHorizontalForce = 150f, float aVerticalForce = 250f )
	{
        force.x = aHorizontalForce;
        force.y = aVerticalForce;
        // Reseeding here keeps drops in step once shared random state is set up.
        rng.seed = NetRandom.seed;
	}
	
	/// <summary>
	/// Spawn a single instance of multiple prefabs at the dropper's location.
	/// </summary>
	/// <param name="aObjectsToSpawn">A set of prefabs to instantiate.</param>
	public void DropObjects( params GameObject[] aObjectsToSpawn )
	{
		foreach( GameObject obj in aObjectsToSpawn )
		{
            ProcessDrop( Vector3.zero, obj, force );
		}
	}
	
	/// <summary>
	/// Spawn a single instance of multiple prefabs at a set location in the game world.
	/// </summary>
	/// <param name="aSpawnPosition">The location to spawn the prefabs.</param>
	/// <param name="aObjectsToSpawn">A set of prefabs to instantiate.</param>
	public void DropObjects( Vector3 aSpawnPosition, params GameObject[] aObjectsToSpawn )
	{
		foreach( GameObject obj in aObjectsToSpawn )
		{
            ProcessDrop( aSpawnPosition, obj, force );
		}
	}

	/// <summary>
	/// Spawn a single instance of multiple prefabs at a set location in the game world using set force.
	/// </summary>
	/// <param name="aSpawnPosition">The location to spawn the prefabs.</param>
	/// <param name="aForce">The force with which to push the prefabs away from each other.</param>
	/// <param name="aObjectsToSpawn">A set of prefabs to instantiate.</param>
	public void DropObjects( Vector3 aSpawnPosition, Vector2 aForce, params GameObject[] aObjectsToSpawn )
	{
        // A zero force means the default force should be used.
        if( aForce == Vector2.zero )
        {
            aForce = force;
        }

		foreach( GameObject obj in aObjectsToSpawn )
		{
            ProcessDrop( aSpawnPosition, obj, aForce );
		}
	}
	
	/// <summary>
	/// Spawn multiple instances of the same prefab at a set location in the game world.
	/// </summary>
	/// <param name="aSpawnPosition">The location to spawn the prefabs.</param>
	/// <param name="aNumberToSpawn">The number to spawn.</param>
	/// <param name="aObjectToSpawn">The prefab to spawn.</param>
	/// <param name="aPickupDelay">Delay in seconds before the objects can be picked up.</param>
	/// <param name="aSharedPickup">Whether this is a pickup that will occupy pickup slots.</param>
	public void DropObjects( Vector3 aSpawnPosition, int aNumberToSpawn, GameObject aObjectToSpawn, float aPickupDelay = 0.0f, bool aSharedPickup = false )
	{
		for( int i = 0; i < aNumberToSpawn; i++ )
		{
            ProcessDrop( aSpawnPosition, aObjectToSpawn, force, aPickupDelay, aSharedPickup );
		}
	}
	
	/// <summary>
	/// Spawn multiple instances of the same prefab at a set location in the game world using set force.
	/// </summary>
	/// <param name="aSpawnPosition">The location to spawn the prefabs.</param>
	/// <param name="aNumberToSpawn">The number to spawn.</param>
	/// <param name="aObjectToSpawn">The prefab to spawn.</param>
	/// <param name="aForce">The force with which to push the prefabs away from each other.</param>
	/// <param name="aPickupDelay">Delay in seconds before the objects can be picked up.</param>
	/// <param name="aSharedPickup">Whether this is a pickup that will occupy pickup slots.</param>
	public void DropObjects( Vector3 aSpawnPosition, int aNumberToSpawn, GameObject aObjectToSpawn, Vector2 aForce, float aPickupDelay = 0.0f, bool aSharedPickup = false )
	{
		if( aForce == Vector2.zero )
        {
            aForce = force;
        }

		for( int i = 0; i < aNumberToSpawn; i++ )
		{
            ProcessDrop( aSpawnPosition, aObjectToSpawn, aForce, aPickupDelay, aSharedPickup );
		}
	}

    void ProcessDrop( Vector3 aSpawnPosition, GameObject aObjectToSpawn, Vector2 aForce, float aPickupDelay = 0.0f, bool aSharedPickup = false )
    {
        ObjectPool pool = HiveManager.Instance.GetPool( aObjectToSpawn );

        if( pool != null )
        {
            GameObject object_inst = pool.SpawnObject();
            object_inst.transform.rotation = aObjectToSpawn.transform.rotation;
            object_inst.transform.localScale = aObjectToSpawn.transform.localScale;
            // A zero position means the prefab's own position is used. A drop placed exactly at
            // the origin therefore also falls back.
            object_inst.transform.position = (aSpawnPosition != Vector3.zero) ? aSpawnPosition : aObjectToSpawn.transform.position;

            if( aSharedPickup == true )
            {
                object_inst.GetComponent<Collectable>().sharedPickup = true;
            }

            if( aPickupDelay > 0.0f )
            {
                // Until the delay ends the object sits on the Corpse layer, so it cannot be
                // collected straight away.
                StartCoroutine( EnablePickup( object_inst, aPickupDelay ) );
            }

            FixedVector2 fp = (FixedVector2)aForce;
            // Horizontal push is spread around fp.x, and vertical push falls between fp.y-100 and
            // fp.y. With the default 250 that is 150 to 250.
            FixedVector2 calcForce = new FixedVector2( rng.Spread( fp.x ), rng.Range( fp.y - 100, fp.y ) );
            LootManager.GetRigidbody( object_inst ).AddForce( calcForce );
        }

        else
        {
            // A missing pool skips this drop but does not stop the other drops in the call.
            Debug.LogWarning( "Pool for object: " + aObjectToSpawn.name + " no longer exists" );
        }
    }
        
	private IEnumerator EnablePickup( GameObject aDroppedObject, float aDelay )
	{
        aDroppedObject.layer = LayerMask.NameToLayer( "Corpse" );

		yield return NetWaitFor.Seconds( this, aDelay );

        aDroppedObject.layer = LayerMask.NameToLayer( "Pickup" );
	}	
	//-------------------------------------------------------------
	#endregion
}
