using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs a "/debugcmd" chat command in non-release builds: the command is sent as a message to
/// every object of the active scene, so whichever debug script has that method acts on it.
/// </summary>
public static class TempDebugButtons
{
	public static void RunCommand(string aCommand)
	{
		Debug.Log("debugcmd: " + aCommand);

		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
		{
			root.BroadcastMessage(aCommand, SendMessageOptions.DontRequireReceiver);
		}
	}
}
