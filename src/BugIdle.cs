/*
 * Idle state with no behaviour and no transition keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class BugIdle : State
{
	#region Setup

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();

		return keys;
	}

	#endregion
}
