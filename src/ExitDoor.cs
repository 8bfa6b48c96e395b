/*
 * Shows or hides a door through the animator's Hidden flag and keeps an open flag in step with it.
 * Showing can also take an explosion from an object pool, place it at the door and detonate it. A
 * missing prefab only logs a warning.
 */
using UnityEngine;

public class ExitDoor : MonoBehaviour 
{
	[ SerializeField ]
	private Animator doorAnimator;

	[SerializeField]
	private GameObject doorExplosionPrefab;

	private bool open = true;

	public bool Open{ get{ return open; } }

	public void ShowDoor( bool aWithExplosion )
	{
		if ( aWithExplosion )
		{
			doorAnimator.SetBool( "Hidden" , false );
			CreateExplosion();
		}
		else
		{
			doorAnimator.SetBool( "Hidden" , false );
		}

		open = true;
	}

	public void HideDoor()
	{
		doorAnimator.SetBool( "Hidden" , true );

		open = false;
	}

	private void CreateExplosion()
	{
		if( doorExplosionPrefab != null )
		{
			ObjectPool explosionPool = HiveManager.Instance.GetPool( doorExplosionPrefab );

			if( explosionPool != null )
			{
				Explosion explosion = explosionPool.GetObjectComponent< Explosion >();

				explosion.transform.position = gameObject.transform.position;

				explosion.Detonate(true);
			}
		}
		else
		{
			Debug.LogWarning("ERROR: NO EXPLOSION PREFAB SET");
		}
	}
}
