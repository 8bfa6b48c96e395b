using Steamworks;

namespace draterex.steam
{
	/// <summary>
	/// Switch between Steam matchmaking and the UDP path. MP.hasSteam follows isActive. Lobbies
	/// and P2P links go through the Steam client's matchmaking and networking services, so Steam
	/// is available once the Steam API has started for a logged-on user.
	/// </summary>
	public static class Steam
	{
		public static bool isAvailable
		{
			get { return SteamUser.BLoggedOn(); }
		}

		private static bool active;

		static Steam()
		{
			// Detected once when the core first asks, as the runtime detection did.
			active = isAvailable;
			MP.hasSteam = active;
		}

		public static bool isActive
		{
			get { return active; }
		}

		public static CSteamID localUser
		{
			get { return active ? SteamUser.GetSteamID() : CSteamID.Nil; }
		}

		/// <summary>
		/// Only turns on when Steam is available; leaving Steam closes the lobby and the list.
		/// </summary>
		public static void setActive(bool aActive)
		{
			bool wasActive = active;
			active = aActive && isAvailable;
			MP.hasSteam = active;
			if (wasActive && !active)
			{
				cleanup();
			}
			else if (active && !wasActive)
			{
				init();
			}
		}

		public static void init()
		{
			MP.hasSteam = active;
			SteamLobbyList.clear();
			SteamLobbyImpl.init();
		}

		public static void cleanup()
		{
			SteamLobby.leave();
			SteamLobbyList.clear();
		}
	}
}
