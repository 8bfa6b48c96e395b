/*
 * Drives the entry door and the arrival pod through animator triggers, one-shot sounds, rubble
 * drops and camera shake, logging each step through NetRandom.LogFull. LockPlayers parents every
 * player to the marker at its player number and disables its ReturnToBackpack component.
 * ReleasePlayers undoes this only after a lock and then resumes the players through the level's
 * shared data.
 */
using UnityEngine;

public class EnterDoor : MonoBehaviour
{
	[SerializeField]
	private Animator doorAnimator;
	[SerializeField]
	private Animator podAnimator;

	[ Header( "Pod Data" ) ]
	[ SerializeField ]
	private LocationMarker[] playerMarkers;

	[ SerializeField ]
	private Transform[] rubbleLocations;

	[ SerializeField ]
	private GameObject[] rubblePrefabs;

	[ SerializeField ]
	private Vector2 rubbleDropForce;

	[SerializeField]
	private float shakeMagnitude;

	/// <summary>
	/// Set by LockPlayers and checked by ReleasePlayers, so release unparents players only when
	/// they were locked.
	/// </summary>
	private bool playersLocked = false;
    
	[ SerializeField, FMODUnity.EventRef ]
	[ Header( "FMOD Events" ) ]
	private string collapseSoundName;

	[ SerializeField, FMODUnity.EventRef ]
	private string podCrashSoundName;

	public void ShowPodCrash()
	{
		NetRandom.LogFull( "EnterDoor:ShowPodCrash " + NetTools.GetCurrentTime( podAnimator ) );
		doorAnimator.SetTrigger("Hide");
		podAnimator.SetTrigger("Show");

		AudioController.PlayOneShot( podCrashSoundName, transform.position );

	}

	public void HideDoor()
	{
		NetRandom.LogFull( "EnterDoor:HideDoor" );
		doorAnimator.SetTrigger("Hide");
	}

	public void CollapseDoor()
	{
		NetRandom.LogFull( "EnterDoor:CollapseDoor" );
		doorAnimator.SetTrigger("Close");

		AudioController.PlayOneShot( collapseSoundName, transform.position );

	}

	public void LockPlayers()
	{
		
		NetRandom.LogFull( "EnterDoor:LockPlayers" );
		foreach(PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			// playerMarkers must have an entry for every player number in use, because the number
			// indexes the array directly. Setting localPosition to zero then snaps the player onto
			// its marker.
			playerDescription.Player.transform.parent = playerMarkers[playerDescription.playerNumber].transform;
			playerDescription.Player.transform.localPosition = Vector3.zero;
			playerDescription.PlayerSharedData.ReturnToBackpack.enabled = false;
		}
		playersLocked = true;
	}

	public void ReleasePlayers()
	{
		
		NetRandom.LogFull( "EnterDoor:ReleasePlayers" );
		// Without level shared data the players stay parented, yet the flag below is still
		// cleared, so a second release does nothing.
		if(playersLocked && HiveManager.Instance.LevelSharedData != null)
		{
			foreach(PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
			{
				playerDescription.Player.transform.parent = null;
				playerDescription.PlayerSharedData.ReturnToBackpack.enabled = true;
			}
			HiveManager.Instance.LevelSharedData.PausePlayers(false, "TellToFall", true);
		}
		playersLocked = false;
	}

	public void SpawnRubble()
	{
		NetAnimator na = podAnimator.GetComponent<NetAnimator>();

		// Records the animator time, the frame and the network flags before the rubble drops.
		string sss = string.Format( "EnterDoor:SpawnRubble at {0} (frame {1}) net {2} {3} {4}", 
		                           NetTools.GetCurrentTime(podAnimator), draterex.MP.currentFrame, NetPlayer.UseNet, na.enabled, podAnimator.enabled );
		Debug.Log ( sss );
		NetRandom.LogFull( sss );

		// Passes the full prefab array and the shared drop force once for each location.
		foreach( Transform locationMarker in rubbleLocations )
		{
			Singleton<LootDropper>.Instance.DropObjects(locationMarker.position, rubbleDropForce, rubblePrefabs);
		}
	}

	public void ShakeCamera()
	{
		NetRandom.LogFull( "EnterDoor:ShakeCamera" );
		Singleton<GameInfoManager>.Instance.MainCameraShake.StartShake( shakeMagnitude, false );
	}
}
