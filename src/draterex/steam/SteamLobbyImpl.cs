using Steamworks;

namespace draterex.steam
{
	/// <summary>
	/// The Steam lobby this process is in; Nil when there is none. The owner is the server: a
	/// member that enters connects to it over Steam peer-to-peer, where the net core's auth admits
	/// it, so every peer's session request is accepted.
	/// </summary>
	public static class SteamLobbyImpl
	{
		public static CSteamID current = CSteamID.Nil;
		public static CSteamID owner = CSteamID.Nil;

		public static readonly CallResult<LobbyCreated_t> created = new CallResult<LobbyCreated_t>();
		public static readonly CallResult<LobbyEnter_t> entered = new CallResult<LobbyEnter_t>(onEntered);
		private static Callback<P2PSessionRequest_t> sessionRequest;
		private static Callback<LobbyChatUpdate_t> membersChanged;

		/// <summary>
		/// Registers for the callbacks of the running Steam API.
		/// </summary>
		public static void init()
		{
			if (sessionRequest != null)
			{
				sessionRequest.Unregister();
				membersChanged.Unregister();
			}
			sessionRequest = Callback<P2PSessionRequest_t>.Create(p => SteamNetworking.AcceptP2PSessionWithUser(p.m_steamIDRemote));
			membersChanged = Callback<LobbyChatUpdate_t>.Create(onMembersChanged);
		}

		/// <summary>
		/// The lobby data Hub reads from the list: the title, the slot total, the player count and
		/// the owner that auto-search keys on.
		/// </summary>
		public static void onCreated(LobbyCreated_t result, string title)
		{
			if (result.m_eResult != EResult.k_EResultOK)
			{
				return;
			}
			current = new CSteamID(result.m_ulSteamIDLobby);
			owner = Steam.localUser;
			SteamMatchmaking.SetLobbyData(current, "title", title);
			SteamMatchmaking.SetLobbyData(current, "slots", Slot.countTotal().ToString());
			SteamMatchmaking.SetLobbyData(current, "players", SteamMatchmaking.GetNumLobbyMembers(current).ToString());
			SteamMatchmaking.SetLobbyData(current, "owner", owner.ToString());
		}

		/// <summary>
		/// Entering a lobby joins its owner's game, as a join by address does: the owner's id
		/// stands in the address (low half) and port (high half).
		/// </summary>
		private static void onEntered(LobbyEnter_t result, bool ioFailure)
		{
			if (result.m_EChatRoomEnterResponse != (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
			{
				return;
			}
			current = new CSteamID(result.m_ulSteamIDLobby);
			owner = SteamMatchmaking.GetLobbyOwner(current);
			net.NetCore.join(type.URL.fromInt(type.SteamID.get_low(owner)), type.SteamID.get_high(owner));
		}

		private static void onMembersChanged(LobbyChatUpdate_t change)
		{
			if (change.m_ulSteamIDLobby == current.m_SteamID && SteamLobby.isOwner())
			{
				SteamMatchmaking.SetLobbyData(current, "players", SteamMatchmaking.GetNumLobbyMembers(current).ToString());
			}
		}
	}
}
