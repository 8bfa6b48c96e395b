/*
 * Plays a one-shot FMOD event at this object's position, adding "event:/" in front of the given
 * path.
 */
using UnityEngine;

public class playFMODSound : MonoBehaviour 
{
	public void playOneShot(string soundPath)
	{
		AudioController.PlayOneShot("event:/" + soundPath, transform.position);
	} 
}
