using Steamworks;

namespace draterex.steam
{
	/// <summary>
	/// The Steam lobby this process is in; Nil when there is none.
	/// </summary>
	public static class SteamLobbyImpl
	{
		public static CSteamID current = CSteamID.Nil;
		public static CSteamID owner = CSteamID.Nil;
	}
}
