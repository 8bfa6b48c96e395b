// Stand-in for Steamworks.NET, not the library.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        class Entry { public CSteamID user; public int score; public int[] details; public long order; }

        class Board
        {
            public string name;
            public ELeaderboardSortMethod sort;
            public readonly List<Entry> entries = new List<Entry>();
            public void Rank()
            {
                int dir = sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? 1 : -1;
                entries.Sort((a, b) => a.score != b.score ? dir * a.score.CompareTo(b.score) : a.order.CompareTo(b.order));
            }
            public int RankOf(CSteamID u) { return entries.FindIndex(e => e.user == u) + 1; }
        }

        static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
        static readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
        static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        static readonly List<string> unstoredAchievements = new List<string>();
        static readonly List<Board> boards = new List<Board>();
        static readonly Dictionary<ulong, LeaderboardEntry_t[]> downloads = new Dictionary<ulong, LeaderboardEntry_t[]>();
        static readonly Dictionary<ulong, int[][]> downloadDetails = new Dictionary<ulong, int[][]>();
        static ulong nextDownload = 1;
        static long uploadOrder;

        internal static void Clear()
        {
            intStats.Clear(); floatStats.Clear(); achievements.Clear(); unstoredAchievements.Clear();
            boards.Clear(); downloads.Clear(); downloadDetails.Clear();
        }

        static ulong GameID { get { return (ulong)new CGameID(SteamAPI.appId); } }

        /// <summary>
        /// Steam fetches the user's stats from its servers and answers later; this stub posts
        /// UserStatsReceived_t with OK at once, and the stats live only in this process's memory
        /// until Clear empties them.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.initialized) return false;
            Dispatcher.Post(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamUser.local });
            return true;
        }

        /// <summary>
        /// Steam returns false for a stat name the app does not define; here any name succeeds once
        /// SteamAPI.initialized is set, reading 0 when it was never set.
        /// </summary>
        public static bool GetStat(string name, out int data) { intStats.TryGetValue(name, out data); return SteamAPI.initialized; }
        public static bool GetStat(string name, out float data) { floatStats.TryGetValue(name, out data); return SteamAPI.initialized; }
        public static bool SetStat(string name, int data) { if (!SteamAPI.initialized) return false; intStats[name] = data; return true; }
        public static bool SetStat(string name, float data) { if (!SteamAPI.initialized) return false; floatStats[name] = data; return true; }

        public static bool GetAchievement(string name, out bool achieved) { achievements.TryGetValue(name, out achieved); return SteamAPI.initialized; }

        /// <summary>
        /// Steam rejects an achievement name the app does not define; this stub accepts any name.
        /// </summary>
        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.initialized) return false;
            bool was;
            achievements.TryGetValue(name, out was);
            achievements[name] = true;
            if (!was && !unstoredAchievements.Contains(name)) unstoredAchievements.Add(name);
            return true;
        }

        // Display texts live in the app's Steam configuration, which is not here.
        public static string GetAchievementDisplayAttribute(string name, string key) { return string.Empty; }

        /// <summary>
        /// Nothing is sent anywhere: the stored callbacks are posted straight away, where Steam
        /// posts them only after its servers answer.
        /// </summary>
        public static bool StoreStats()
        {
            if (!SteamAPI.initialized) return false;
            Dispatcher.Post(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            foreach (string a in unstoredAchievements)
                Dispatcher.Post(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = a });
            unstoredAchievements.Clear();
            return true;
        }

        static Board BoardOf(SteamLeaderboard_t h)
        {
            ulong i = h.m_SteamLeaderboard;
            return i >= 1 && i <= (ulong)boards.Count ? boards[(int)i - 1] : null;
        }

        /// <summary>
        /// displayType is ignored here, while Steam keeps it with a board it creates.
        /// </summary>
        public static SteamAPICall_t FindOrCreateLeaderboard(string name, ELeaderboardSortMethod sortMethod, ELeaderboardDisplayType displayType)
        {
            if (!SteamAPI.initialized) return SteamAPICall_t.Invalid;
            int i = boards.FindIndex(b => b.name == name);
            if (i < 0) { boards.Add(new Board { name = name, sort = sortMethod }); i = boards.Count - 1; }
            return Dispatcher.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)i + 1), m_bLeaderboardFound = 1 });
        }

        public static int GetLeaderboardEntryCount(SteamLeaderboard_t h) { Board b = BoardOf(h); return b != null ? b.entries.Count : 0; }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t h, ELeaderboardUploadScoreMethod method, int score, int[] details, int cDetailsCount)
        {
            return Upload(h, SteamUser.local, method, score, details, cDetailsCount);
        }

        // Test-facing: another user's score, put through the same rules as the local upload.
        public static SteamAPICall_t UploadLeaderboardScoreFor(CSteamID user, SteamLeaderboard_t h, ELeaderboardUploadScoreMethod method, int score, params int[] details)
        {
            return Upload(h, user, method, score, details, details.Length);
        }

        static SteamAPICall_t Upload(SteamLeaderboard_t h, CSteamID user, ELeaderboardUploadScoreMethod method, int score, int[] details, int count)
        {
            Board b = BoardOf(h);
            if (!SteamAPI.initialized || b == null) return SteamAPICall_t.Invalid;
            int prevRank = b.RankOf(user);
            Entry e = b.entries.Find(x => x.user == user);
            bool better = e == null || (b.sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? score < e.score : score > e.score);
            bool change = method == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate || better;
            if (change) {
                if (e == null) b.entries.Add(e = new Entry { user = user });
                e.score = score;
                e.details = details == null ? new int[0] : details.AsSpan(0, Math.Min(Math.Max(count, 0), details.Length)).ToArray();
                e.order = uploadOrder++;
                b.Rank();
            }
            return Dispatcher.Call(new LeaderboardScoreUploaded_t {
                m_bSuccess = 1, m_hSteamLeaderboard = h, m_nScore = score, m_bScoreChanged = (byte)(change ? 1 : 0),
                m_nGlobalRankNew = b.RankOf(user), m_nGlobalRankPrevious = prevRank
            });
        }

        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t h, ELeaderboardDataRequest request, int nRangeStart, int nRangeEnd)
        {
            Board b = BoardOf(h);
            if (!SteamAPI.initialized || b == null) return SteamAPICall_t.Invalid;
            int first = 0, last = -1;
            switch (request) {
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                    first = Math.Max(nRangeStart, 1) - 1; last = nRangeEnd - 1;
                    break;
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                    int r = b.RankOf(SteamUser.local) - 1;
                    if (r >= 0) {
                        first = r + nRangeStart; last = r + nRangeEnd;
                        if (first < 0) { last -= first; first = 0; }
                        if (last >= b.entries.Count) { first = Math.Max(0, first - (last - b.entries.Count + 1)); }
                    }
                    break;
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends:
                    var ids = new List<CSteamID>();
                    foreach (Entry e in b.entries) if (e.user == SteamUser.local || SteamFriends.IsFriend(e.user)) ids.Add(e.user);
                    return Downloaded(h, b, ids);
            }
            var range = new List<CSteamID>();
            for (int i = Math.Max(first, 0); i <= last && i < b.entries.Count; i++) range.Add(b.entries[i].user);
            return Downloaded(h, b, range);
        }

        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t h, CSteamID[] users, int cUsers)
        {
            Board b = BoardOf(h);
            if (!SteamAPI.initialized || b == null) return SteamAPICall_t.Invalid;
            var ids = new List<CSteamID>();
            foreach (Entry e in b.entries) if (Array.IndexOf(users, e.user, 0, Math.Min(cUsers, users.Length)) >= 0) ids.Add(e.user);
            return Downloaded(h, b, ids);
        }

        static SteamAPICall_t Downloaded(SteamLeaderboard_t h, Board b, List<CSteamID> users)
        {
            var list = new LeaderboardEntry_t[users.Count];
            var det = new int[users.Count][];
            for (int i = 0; i < users.Count; i++) {
                int rank = b.RankOf(users[i]);
                Entry e = b.entries[rank - 1];
                list[i] = new LeaderboardEntry_t { m_steamIDUser = e.user, m_nGlobalRank = rank, m_nScore = e.score, m_cDetails = e.details.Length };
                det[i] = (int[])e.details.Clone();
            }
            ulong id = nextDownload++;
            downloads[id] = list;
            downloadDetails[id] = det;
            return Dispatcher.Call(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = h, m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(id), m_cEntryCount = list.Length });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hEntries, int index, out LeaderboardEntry_t entry, int[] pDetails, int cDetailsMax)
        {
            entry = default(LeaderboardEntry_t);
            LeaderboardEntry_t[] list;
            if (!downloads.TryGetValue(hEntries.m_SteamLeaderboardEntries, out list) || index < 0 || index >= list.Length) return false;
            entry = list[index];
            if (pDetails != null) {
                int[] d = downloadDetails[hEntries.m_SteamLeaderboardEntries][index];
                Array.Copy(d, pDetails, Math.Min(Math.Min(cDetailsMax, pDetails.Length), d.Length));
            }
            return true;
        }
    }
}
