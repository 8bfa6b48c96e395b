/*
 * Relays wave-state changes to a sibling StateMachine by message name and can remember one state
 * across a pause. PauseWave(true) can save the start message of the current state and then sends
 * StartPause; PauseWave(false) resumes with the saved message or falls back to StartWait.
 * ChangeWave clears any saved state and records whether the current wave should reset.
 */
using UnityEngine;

public class WavesSharedData : MonoBehaviour
{
	public const string StartWait = "StartWait";

	public const string StartPressure = "StartPressure";

	public const string StartSwarm = "StartSwarm";

	public const string StartPause = "StartPause";

	private AIManager aiManager;

	private StateMachine stateMachine;

	private bool resetWave;

	private bool paused;

	private string storedState;

	public bool ResetWave
	{
		get
		{
			return resetWave;
		}
		set
		{
			resetWave = value;
		}
	}

	public AIManager AIManager
	{
		get
		{
			return aiManager;
		}
	}

	public bool IsPaused
	{
		get
		{
			return paused;
		}
	}

	private void Awake()
	{
		aiManager = GetComponent<AIManager>();
		stateMachine = GetComponent<StateMachine>();
	}

	public void PauseWave(bool aPause, bool aStoreCurrentState = false)
	{
		paused = aPause;
		if (aPause)
		{
			storedState = (aStoreCurrentState ? GetCurrentState() : null);
			stateMachine.ReceiveMessage("StartPause");
		}
		else if (storedState != null)
		{
			stateMachine.ReceiveMessage(storedState);
		}
		else
		{
			stateMachine.ReceiveMessage("StartWait");
		}
	}

	public void ChangeWave(string aStateName, bool aResetCurrentWave = true)
	{
		storedState = null;
		resetWave = aResetCurrentWave;
		stateMachine.ReceiveMessage(aStateName);
	}

	/// <summary>
	/// Maps a state name to the message that starts it; for example, PressuredWave becomes
	/// StartPressure. An unknown or null name gives null, so resuming then sends StartWait.
	/// </summary>
	private string GetCurrentState()
	{
		string currentStateName = stateMachine.CurrentStateName;
		if (currentStateName != null)
		{
			switch (currentStateName)
			{
			case "WaitingWave":
				return "StartWait";
			case "PressuredWave":
				return "StartPressure";
			case "SwarmingWave":
				return "StartSwarm";
			case "PausedWave":
				return "StartPause";
			}
		}
		return null;
	}
}
