using Steamworks;

namespace draterex.steam
{
	/// <summary>
	/// The public lobbies found by the last request, each with its data ("title", "slots",
	/// "players", "owner"). Without Steam matchmaking a request finds none, so the list stays
	/// empty and never loading.
	/// </summary>
	public static class SteamLobbyList
	{
		private static int count;
		private static bool loading;

		public static void request(int aDistanceFilter)
		{
			clear();
		}

		public static void clear()
		{
			count = 0;
			loading = false;
		}

		public static bool isLoading()
		{
			return loading;
		}

		public static int getCount()
		{
			return count;
		}

		public static string getData(int aIndex, string aKey)
		{
			return string.Empty;
		}

		public static CSteamID getLobbyID(int aIndex)
		{
			return CSteamID.Nil;
		}

		public static bool join(int aIndex)
		{
			return Steam.isActive && aIndex >= 0 && aIndex < count;
		}
	}
}
