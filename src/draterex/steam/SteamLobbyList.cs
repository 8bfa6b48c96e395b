using System.Collections.Generic;
using Steamworks;

namespace draterex.steam
{
	/// <summary>
	/// The public lobbies found by the last request, each with its data ("title", "slots",
	/// "players", "owner"). Loading lasts from the request until Steam's answer.
	/// </summary>
	public static class SteamLobbyList
	{
		private static readonly List<CSteamID> lobbies = new List<CSteamID>();
		private static readonly CallResult<LobbyMatchList_t> matchList = new CallResult<LobbyMatchList_t>(onList);
		private static bool loading;

		public static void request(int aDistanceFilter)
		{
			clear();
			if (!Steam.isActive)
			{
				return;
			}
			SteamMatchmaking.AddRequestLobbyListDistanceFilter((ELobbyDistanceFilter)aDistanceFilter);
			SteamAPICall_t call = SteamMatchmaking.RequestLobbyList();
			matchList.Set(call);
			loading = matchList.IsActive();
		}

		private static void onList(LobbyMatchList_t list, bool ioFailure)
		{
			for (int i = 0; i < list.m_nLobbiesMatching; i++)
			{
				lobbies.Add(SteamMatchmaking.GetLobbyByIndex(i));
			}
			loading = false;
		}

		public static void clear()
		{
			matchList.Cancel();
			lobbies.Clear();
			loading = false;
		}

		public static bool isLoading()
		{
			return loading;
		}

		public static int getCount()
		{
			return lobbies.Count;
		}

		public static string getData(int aIndex, string aKey)
		{
			return SteamMatchmaking.GetLobbyData(getLobbyID(aIndex), aKey);
		}

		public static CSteamID getLobbyID(int aIndex)
		{
			return aIndex >= 0 && aIndex < lobbies.Count ? lobbies[aIndex] : CSteamID.Nil;
		}

		/// <summary>
		/// Asks to enter the lobby; the game is joined once Steam lets this user in.
		/// </summary>
		public static bool join(int aIndex)
		{
			if (!Steam.isActive || aIndex < 0 || aIndex >= lobbies.Count)
			{
				return false;
			}
			SteamLobby.leave();
			SteamLobbyImpl.entered.Set(SteamMatchmaking.JoinLobby(lobbies[aIndex]));
			return SteamLobbyImpl.entered.IsActive();
		}
	}
}
