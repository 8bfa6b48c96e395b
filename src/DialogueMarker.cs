/*
 * Marker found by a string key that reads comma-separated key=value messages and shows or hides
 * itself through animator triggers.
 */
using System;
using UnityEngine;

public class DialogueMarker : MonoBehaviour
{
	public string Key { get { return key; } }
	[SerializeField] string key = string.Empty;

	[SerializeField] Animator animator = null;

	public void ProcessMessage(string aData)
	{
		string[] pairs = aData.Split(',');
		foreach(string pair in pairs)
		{
			string[] kvPair = pair.Split('=');
			// Keys other than Enable are skipped. For example, " Enable = false" trims to Enable
			// and false, which fires the Hide trigger.
			switch(kvPair[0].Trim())
			{
				case "Enable":
					Enable(Convert.ToBoolean(kvPair[1].Trim()));
				break;
			}
		}
	}

	public void Enable(bool aEnable)
	{
		if(animator != null)
		{
			if(aEnable) animator.SetTrigger("Show");
			else animator.SetTrigger("Hide");
		}
	}
}
