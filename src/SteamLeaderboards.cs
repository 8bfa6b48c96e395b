/*
 * Connects challenges to Steam leaderboards. Initialize starts the Steam API once and builds one
 * Leaderboard per challenge from GameInfoManager; the outer methods find a board by challenge key
 * and forward to it. Each Leaderboard starts resolving its Steam handle on construction: it
 * downloads the challenge's server file, reads the server date, computes the reset time, and asks
 * Steam to find or create a board named from key, duration and date. Calls made before the handle
 * arrives are stored, one per kind, and replayed when the lookup completes. Later calls go
 * straight to SteamUserStats and report back through CallResult callbacks.
 */
using System;
using Steamworks;
using UnityEngine;

public class SteamLeaderboards : Singleton<SteamLeaderboards>
{
    public enum RESET_RATE
    {
        Daily = 1,
        Weekly = 2,
        Yearly = 3
    }

    /// <summary>
    /// Captures the arguments of a download call so it can be replayed once the board handle is
    /// known.
    /// </summary>
    public class DownloadRequest
    {
        public ELeaderboardDataRequest requestType;
        public System.Action<LeaderboardScoresDownloaded_t> callback;
        public int startRange;
        public int endRange;

        public DownloadRequest(ELeaderboardDataRequest aRequestType, System.Action<LeaderboardScoresDownloaded_t> aCallback, int aStartRange, int aEndRange)
        {
            requestType = aRequestType;
            callback = aCallback;
            startRange = aStartRange;
            endRange = aEndRange;
        }
    }

    public class UploadRequest
    {
        public int score;
        public System.Action<LeaderboardScoreUploaded_t> callback;
        public int[] details;

        public UploadRequest(int aScore, System.Action<LeaderboardScoreUploaded_t> aCallback, int[] aDetails)
        {
            score = aScore;
            callback = aCallback;
            details = aDetails;
        }
    }

    [System.Serializable]
    public class Leaderboard
    {
        /// <summary>
        /// UTC time at which the current board period ends; it stays at its default for durations
        /// other than Daily and Weekly.
        /// </summary>
        private DateTime resetTime;

        private Challenge associatedChallenge;

        private CallResult<LeaderboardFindResult_t> leaderboardFound;
        private CallResult<LeaderboardScoresDownloaded_t> leaderboardScoresDownloaded;
        private System.Action<LeaderboardScoresDownloaded_t> downloadCompleteCallback;

        private CallResult<LeaderboardScoreUploaded_t> leaderboardScoreUploaded;
        private System.Action<LeaderboardScoreUploaded_t> uploadCompleteCallback;

        private SteamLeaderboard_t steamLeaderboard;

        /// <summary>
        /// Pending calls made before the handle arrived; each holds only the latest call of its
        /// kind, so an earlier pending one is replaced.
        /// </summary>
        private DownloadRequest cachedDownloadRequest;
        private UploadRequest cachedUploadRequest;
        private System.Action cachedUsersDownload;

        public Leaderboard(Challenge aAssociatedChallenge)
        {
            associatedChallenge = aAssociatedChallenge;
            FindLeaderboard();
        }

        public string Key
        {
            get
            {
                return associatedChallenge.Key;
            }
        }

        public DateTime ResetTime
        {
            get
            {
                return resetTime;
            }
        }

        public CallResult<LeaderboardFindResult_t> LeaderboardFound
        {
            get
            {
                return leaderboardFound;
            }
        }

        public SteamLeaderboard_t SteamLeaderboard
        {
            get
            {
                return steamLeaderboard;
            }
        }

        private void DownloadEntries(DownloadRequest aDownloadRequest)
        {
            DownloadEntries(aDownloadRequest.requestType, aDownloadRequest.callback, aDownloadRequest.startRange, aDownloadRequest.endRange);
        }

        /// <summary>
        /// Requests rows aStartRange to aEndRange, 0 to 5 by default. A default handle means the
        /// lookup has not finished, so the request is stored and a new lookup is started; otherwise
        /// the download is issued and aCallback receives the result.
        /// </summary>
        public void DownloadEntries(ELeaderboardDataRequest aRequestType, System.Action<LeaderboardScoresDownloaded_t> aCallback, int aStartRange = 0, int aEndRange = 5)
        {
            if (steamLeaderboard == default(SteamLeaderboard_t))
            {
                cachedDownloadRequest = new DownloadRequest(aRequestType, aCallback, aStartRange, aEndRange);
                FindLeaderboard();
            }
            else
            {
                // The callback lives in one field that OnDownloadComplete reads, so a later
                // download replaces the callback any unfinished earlier one would report to.
                downloadCompleteCallback = aCallback;
                leaderboardScoresDownloaded = new CallResult<LeaderboardScoresDownloaded_t>(OnDownloadComplete);
                leaderboardScoresDownloaded.Set(SteamUserStats.DownloadLeaderboardEntries(steamLeaderboard, aRequestType, aStartRange, aEndRange));
            }
        }

        /// <summary>
        /// bIOFailure is not checked; the callback receives the struct whether or not the request
        /// failed at the I/O level.
        /// </summary>
        private void OnDownloadComplete(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
        {
            if (downloadCompleteCallback != null)
            {
                downloadCompleteCallback(pCallback);
            }
        }

        /// <summary>
        /// With no IDs given, only the current Steam user's entry is requested.
        /// </summary>
        public void DownloadedEntriesForUsers(System.Action<LeaderboardScoresDownloaded_t> aCallback, params CSteamID[] aSteamIDs)
        {
            if(aSteamIDs.Length == 0)
            {
                aSteamIDs = new CSteamID[] { SteamUser.GetSteamID() };
            }
            if (steamLeaderboard == default(SteamLeaderboard_t))
            {
                CSteamID[] ids = aSteamIDs;
                // Deferred as a closure over the resolved ID array, so the replay uses the same
                // users.
                cachedUsersDownload = () => DownloadedEntriesForUsers(aCallback, ids);
                FindLeaderboard();
                return;
            }
            downloadCompleteCallback = aCallback;
            leaderboardScoresDownloaded = new CallResult<LeaderboardScoresDownloaded_t>(OnDownloadComplete);
            leaderboardScoresDownloaded.Set(SteamUserStats.DownloadLeaderboardEntriesForUsers(steamLeaderboard, aSteamIDs, aSteamIDs.Length));
        }

        private void UploadScore(UploadRequest aUploadRequest)
        {
            UploadScore(aUploadRequest.score, aUploadRequest.callback, aUploadRequest.details);
        }

        /// <summary>
        /// Uploads with the keep-best method, so Steam keeps the stored score when aScore is not
        /// better under the board's sort method. Omitted details arrive as an empty params array,
        /// and 0 detail values are sent.
        /// </summary>
        public void UploadScore(int aScore, System.Action<LeaderboardScoreUploaded_t> aCallback = null, params int[] aDetails)
        {
            if (steamLeaderboard == default(SteamLeaderboard_t))
            {
                cachedUploadRequest = new UploadRequest(aScore, aCallback, aDetails);
                FindLeaderboard();
            }
            else
            {
                uploadCompleteCallback = aCallback;
                leaderboardScoreUploaded = new CallResult<LeaderboardScoreUploaded_t>(OnUploadComplete);
                leaderboardScoreUploaded.Set(SteamUserStats.UploadLeaderboardScore(steamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, aScore, aDetails, aDetails.Length));
            }
        }

        private void OnUploadComplete(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
        {
            if (uploadCompleteCallback != null)
            {
                uploadCompleteCallback(pCallback);
            }
        }

        /// <summary>
        /// Starts the asynchronous lookup; the result flows through FinishFindingLeaderboard into
        /// OnLeaderboardFound. Each call starts a new download, even while an earlier lookup is
        /// still pending.
        /// </summary>
        public void FindLeaderboard()
        {
            if (associatedChallenge != null)
            {
                Singleton<GameInfoManager>.Instance.Download(associatedChallenge.ServerPath, FinishFindingLeaderboard);
            }
            else
            {
                Debug.LogWarning("[SteamLeaderboards] Unable to find leaderboard: no associated challenge");
            }
        }

        private void FinishFindingLeaderboard(WWW aWebData)
        {
            if (aWebData.error == null)
            {
                // The second line of the server file must parse as a date; a file with fewer than
                // two lines, or an unparsable date, throws here.
                string[] data = aWebData.text.Split('\n');

                DateTime serverTime = DateTime.Parse(data[1]);
                SetResetTime(serverTime);

                // Daily and Weekly keys get no duration text; any other key gets the duration enum
                // name. For example, key Speed with a Weekly duration gives SpeedWeeklyChallenge,
                // a space, and the server date as yyyy/MM/dd.
                string durationString = (associatedChallenge.Key != "Daily" && associatedChallenge.Key != "Weekly")
                    ? associatedChallenge.Duration.ToString()
                    : string.Empty;

                leaderboardFound = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFound);
                leaderboardFound.Set(SteamUserStats.FindOrCreateLeaderboard(associatedChallenge.Key + durationString + "Challenge " + serverTime.ToString("yyyy/MM/dd"), associatedChallenge.SortMethod, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));
            }
            else
            {
                Debug.LogWarning("[SteamLeaderboards] Failed to find leaderboard for key: " + associatedChallenge.Key);
            }
        }

        /// <summary>
        /// Stores the handle, then replays any pending download, upload and user download in that
        /// order, clearing each one.
        /// </summary>
        private void OnLeaderboardFound(LeaderboardFindResult_t pCallback, bool bIOFailure)
        {
            steamLeaderboard = pCallback.m_hSteamLeaderboard;

            if (cachedDownloadRequest != null)
            {
                DownloadEntries(cachedDownloadRequest);
                cachedDownloadRequest = null;
            }
            if (cachedUploadRequest != null)
            {
                UploadScore(cachedUploadRequest);
                cachedUploadRequest = null;
            }
            if (cachedUsersDownload != null)
            {
                cachedUsersDownload();
                cachedUsersDownload = null;
            }
        }

        /// <summary>
        /// Daily periods end one day after aStartTime and weekly periods seven days after, both in
        /// UTC; other durations leave resetTime as it was.
        /// </summary>
        private void SetResetTime(DateTime aStartTime)
        {
            switch (associatedChallenge.Duration)
            {
                case Challenge.DURATION.Daily:
                    resetTime = aStartTime.ToUniversalTime().AddDays(1);
                    break;
                case Challenge.DURATION.Weekly:
                    resetTime = aStartTime.ToUniversalTime().AddDays(7);
                    break;
            }
        }

        /// <summary>
        /// Restarts the period from the local current time rather than the server date used at
        /// lookup.
        /// </summary>
        public void RecalculateTime()
        {
            SetResetTime(System.DateTime.Now);
        }
    }

    private bool initialized;

    private Leaderboard[] leaderboards;

    /// <summary>
    /// Setup runs only after SteamAPI.Init succeeds. After a failure, initialized stays false so a
    /// later call tries again, and leaderboards stays null until then.
    /// </summary>
    public void Initialize()
    {
        if (!initialized)
        {
            bool success =  SteamAPI.Init();
            if (success)
            {
                initialized = true;
                leaderboards = new Leaderboard[Singleton<GameInfoManager>.Instance.Challenges.Length];

                for (int i = 0; i < Singleton<GameInfoManager>.Instance.Challenges.Length; i++)
                {
                    leaderboards[i] = new Leaderboard(Singleton<GameInfoManager>.Instance.Challenges[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns the board whose key matches the challenge's key, or null when none does; a
    /// successful Initialize is required first.
    /// </summary>
    public Leaderboard GetLeaderboard(Challenge aChallenge)
    {
        return Array.Find(leaderboards, (l) => l.Key == aChallenge.Key);
    }

    /// <summary>
    /// Assumes a matching board exists; the count is read from the stored handle, which is default
    /// until the lookup finishes.
    /// </summary>
    public int GetLeaderboardEntryCount(Challenge aChallenge)
    {
        Leaderboard leaderboard = Array.Find(leaderboards, (l) => l.Key == aChallenge.Key);

        return SteamUserStats.GetLeaderboardEntryCount(leaderboard.SteamLeaderboard);
    }

    /// <summary>
    /// Passing no IDs makes the board download only the current user's entry.
    /// </summary>
    public void CheckIfUserIsInLeaderboard(Challenge aChallenge, System.Action<LeaderboardScoresDownloaded_t> aCallback)
    {
        Leaderboard leaderboard = Array.Find(leaderboards, (l) => l.Key == aChallenge.Key);
        leaderboard.DownloadedEntriesForUsers(aCallback);
    }

    public void DownloadScores(Challenge aChallenge, ELeaderboardDataRequest aRequestType, System.Action<LeaderboardScoresDownloaded_t> aCallback,  int aStartRange = 0, int aEndRange = 5)
    {
        Leaderboard leaderboard = Array.Find(leaderboards, (l) => l.Key == aChallenge.Key);
        if(leaderboard != null)
        {
            leaderboard.DownloadEntries(aRequestType, aCallback, aStartRange, aEndRange);
        }
        else
        {
            Debug.LogError(string.Format("[{0}] leaderboard not found. Stopping score download", aChallenge.Key));
        }
    }

    public void UploadScore(Challenge aChallenge, UploadRequest aUploadRequest)
    {
        UploadScore(aChallenge, aUploadRequest.score, aUploadRequest.callback, aUploadRequest.details);
    }

    public void UploadScore(Challenge aChallenge, int aScore, System.Action<LeaderboardScoreUploaded_t> aCallback = null, params int[] aDetails)
    {
        Leaderboard leaderboard = Array.Find(leaderboards, (l) => l.Key == aChallenge.Key);
        if(leaderboard != null)
        {
            leaderboard.UploadScore(aScore, aCallback, aDetails);
        }
        else
        {
            Debug.LogError(string.Format("[{0}] leaderboard not found. Stopping score commit", aChallenge.Key));
        }
    }
}
