/*
 * Describes one Steam leaderboard challenge: its key, server path, duration, sort order, ranking
 * method and type come from serialized settings. Its seed and date are set at runtime through
 * Update.
 */
using System;
using Steamworks;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class Challenge {
	public enum DURATION {
		Daily,
		Weekly
	}
	public enum RANK_METHOD
	{
		Score,
		Speed,
		Depth,
	}
	/// <summary>
	/// Each value is a separate bit, so values can be combined or tested with bitwise operators.
	/// </summary>
	public enum TYPE {
		Starter = 1,
		Speedrun = 2,
		Hardcore = 4,
		Endless = 8,
		Dark = 16
	}

	[SerializeField]
	private string key;

	[SerializeField] 
	private string serverPath;

	[SerializeField] 
	private DURATION duration;

	[SerializeField]
	private bool requiresSeed = true;
	[SerializeField]
	private bool uploadOnFailure = true;
	/// <summary>
	/// Sorts descending by default, so higher values rank first unless this is changed.
	/// </summary>
	[SerializeField]
	private ELeaderboardSortMethod sortMethod = ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending;
	[SerializeField]
	private RANK_METHOD rankMethod;
	[SerializeField]
	private TYPE type;

	private int seed;
	private DateTime date;

	public string Key{
		get{ return key; }
	}
	public string ServerPath {
		get { return serverPath;  }
	}
	public DURATION Duration {
		get { return duration; }
	}

	public bool UploadOnFailure {
		get { return uploadOnFailure; }
	}

	public ELeaderboardSortMethod SortMethod {
		get { return sortMethod; }
	}

	public RANK_METHOD RankMethod {
		get { return rankMethod; }
	}

	public TYPE Type {
		get { return type; }
	}

	public int Seed {
		get { return seed; }
	}

	public DateTime Date {
		get { return date; }
	}

	public bool RequiresSeed {
		get { return requiresSeed; }
	}

	public void Update(int aSeed, DateTime aDate) {
		// The seed is only replaced when the date changes, so later calls with the same date keep
		// the first seed. A new instance starts at the default DateTime, so the first real date
		// always sets it.
		if (date != aDate) {
			seed = aSeed;
			date = aDate;
		}
	}
}
