// Stand-in for Steamworks.NET, not the library.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool initialized;
        internal static AppId_t appId;

        // A fresh client state for each host/test Reset; the user leaves the others of this machine when the process ends.
        static SteamAPI()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Shutdown();
            EngineHost.Resetting += () => {
                Shutdown();
                Dispatcher.Clear();
                SteamUserStats.Clear();
                SteamApps.Clear();
                SteamFriends.Clear();
            };
        }

        // One local user and no Steam client: Init succeeds; the app id comes from steam_appid.txt when present,
        // the user's id from the setting STEAM_ID (each peer on this machine its own), and the user can be reached
        // by the other users of this machine (SteamMatchmaking, SteamNetworking).
        public static bool Init()
        {
            if (!initialized) {
                uint id = 0;
                if (File.Exists("steam_appid.txt")) uint.TryParse(File.ReadAllText("steam_appid.txt").Trim(), out id);
                appId = new AppId_t(id);
                ulong user;
                SteamUser.local = new CSteamID(ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_ID"), out user) ? user : 76561197960265729ul);
                SteamNetworking.Open();
                initialized = true;
            }
            return true;
        }

        public static void Shutdown()
        {
            SteamMatchmaking.Clear();
            SteamNetworking.Close();
            initialized = false;
        }

        // Ownership cannot be confirmed without the client, so a relaunch through Steam is always asked for.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return true; }

        public static void RunCallbacks()
        {
            SteamNetworking.Pump();
            SteamMatchmaking.Poll();
            Dispatcher.Run();
        }
    }

    public static class SteamUser
    {
        internal static CSteamID local = new CSteamID(76561197960265729ul);
        public static CSteamID GetSteamID() { return local; }
        public static bool BLoggedOn() { return SteamAPI.initialized; }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return SteamAPI.appId; }
    }

    public static class SteamApps
    {
        static readonly HashSet<uint> installed = new HashSet<uint>();

        // Test-facing: nothing is installed unless a test says so.
        public static void SetInstalled(AppId_t app, bool value) { if (value) installed.Add(app.m_AppId); else installed.Remove(app.m_AppId); }

        internal static void Clear() { installed.Clear(); }

        public static bool BIsDlcInstalled(AppId_t appID) { return SteamAPI.initialized && installed.Contains(appID.m_AppId); }
        public static bool BIsAppInstalled(AppId_t appID) { return SteamAPI.initialized && installed.Contains(appID.m_AppId); }
    }

    public static class SteamFriends
    {
        public static string LocalPersonaName = "Player";
        static readonly Dictionary<ulong, string> names = new Dictionary<ulong, string>();
        static readonly List<CSteamID> friends = new List<CSteamID>();
        public static readonly List<string> OverlayRequests = new List<string>();

        // Test-facing: other users (and friends) that leaderboard entries can belong to.
        public static void AddUser(CSteamID id, string personaName, bool isFriend)
        {
            names[id.m_SteamID] = personaName;
            if (isFriend && !friends.Contains(id)) friends.Add(id);
        }

        internal static void Clear() { LocalPersonaName = "Player"; names.Clear(); friends.Clear(); OverlayRequests.Clear(); }

        internal static bool IsFriend(CSteamID id) { return friends.Contains(id); }

        public static string GetPersonaName() { return LocalPersonaName; }

        public static string GetFriendPersonaName(CSteamID id)
        {
            if (id == SteamUser.local) return LocalPersonaName;
            string n;
            return names.TryGetValue(id.m_SteamID, out n) ? n : "[unknown]";
        }

        public static bool RequestUserInformation(CSteamID id, bool bRequireNameOnly) { return false; }

        public static int GetFriendCount(EFriendFlags flags) { return (flags & EFriendFlags.k_EFriendFlagImmediate) != 0 ? friends.Count : 0; }
        public static CSteamID GetFriendByIndex(int index, EFriendFlags flags) { return index >= 0 && index < GetFriendCount(flags) ? friends[index] : CSteamID.Nil; }

        // No overlay without the client: the request is only noted.
        public static void ActivateGameOverlay(string dialog) { OverlayRequests.Add(dialog); }
        public static void ActivateGameOverlayToUser(string dialog, CSteamID id) { OverlayRequests.Add(dialog + ":" + id); }
        public static void ActivateGameOverlayInviteDialog(CSteamID lobby) { OverlayRequests.Add("invite:" + lobby); }
    }
}
