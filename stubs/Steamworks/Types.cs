// Stand-in for Steamworks.NET, not the library.
using System;

namespace Steamworks
{
    /// <summary>
    /// Only a few of Steam's result codes are declared; their numbers match the library's.
    /// </summary>
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3, k_EResultInvalidParam = 8 }
    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal = 0, k_ELeaderboardDataRequestGlobalAroundUser = 1, k_ELeaderboardDataRequestFriends = 2, k_ELeaderboardDataRequestUsers = 3 }
    public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodNone = 0, k_ELeaderboardSortMethodAscending = 1, k_ELeaderboardSortMethodDescending = 2 }
    public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNone = 0, k_ELeaderboardDisplayTypeNumeric = 1, k_ELeaderboardDisplayTypeTimeSeconds = 2, k_ELeaderboardDisplayTypeTimeMilliSeconds = 3 }
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodNone = 0, k_ELeaderboardUploadScoreMethodKeepBest = 1, k_ELeaderboardUploadScoreMethodForceUpdate = 2 }
    public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2, k_ELobbyTypeInvisible = 3 }
    public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterClose = 0, k_ELobbyDistanceFilterDefault = 1, k_ELobbyDistanceFilterFar = 2, k_ELobbyDistanceFilterWorldwide = 3 }
    /// <summary>
    /// Steam has more enter responses, such as not allowed or banned; only these three exist here.
    /// </summary>
    public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1, k_EChatRoomEnterResponseDoesntExist = 2, k_EChatRoomEnterResponseFull = 4 }
    /// <summary>
    /// Steam also flags disconnected, kicked and banned members; only entered and left are declared
    /// here.
    /// </summary>
    [Flags] public enum EChatMemberStateChange { k_EChatMemberStateChangeEntered = 1, k_EChatMemberStateChangeLeft = 2 }
    /// <summary>
    /// Steamworks.NET also has the reliable and no-delay send types; only the unreliable one,
    /// numbered 0 as there, exists here.
    /// </summary>
    public enum EP2PSend { k_EP2PSendUnreliable = 0 }
    [Flags] public enum EFriendFlags { k_EFriendFlagNone = 0, k_EFriendFlagBlocked = 1, k_EFriendFlagFriendshipRequested = 2, k_EFriendFlagImmediate = 4, k_EFriendFlagAll = 0xFFFF }

    [Serializable]
    public struct CSteamID : IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID();
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator ulong(CSteamID id) { return id.m_SteamID; }
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
        public bool Equals(CSteamID o) { return m_SteamID == o.m_SteamID; }
        public override bool Equals(object o) { return o is CSteamID && Equals((CSteamID)o); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    /// <summary>
    /// Steamworks.NET also converts an AppId_t back to uint explicitly; this stub only converts
    /// from uint to AppId_t.
    /// </summary>
    [Serializable]
    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
        public static bool operator ==(AppId_t a, AppId_t b) { return a.m_AppId == b.m_AppId; }
        public static bool operator !=(AppId_t a, AppId_t b) { return a.m_AppId != b.m_AppId; }
        public bool Equals(AppId_t o) { return m_AppId == o.m_AppId; }
        public override bool Equals(object o) { return o is AppId_t && Equals((AppId_t)o); }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t app) { m_GameID = app.m_AppId; }
        public static explicit operator ulong(CGameID id) { return id.m_GameID; }
        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t();
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
        public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall == b.m_SteamAPICall; }
        public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall != b.m_SteamAPICall; }
        public bool Equals(SteamAPICall_t o) { return m_SteamAPICall == o.m_SteamAPICall; }
        public override bool Equals(object o) { return o is SteamAPICall_t && Equals((SteamAPICall_t)o); }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
    }

    [Serializable]
    public struct SteamLeaderboard_t : IEquatable<SteamLeaderboard_t>
    {
        public ulong m_SteamLeaderboard;
        public SteamLeaderboard_t(ulong value) { m_SteamLeaderboard = value; }
        public static bool operator ==(SteamLeaderboard_t a, SteamLeaderboard_t b) { return a.m_SteamLeaderboard == b.m_SteamLeaderboard; }
        public static bool operator !=(SteamLeaderboard_t a, SteamLeaderboard_t b) { return a.m_SteamLeaderboard != b.m_SteamLeaderboard; }
        public bool Equals(SteamLeaderboard_t o) { return m_SteamLeaderboard == o.m_SteamLeaderboard; }
        public override bool Equals(object o) { return o is SteamLeaderboard_t && Equals((SteamLeaderboard_t)o); }
        public override int GetHashCode() { return m_SteamLeaderboard.GetHashCode(); }
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;
        public SteamLeaderboardEntries_t(ulong value) { m_SteamLeaderboardEntries = value; }
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
        public int m_cDetails;
    }

    /// <summary>
    /// These callback structs lack the k_iCallback constants and layout attributes that
    /// Steamworks.NET's callback structs carry.
    /// </summary>
    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
        public int m_nGlobalRankNew;
        public int m_nGlobalRankPrevious;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public bool m_bGroupAchievement;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_EChatRoomEnterResponse;
    }

    public struct LobbyMatchList_t
    {
        public uint m_nLobbiesMatching;
    }

    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDUserChanged;
        public ulong m_ulSteamIDMakingChange;
        public uint m_rgfChatMemberStateChange;
    }

    public struct P2PSessionRequest_t
    {
        public CSteamID m_steamIDRemote;
    }
}
