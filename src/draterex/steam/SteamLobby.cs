using Steamworks;

namespace draterex.steam
{
	/// <summary>
	/// The lobby hosted or joined through Steam. lobbyType holds an ELobbyType value; create's
	/// type follows Hub: 1 private (friends only), 2 public.
	/// </summary>
	public static class SteamLobby
	{
		public static int lobbyType = (int)ELobbyType.k_ELobbyTypeFriendsOnly;

		/// <summary>
		/// Without Steam matchmaking no lobby can be made, so this answers false and the lobby
		/// stays unset.
		/// </summary>
		public static bool create(int aType, int aMaxMembers, string aTitle)
		{
			return false;
		}

		public static void leave()
		{
			SteamLobbyImpl.current = CSteamID.Nil;
			SteamLobbyImpl.owner = CSteamID.Nil;
		}

		public static bool isOwner()
		{
			return SteamLobbyImpl.current != CSteamID.Nil && SteamLobbyImpl.owner == Steam.localUser;
		}

		public static CSteamID getOwner()
		{
			return SteamLobbyImpl.owner;
		}

		/// <summary>
		/// True only when an invite overlay could be opened for the current lobby.
		/// </summary>
		public static bool showInviteOverlay()
		{
			if (!Steam.isActive || SteamLobbyImpl.current == CSteamID.Nil)
			{
				return false;
			}
			SteamFriends.ActivateGameOverlayInviteDialog(SteamLobbyImpl.current);
			return true;
		}

		/// <summary>
		/// Changing the type needs a lobby to change; the caller stores the new type on success.
		/// </summary>
		public static bool setType(int aType)
		{
			return Steam.isActive && SteamLobbyImpl.current != CSteamID.Nil;
		}
	}
}
