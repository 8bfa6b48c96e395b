/*
 * Stores a player's option settings, with rumble on by default.
 */
using UnityEngine;

[System.Serializable]
public class ProfileOptions
{
	[SerializeField] bool rumble = true;
		
	public ProfileOptions()
	{
	}

	public bool Rumble { get { return rumble; } set { rumble = value; } }
}
