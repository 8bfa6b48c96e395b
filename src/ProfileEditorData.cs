using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared data of the profile editor states (Idle, Select, Create) on this object: the player
/// choosing a profile, the equipment catalogue new profiles are built from, and the callbacks run
/// when editing ends.
/// </summary>
public class ProfileEditorData : MonoBehaviour
{
	[SerializeField]
	private string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 ";

	private PlayerDescription playerDescription;
	private WeaponSupplier weaponSupplier;
	private UtilitySupplier utilitySupplier;
	private LoadoutUIController loadoutUI;
	private StateMachine stateMachine;
	private Action finishedCallback;
	private Action quitCallback;
	private bool isEditting;
	private bool isNewProfile;

	public PlayerDescription PlayerDescription { get { return playerDescription; } }
	public LoadoutUIController LoadoutUI { get { return loadoutUI; } }
	public string Characters { get { return characters; } }
	public bool IsEditting { get { return isEditting; } }
	public bool IsNewProfile { get { return isNewProfile; } set { isNewProfile = value; } }

	public void Initialize(PlayerDescription aPlayerDescription, WeaponSupplier aWeaponSupplier, UtilitySupplier aUtilitySupplier)
	{
		playerDescription = aPlayerDescription;
		weaponSupplier = aWeaponSupplier;
		utilitySupplier = aUtilitySupplier;
		stateMachine = GetComponent<StateMachine>();
	}

	/// <summary>
	/// Opens the profile list. aFinished runs when a profile was chosen or created, aQuit when the
	/// player backed out. aLoadoutUI is set in the loadout and aMainMenuSharedData in the main menu.
	/// </summary>
	public void StartEditting(Action aFinished, Action aQuit, LoadoutUIController aLoadoutUI, MainMenuSharedData aMainMenuSharedData)
	{
		finishedCallback = aFinished;
		quitCallback = aQuit;
		loadoutUI = aLoadoutUI;
		isEditting = true;
		isNewProfile = false;

		stateMachine.ReceiveMessage("Open");
	}

	public void FinishEditting(bool aIsQuitting)
	{
		if (!isEditting)
			return;

		isEditting = false;
		stateMachine.ReceiveMessage("Close");

		Action callback = aIsQuitting ? quitCallback : finishedCallback;
		if (callback != null)
			callback();
	}

	/// <summary>
	/// A new profile owning the catalogue's default equipment, with the first default item of each
	/// type active.
	/// </summary>
	public ProfileData BuildInitialProfile(string aName, PROFILE_TYPE aProfileType)
	{
		ProfileData profile = new ProfileData(aName);
		profile.Type = aProfileType;
		AddCatalogue(profile);

		List<EquipmentData> catalogue = Catalogue;
		foreach (EQUIPMENT_TYPE equipmentType in Enum.GetValues(typeof(EQUIPMENT_TYPE)))
		{
			EquipmentData data = catalogue.Find(e => e.equipmentType == equipmentType && e.DefaultUnlock);
			if (data != null)
				profile.UpdateActiveEquipmentData(data);
		}
		return profile;
	}

	/// <summary>
	/// "Guest" is always free; any other profile is free while no player uses it.
	/// </summary>
	public bool IsProfileNotSelected(string aProfileName)
	{
		return aProfileName == "Guest" || !Singleton<GameInfoManager>.Instance.IsProfileActive(aProfileName);
	}

	/// <summary>
	/// Gives the player a new numbered guest profile, or the saved profile of that name (a new one
	/// if its file is gone), and tells the other profile lists it is taken.
	/// </summary>
	public void LoadProfileData(string aProfileName, PROFILE_TYPE aProfileType)
	{
		ProfileData profile;
		if (aProfileType == PROFILE_TYPE.permanent)
		{
			profile = SaveLoadUtilities.LoadProfile(aProfileName);
			if (profile == null)
				profile = BuildInitialProfile(aProfileName, aProfileType);
			else
				AddCatalogue(profile);
		}
		else
		{
			int guestNumber = 1;
			while (Singleton<GameInfoManager>.Instance.IsProfileActive(aProfileName + " " + guestNumber))
				guestNumber++;

			profile = BuildInitialProfile(aProfileName + " " + guestNumber, aProfileType);
			profile.GuestNumber = guestNumber;
		}

		playerDescription.Profile = profile;
		SaveLoadUtilities.UpdateProfiles(profile);
	}

	private List<EquipmentData> Catalogue
	{
		get
		{
			List<EquipmentData> catalogue = new List<EquipmentData>();
			if (weaponSupplier != null)
				catalogue.AddRange(weaponSupplier.equipmentData);
			if (utilitySupplier != null)
				catalogue.AddRange(utilitySupplier.equipmentData);
			return catalogue;
		}
	}

	/// <summary>
	/// Adds entries for catalogue equipment the profile does not know yet.
	/// </summary>
	private void AddCatalogue(ProfileData aProfile)
	{
		Catalogue.ForEach(e => aProfile.FindOrAddEquipment(e));
	}
}
