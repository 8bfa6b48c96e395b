using UnityEngine;

/// <summary>
/// Ready votes per player slot for the lobby and the transition-room store. Local votes are
/// broadcast with the loadout status while online; votes read from the network are applied
/// without sending.
/// </summary>
public class PlayerVotingManager
{
	private static PlayerVotingManager instance;

	private bool[] votes = new bool[GameInfoManager.MaxPlayerCount];
	private bool votingEnabled = true;

	public static PlayerVotingManager Instance
	{
		get
		{
			if (instance == null)
				instance = new PlayerVotingManager();
			return instance;
		}
	}

	public void ResetVoting()
	{
		for (int i = 0; i < votes.Length; i++)
			votes[i] = false;
	}

	/// <summary>
	/// While disabled, local votes are ignored so no countdown can start or stop.
	/// </summary>
	public void EnableVoting(bool aEnable)
	{
		votingEnabled = aEnable;
	}

	public void Vote(int aSlot, bool aVote, bool aSend = true)
	{
		if ((!votingEnabled && aSend) || aSlot < 0 || aSlot >= votes.Length)
			return;

		votes[aSlot] = aVote;

		if (aSend && draterex.Status.isOnline)
			NetMsg.SendLoadoutStatus();
	}

	public bool PlayerVoted(int aSlot)
	{
		return aSlot >= 0 && aSlot < votes.Length && votes[aSlot];
	}

	/// <summary>
	/// True when there are players and every one of them has voted.
	/// </summary>
	public bool AllPlayersVoted()
	{
		GameInfoManager gameInfoManager = Singleton<GameInfoManager>.Instance;
		if (gameInfoManager.PlayerDescriptionCount == 0)
			return false;

		foreach (PlayerDescription playerDescription in gameInfoManager.AllPlayerDescriptions)
		{
			if (!PlayerVoted(playerDescription.playerNumber))
				return false;
		}
		return true;
	}

	public void PlayReadySound()
	{
		AudioController.PlayOneShot("event:/UI/BTN_Start", Vector3.zero);
	}
}
