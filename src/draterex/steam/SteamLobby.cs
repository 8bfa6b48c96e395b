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
		/// Asks Steam for the lobby; it is current, with its data, once Steam has made it. Any
		/// lobby this process was in is left first.
		/// </summary>
		public static bool create(int aType, int aMaxMembers, string aTitle)
		{
			leave();
			if (!Steam.isActive)
			{
				return false;
			}
			SteamAPICall_t call = SteamMatchmaking.CreateLobby((ELobbyType)aType, aMaxMembers);
			if (call == SteamAPICall_t.Invalid)
			{
				return false;
			}
			lobbyType = aType;
			SteamLobbyImpl.created.Set(call, (result, ioFailure) => SteamLobbyImpl.onCreated(result, aTitle));
			return true;
		}

		public static void leave()
		{
			if (SteamLobbyImpl.current != CSteamID.Nil)
			{
				SteamMatchmaking.LeaveLobby(SteamLobbyImpl.current);
			}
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
		/// Only the owner of the current lobby changes its type; the caller stores the new type on
		/// success.
		/// </summary>
		public static bool setType(int aType)
		{
			return Steam.isActive && SteamMatchmaking.SetLobbyType(SteamLobbyImpl.current, (ELobbyType)aType);
		}
	}
}
