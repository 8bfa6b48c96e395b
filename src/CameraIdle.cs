/*
 * Camera state that adds no movement of its own and declares no transition keys.
 */
using UnityEngine;

public class CameraIdle : State 
{
    ///////////////////////////Setup////////////////////////
	#region Setup

	public override System.Collections.Generic.List<string> SetupTransitionKeys()
	{
		System.Collections.Generic.List<string> keys = new System.Collections.Generic.List<string>();

		return keys;
	}

	#endregion
}
