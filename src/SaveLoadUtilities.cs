using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save files as JSON under Application.persistentDataPath: settings.json, stats.json and one
/// file per profile in the Profiles folder. The permanent profiles on disk are kept in profiles.
/// </summary>
public static class SaveLoadUtilities
{
	public delegate void ProfilesUpdate(ProfileData aProfileData);
	public static event ProfilesUpdate onProfilesUpdate;

	public static Dictionary<string, ProfileData> profiles = new Dictionary<string, ProfileData>();

	private const string Extension = ".json";

	private static string ProfileFolder
	{
		get { return Path.Combine(Application.persistentDataPath, "Profiles"); }
	}

	private static string GetPath(string aName, DATA_TYPE aDataType)
	{
		if (aDataType != DATA_TYPE.profile)
			return Path.Combine(Application.persistentDataPath, aDataType + Extension);

		// Names come from player input, so characters that would leave the folder are replaced.
		foreach (char c in Path.GetInvalidFileNameChars())
			aName = aName.Replace(c, '_');
		return Path.Combine(ProfileFolder, aName + Extension);
	}

	private static void Write(string aPath, string aJson)
	{
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(aPath));
			File.WriteAllText(aPath, aJson);
		}
		catch (Exception e)
		{
			Debug.LogError("Could not write " + aPath + ": " + e.Message);
		}
	}

	/// <summary>
	/// Returns the file's JSON, or an empty string when there is none. For profiles it reloads
	/// the profiles dictionary and returns every profile file's JSON, one per line.
	/// </summary>
	public static string LoadData(DATA_TYPE aDataType)
	{
		if (aDataType != DATA_TYPE.profile)
		{
			string path = GetPath(null, aDataType);
			return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
		}

		profiles.Clear();
		List<string> texts = new List<string>();
		if (Directory.Exists(ProfileFolder))
		{
			foreach (string file in Directory.GetFiles(ProfileFolder, "*" + Extension))
			{
				string json = File.ReadAllText(file);
				ProfileData profile = ReadProfile(json);
				// Guest and challenge files are only kept while their player is in the game.
				if (profile != null && profile.Type == PROFILE_TYPE.permanent && !string.IsNullOrEmpty(profile.name))
				{
					profiles[profile.name] = profile;
					texts.Add(json);
				}
			}
		}
		return string.Join("\n", texts.ToArray());
	}

	private static ProfileData ReadProfile(string aJson)
	{
		try
		{
			return JsonUtility.FromJson<ProfileData>(aJson);
		}
		catch (Exception e)
		{
			Debug.LogError("Could not read profile: " + e.Message);
			return null;
		}
	}

	public static void WriteData(SaveData aData, DATA_TYPE aDataType)
	{
		Write(GetPath(null, aDataType), JsonUtility.ToJson(aData));
	}

	public static void SaveProfile(ProfileData aProfile)
	{
		if (aProfile == null || string.IsNullOrEmpty(aProfile.name))
			return;

		Write(GetPath(aProfile.name, DATA_TYPE.profile), JsonUtility.ToJson(aProfile));
		if (aProfile.Type == PROFILE_TYPE.permanent)
			profiles[aProfile.name] = aProfile;
	}

	/// <summary>
	/// A fresh copy read from the profile's file, or null when it has none.
	/// </summary>
	public static ProfileData LoadProfile(string aName)
	{
		if (!DoesFileExist(aName, DATA_TYPE.profile))
			return null;

		return ReadProfile(File.ReadAllText(GetPath(aName, DATA_TYPE.profile)));
	}

	public static void DeleteProfile(string aName)
	{
		if (DoesFileExist(aName, DATA_TYPE.profile))
			File.Delete(GetPath(aName, DATA_TYPE.profile));
		profiles.Remove(aName);
	}

	public static bool DoesFileExist(string aName, DATA_TYPE aDataType)
	{
		if (aDataType == DATA_TYPE.profile && string.IsNullOrEmpty(aName))
			return false;

		return File.Exists(GetPath(aName, aDataType));
	}

	/// <summary>
	/// True when the name, with trailing spaces trimmed as it will be saved, is empty, would be
	/// taken for a guest ("Guest" names are left out of the profile list), is "New Profile" or
	/// already names a profile, ignoring case.
	/// </summary>
	public static bool CheckForDuplicate(string aName, DATA_TYPE aDataType)
	{
		string name = (aName ?? string.Empty).TrimEnd();
		if (aDataType != DATA_TYPE.profile)
			return DoesFileExist(name, aDataType);

		if (name.Length == 0 || name.Contains("Guest") || name == "New Profile")
			return true;

		foreach (string profileName in profiles.Keys)
		{
			if (string.Equals(profileName, name, StringComparison.OrdinalIgnoreCase))
				return true;
		}
		return DoesFileExist(name, aDataType);
	}

	/// <summary>
	/// Stores the profile's current data under its name and tells the open profile lists.
	/// </summary>
	public static void UpdateProfiles(ProfileData aProfile)
	{
		if (aProfile.Type == PROFILE_TYPE.permanent)
			profiles[aProfile.name] = aProfile;

		if (onProfilesUpdate != null)
			onProfilesUpdate(aProfile);
	}
}
