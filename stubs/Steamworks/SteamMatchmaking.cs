// Stand-in for Steamworks.NET, not the library.
// Steam's matchmaking is a server this machine lacks. Here the users on this machine meet in one folder
// (the setting STEAM_DIR, else <temp>/steam-standin): each lobby is <lobby>.lobby (owner, type, member
// limit, data), written by its owner only, and each member of it <lobby>.<user>.member, written by that
// member. Leaving deletes one's own files; a lobby goes when its owner leaves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Steamworks
{
    // The folder where the users and lobbies of this machine meet; a file is replaced whole, never half written.
    internal static class LocalSteam
    {
        static string Dir { get { return Environment.GetEnvironmentVariable("STEAM_DIR") ?? Path.Combine(Path.GetTempPath(), "steam-standin"); } }

        internal static void Write(string name, string text)
        {
            Directory.CreateDirectory(Dir);
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path + ".tmp", text);
            File.Move(path + ".tmp", path, true);
        }

        internal static string Read(string name)
        {
            try { return File.ReadAllText(Path.Combine(Dir, name)); } catch (IOException) { return null; }
        }

        internal static void Delete(string name)
        {
            try { File.Delete(Path.Combine(Dir, name)); } catch (IOException) { }
        }

        internal static string[] Files(string pattern)
        {
            return Directory.Exists(Dir) ? Directory.GetFiles(Dir, pattern).Select(Path.GetFileName).ToArray() : new string[0];
        }
    }

    public static class SteamMatchmaking
    {
        class Lobby { public ulong owner; public ELobbyType type; public int max; public Dictionary<string, string> data = new Dictionary<string, string>(); }

        static readonly Random random = new Random();
        static readonly List<CSteamID> found = new List<CSteamID>();
        // The lobbies the local user is in, with their members as last seen.
        static readonly Dictionary<CSteamID, List<ulong>> joined = new Dictionary<CSteamID, List<ulong>>();

        static Lobby Load(CSteamID lobby)
        {
            string text = LocalSteam.Read(lobby + ".lobby");
            return text == null ? null : JsonConvert.DeserializeObject<Lobby>(text);
        }

        static void Save(CSteamID lobby, Lobby l) { LocalSteam.Write(lobby + ".lobby", JsonConvert.SerializeObject(l)); }

        static List<ulong> Members(CSteamID lobby)
        {
            return LocalSteam.Files(lobby + ".*.member").Select(f => ulong.Parse(f.Split('.')[1])).ToList();
        }

        static void Enter(CSteamID lobby)
        {
            LocalSteam.Write(lobby + "." + SteamUser.local + ".member", string.Empty);
            joined[lobby] = Members(lobby);
        }

        // The owner alone changes a lobby.
        static Lobby Owned(CSteamID lobby)
        {
            Lobby l = Load(lobby);
            return l != null && l.owner == SteamUser.local.m_SteamID ? l : null;
        }

        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            if (!SteamAPI.initialized) return SteamAPICall_t.Invalid;
            var lobby = new CSteamID(0x0186000000000000ul | (uint)random.Next());
            Save(lobby, new Lobby { owner = SteamUser.local.m_SteamID, type = eLobbyType, max = cMaxMembers });
            Enter(lobby);
            return Dispatcher.Call(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.m_SteamID });
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            if (!SteamAPI.initialized) return SteamAPICall_t.Invalid;
            Lobby l = Load(steamIDLobby);
            var response = l == null ? EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist
                : Members(steamIDLobby).Count >= l.max ? EChatRoomEnterResponse.k_EChatRoomEnterResponseFull
                : EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            if (response == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) Enter(steamIDLobby);
            return Dispatcher.Call(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response });
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            if (!joined.Remove(steamIDLobby)) return;
            LocalSteam.Delete(steamIDLobby + "." + SteamUser.local + ".member");
            if (Owned(steamIDLobby) == null) return;
            foreach (string f in LocalSteam.Files(steamIDLobby + ".*.member")) LocalSteam.Delete(f);
            LocalSteam.Delete(steamIDLobby + ".lobby");
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            Lobby l = Load(steamIDLobby);
            return l == null ? CSteamID.Nil : new CSteamID(l.owner);
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby) { return Members(steamIDLobby).Count; }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            Lobby l = Load(steamIDLobby);
            string value;
            return l != null && l.data.TryGetValue(pchKey, out value) ? value : string.Empty;
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Lobby l = Owned(steamIDLobby);
            if (l == null) return false;
            l.data[pchKey] = pchValue;
            Save(steamIDLobby, l);
            return true;
        }

        public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType)
        {
            Lobby l = Owned(steamIDLobby);
            if (l == null) return false;
            l.type = eLobbyType;
            Save(steamIDLobby, l);
            return true;
        }

        // Every lobby here is on this machine, so within any distance.
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) { }

        // The list holds the public lobbies; friends-only and private ones are reached by invite only.
        public static SteamAPICall_t RequestLobbyList()
        {
            if (!SteamAPI.initialized) return SteamAPICall_t.Invalid;
            found.Clear();
            foreach (string f in LocalSteam.Files("*.lobby")) {
                var lobby = new CSteamID(ulong.Parse(Path.GetFileNameWithoutExtension(f)));
                Lobby l = Load(lobby);
                if (l != null && l.type == ELobbyType.k_ELobbyTypePublic) found.Add(lobby);
            }
            return Dispatcher.Call(new LobbyMatchList_t { m_nLobbiesMatching = (uint)found.Count });
        }

        public static CSteamID GetLobbyByIndex(int iLobby) { return iLobby >= 0 && iLobby < found.Count ? found[iLobby] : CSteamID.Nil; }

        // From RunCallbacks: the members who came or went since the last look, as the client reports them.
        internal static void Poll()
        {
            foreach (CSteamID lobby in joined.Keys.ToArray()) {
                List<ulong> before = joined[lobby], now = Members(lobby);
                foreach (ulong u in now.Except(before)) Changed(lobby, u, EChatMemberStateChange.k_EChatMemberStateChangeEntered);
                foreach (ulong u in before.Except(now)) Changed(lobby, u, EChatMemberStateChange.k_EChatMemberStateChangeLeft);
                joined[lobby] = now;
            }
        }

        static void Changed(CSteamID lobby, ulong user, EChatMemberStateChange change)
        {
            Dispatcher.Post(new LobbyChatUpdate_t { m_ulSteamIDLobby = lobby.m_SteamID, m_ulSteamIDUserChanged = user, m_ulSteamIDMakingChange = user, m_rgfChatMemberStateChange = (uint)change });
        }

        // Shutdown leaves every lobby, so no file of this user stays behind.
        internal static void Clear()
        {
            foreach (CSteamID lobby in joined.Keys.ToArray()) LeaveLobby(lobby);
            found.Clear();
        }
    }
}
