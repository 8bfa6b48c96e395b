/*
 * Singleton that starts the Steam API once, sets up stats and leaderboards, and records whether
 * Steam reports each configured app or DLC as installed. Initialize fills a map keyed by app ID,
 * which IsInstalled then queries. Before Initialize has run, every query returns false.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;

public class SteamGameManager : Singleton<SteamGameManager> 
{
#region Fields

	[Tooltip("Applications + DLC")]
	[SerializeField]
	SteamApp[] apps;

	private bool initialized = false;

	private Dictionary<uint, SteamApp> appsMap = new Dictionary<uint, SteamApp>();

#endregion
#region Functions

	public void Initialize()
	{
		if(!initialized)
		{
			var success = SteamAPI.Init();
			SteamStats.Instance.Initialize();
			Singleton<SteamLeaderboards>.Instance.Initialize();
			// The flag is set even when SteamAPI.Init fails, so later calls never retry.
			initialized = true;
			foreach(var app in apps)
			{
				// On a failed init, apps are still mapped but keep IsInstalled false.
				if(success)
				{
					if(app.IsDLC) CheckDLC(app);
					else CheckApp(app);
				}
				// A repeated ID overwrites the earlier entry, so the last app listed wins.
				appsMap[app.ID] = app;
			}
		}
	}

	void CheckDLC(SteamApp aSteamApp)
	{
		aSteamApp.IsInstalled = SteamApps.BIsDlcInstalled(new AppId_t(aSteamApp.ID));
	}

	void CheckApp(SteamApp aSteamApp)
	{
		aSteamApp.IsInstalled = SteamApps.BIsAppInstalled(new AppId_t(aSteamApp.ID));
	}
	
	public bool IsInstalled(uint aID)
	{
		return (appsMap.ContainsKey(aID) && appsMap[aID].IsInstalled);
	}

#endregion
#region SteamApp

	[System.Serializable]
	class SteamApp
	{
		[SerializeField]
		string name = string.Empty;
		[SerializeField]
		uint id = 0;
		[SerializeField]
		bool isDLC = false;

		bool isInstalled = false;

		public string Name { get { return name; } }
		public uint ID { get { return id; } }
		public bool IsDLC { get { return isDLC; } }
		public bool IsInstalled { get { return isInstalled; } set { isInstalled = value; } }
	} 
#endregion
}
