/*
 * Runs one player's store and customization panel. Initialize binds the suppliers and callbacks,
 * wraps each dialog in a Menu, and copies the suppliers' equipment entries. Assigning
 * PlayerDescription then syncs those copies, the icon, the palette and the input prompt glyphs
 * from the player's profile. Purchases take Goo from the profile, write back to it and, in the
 * Hive scene, swap the live weapon, bomb or utility on the player's managers. ShowMenu records the
 * current mode, which DisableCurrentMenu, UnlockMenu and button coloring later use. Initialize
 * must run before PlayerDescription is assigned, because the setter walks allEquipmentData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OmniUIController : BaseUIController
{
	public float inputDelay = 0.5f;

	/// <summary>
	/// Initialize matches these by GameObject name: "Store" maps to the equipment mode and
	/// "Customization" to the customization mode.
	/// </summary>
	public GameObject[] dialogs;
	public Image background;

	public Image banner;
	public Image icon;
	public Animator iconAnimator;

	public Text profileNameField;
	public Text bankTextField;

	/// <summary>
	/// Prompt widgets that get the bound controller's glyph, or are hidden for a remote online
	/// player, when PlayerDescription is assigned.
	/// </summary>
	[SerializeField]
	private PromptContainer[] inputPrompts;

	[HideInInspector]
	public bool equipmentLoaded;
	[HideInInspector]
	public float currentInputDelay;
	[HideInInspector]
	public int openedSection;

	/// <summary>
	/// Weapon entries followed by utility entries, each built with new EquipmentData from a
	/// supplier entry. The PlayerDescription setter writes each profile's purchase and unlock flags
	/// into these entries.
	/// </summary>
	private List<EquipmentData> allEquipmentData;

	/// <summary>
	/// Looked up on the player object the first time a description with a Player is assigned. Later
	/// assignments keep the first one. It supplies discounts, and LoadStoreInfo drains its goo.
	/// </summary>
	private GooManager gooManager;

	private WeaponSupplier weaponSupplier;
	private UtilitySupplier utilitySupplier;
	private SkinSupplier skinSupplier;

	private PlayerDescription playerDescription;

	private Animator bannerAnimator;

	/// <summary>
	/// One Menu per dialog, in the same order as dialogs. It is null until Initialize runs, which
	/// is why several methods test it first.
	/// </summary>
	private Menu[] menus;
	/// <summary>
	/// The last mode given to ShowMenu.
	/// </summary>
	private MODE_TYPE currentModeType;

	/// <summary>
	/// Makes Initialize act only once.
	/// </summary>
	private bool initialized;
	private bool voted;

	private System.Action returnCallback;
	private System.Action finishedCallback;


	#region properties

	public PlayerDescription PlayerDescription
	{
		get { return playerDescription; }
		set
		{
			// The value and its Profile must be non-null, since this log line reads Profile.Goo
			// before anything else runs.
			Debug.Log("Setting Player Description : " + value.Profile.Goo);
			playerDescription = value;

			if (playerDescription.Player != null && gooManager == null)
			{
				gooManager = playerDescription.Player.GetComponent<GooManager>();
			}

			// With no skin supplier, the description keeps whatever icon and palette it already
			// held.
			if (skinSupplier != null)
			{
				PlayerPalette pcSkin = null;
				Sprite icon = null;
				skinSupplier.GetProfileCustomizations(playerDescription.Profile, out icon, out pcSkin);

				playerDescription.icon = icon;
				playerDescription.palette = pcSkin;
			}

			// For each copied entry the profile knows, a level counts as purchased when the
			// profile's level is at least that level. For example, profile Level 2 against levels
			// 1, 2, 3 gives true, true, false. Entries the profile lacks keep their earlier flags.
			foreach (EquipmentData tData in allEquipmentData)
			{
				ProfileEquipmentData tProfileEquipmentData = playerDescription.Profile.FindEquipment(tData.equipmentName);
				if (tProfileEquipmentData != null)
				{
					foreach (EquipmentLevelData tEquipmentLevelData in tData.equipmentLevelData)
					{
						tEquipmentLevelData.purchased = tProfileEquipmentData.Level >= tEquipmentLevelData.level;
					}

					tData.unlocked = tProfileEquipmentData.Unlocked;
				}
			}

			foreach (PromptContainer tPrompt in inputPrompts)
			{
				// Prompts stay visible offline, for a local slot, or in the Loadout scene. The
				// glyph comes from the first element map bound to the prompt's action, looked up
				// by device GUID and element name. When nothing is bound, the sprite is left
				// unchanged.
				if (!draterex.Status.isOnline || draterex.Slot.isLocal(playerDescription.playerNumber) || 
					UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Loadout")
				{
					Rewired.ActionElementMap elementMap = playerDescription.InputDevice.source.controllers.maps.GetFirstElementMapWithAction(tPrompt.ActionKey, false);
                    if (elementMap != null)
                    {
                        Sprite tIcon = InputPromptManager.GetPromptSprite(playerDescription.InputDevice.deviceGUID, elementMap.elementIdentifierName);
                        tPrompt.Icon.sprite = tIcon;
                    }
                }
				//if device is online, but not the local one, hide the prompts
				else
				{
					tPrompt.gameObject.SetActive(false);
				}
			}

			// The palette must be set by this point, either from the skin supplier or already on
			// the description.
			ColorBackground(playerDescription.palette.primaryColor);
		}
	}

	public System.Action ReturnCallback
	{
		get { return returnCallback; }
		set { returnCallback = value; }
	}

	public System.Action FinishedCallback
	{
		get { return finishedCallback; }
		set { finishedCallback = value; }
	}

	public NetPlayer Input
	{
		get { return playerDescription.InputDevice; }
	}

	public int BankedGoo
	{
		get { return playerDescription.Profile.Goo; }
	}

	/// <summary>
	/// This does no bounds check; BuyEquipment tests the balance before calling it.
	/// </summary>
	public void SpendGoo(int aGooAmount)
	{
		playerDescription.Profile.Goo -= aGooAmount;
	}

	/// <summary>
	/// Uses the demo cost in a Demo build or a starter challenge, otherwise the normal cost. It
	/// then multiplies by the GooManager discount and rounds, so a cost of 333 at 0.9 gives 300. A
	/// PlayerDescription with a Player must already be assigned so that gooManager exists.
	/// </summary>
	public int GetPriceWithDiscount(EquipmentLevelData aEquipmentLevelData, DISCOUNT_TYPE aDiscountType)
	{
		int tPrice = ((Singleton<GameInfoManager>.Instance.BuildType == BUILD_TYPE.Demo) || Singleton<GameInfoManager>.Instance.IsStarterChallenge)
						? aEquipmentLevelData.demoCost
						: aEquipmentLevelData.cost;
		return Mathf.RoundToInt(tPrice * gooManager.GetDiscount(aDiscountType));
	}

	public WeaponSupplier WeaponSupplier
	{
		get { return weaponSupplier; }
	}

	public UtilitySupplier UtilitySupplier
	{
		get { return utilitySupplier; }
	}

	public SkinSupplier SkinSupplier
	{
		get { return skinSupplier; }
	}
	
	public bool HasVoted
	{
		get { return voted; }
		set { voted = value; }
	}

	public bool Initialized
	{
		get { return initialized; }
	}

	public List<EquipmentData> AllEquipmentData
	{
		get { return allEquipmentData; }
	}

	public PromptContainer[] InputPrompts
	{
		get { return inputPrompts; }
	}

	/// <summary>
	/// True when any menu dialog is active, and false before Initialize.
	/// </summary>
	public bool IsVisibile
	{
		get
		{
			if (menus != null)
			{
				foreach (Menu tMenu in menus)
				{
					if (tMenu.dialog.activeSelf)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	#endregion

	#region initialization

	/// <summary>
	/// Only the first call has any effect, and later calls are ignored whatever their arguments.
	/// Although the parameters default to null, both weapon and utility suppliers are read at the
	/// end. The skin supplier may stay null.
	/// </summary>
	public void Initialize(WeaponSupplier aWeaponSupplier = null, UtilitySupplier aUtilitySupplier = null, SkinSupplier aSkinSupplier = null, InitLevelSharedData aSharedData = null, System.Action aReturnCallback = null, System.Action aFinishedCallback = null)
	{
		if (!initialized)
		{
			initialized = true;

			weaponSupplier = aWeaponSupplier;
			utilitySupplier = aUtilitySupplier;
			skinSupplier = aSkinSupplier;

			returnCallback = aReturnCallback;
			finishedCallback = aFinishedCallback;

			menus = new Menu[dialogs.Length];
			for (int i = 0; i < dialogs.Length; i++)
			{
				switch (dialogs[i].name)
				{
				case "Store":
					menus[i] = new Menu(dialogs[i], MODE_TYPE.equipment);
					break;
				case "Customization":
					menus[i] = new Menu(dialogs[i], MODE_TYPE.customization);
					break;
				}
			}

			bannerAnimator = banner.GetComponent<Animator>();
			allEquipmentData = new List<EquipmentData>();
			// Iterates over a new list built from the supplier's data rather than the supplier's
			// collection itself.
			foreach (EquipmentData tData in new List<EquipmentData>(weaponSupplier.equipmentData))
			{
				allEquipmentData.Add(new EquipmentData(tData));
			}

			foreach (EquipmentData tData in new List<EquipmentData>(utilitySupplier.equipmentData))
			{
				allEquipmentData.Add(new EquipmentData(tData));
			}
		}
	}

	#endregion

	#region update information

	/// <summary>
	/// Tints the banner with the palette, when a description exists. It clears all three known
	/// triggers so none left queued fires after the requested one.
	/// </summary>
	public void DisplayBanner(string aTrigger = "Display")
	{
		if (playerDescription != null)
		{
			banner.color = playerDescription.palette.primaryColor;
		}

		bannerAnimator.ResetTrigger("Set");
		bannerAnimator.ResetTrigger("Display");
		bannerAnimator.ResetTrigger("Clear");

		bannerAnimator.SetTrigger(aTrigger);
	}

	/// <summary>
	/// Works like DisplayBanner, but sets the icon sprite instead of a tint.
	/// </summary>
	public void DisplayIcon(string aTrigger = "Display")
	{
		if (playerDescription != null)
		{
			icon.sprite = playerDescription.icon;
		}

		iconAnimator.ResetTrigger("Set");
		iconAnimator.ResetTrigger("Display");
		iconAnimator.ResetTrigger("Clear");

		iconAnimator.SetTrigger(aTrigger);
	}

	#endregion

	#region save/load

	/// <summary>
	/// Moves collected goo into the profile bank and zeroes the manager, so a second call adds
	/// nothing. For example, bank 100 and manager 40 become 140 and 0.
	/// </summary>
	public void LoadStoreInfo()
	{
		if (playerDescription.Profile != null)
		{
			playerDescription.Profile.Goo += gooManager.goo;
			gooManager.goo = 0;
		}
	}

	/// <summary>
	/// Saving goes through GameInfoManager only when a profile is present.
	/// </summary>
	public void SaveStoreInfo()
	{
		if (playerDescription.Profile != null)
		{
			Singleton<GameInfoManager>.Instance.SavePlayerProfile(playerDescription);
		}
	}

	public void RefillGrenadeAmmo()
	{
		playerDescription.PlayerSharedData.WeaponManager.FillAmmo();
	}

	public void RefreshCooldowns()
	{
		playerDescription.PlayerSharedData.UtilityManager.SetCooldownToMax();
	}

	#endregion

	#region equipment and customization

	/// <summary>
	/// Returns false with no sound when the level is already purchased, and false with the locked
	/// sound when funds fall short. For example, bank 120 at cost 100 leaves 20 and returns true,
	/// while bank 90 returns false.
	/// </summary>
	public bool BuyEquipment(EquipmentData aEquipmentData, EquipmentLevelData aEquipmentLevelData, int aCost)
	{
		if (!aEquipmentLevelData.purchased)
		{
			if (BankedGoo >= aCost)
			{
				SpendGoo(aCost);

				AudioController.PlayOneShot("event:/UI/BTN_Equip", transform.position);

				// The profile is updated before the unlocked and purchased flags on the entry are
				// set.
				playerDescription.Profile.UpdateEquipmentData(aEquipmentData);

				aEquipmentData.unlocked = true;
				aEquipmentLevelData.purchased = true;

				// A weapon is switched at the bought level; bombs and utilities carry no level.
				switch (aEquipmentData.equipmentType)
				{
				case EQUIPMENT_TYPE.weapon:
					SwitchWeapon(aEquipmentData, aEquipmentLevelData.level);
					break;
				case EQUIPMENT_TYPE.bomb:
					SwitchBomb(aEquipmentData);
					break;
				case EQUIPMENT_TYPE.utility:
					SwitchUtility(aEquipmentData);
					break;
				}


				return true;
			}
			else
			{
				AudioController.PlayOneShot("event:/UI/BTN_Locked", transform.position);
			}
		}

		return false;
	}

	/// <summary>
	/// Records the item as active in the profile, updates stats, then swaps the live item. The stat
	/// name built with true is set to 1, and the name built with false is incremented only when
	/// aUpdateEquipStat is set.
	/// </summary>
	public void SetEquipment(EquipmentData aEquipmentData, bool aUpdateEquipStat = false)
	{
		playerDescription.Profile.UpdateActiveEquipmentData(aEquipmentData);

		switch (aEquipmentData.equipmentType)
		{
		case EQUIPMENT_TYPE.weapon:
			int level = 0;
			// Takes the level of the last purchased entry in array order. Purchased flags true,
			// true, false over levels 1, 2, 3 give 2, and none purchased gives 0.
			for (int i = 0; i < aEquipmentData.equipmentLevelData.Length; i++)
			{
				if (aEquipmentData.equipmentLevelData[i].purchased)
				{
					level = aEquipmentData.equipmentLevelData[i].level;
				}
			}

			SteamStats.Instance.SetStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.rifle, aEquipmentData.statKey, true, level), 1);

			if (aUpdateEquipStat)
			{
				SteamStats.Instance.IncrementStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.rifle, aEquipmentData.statKey, false, level), 1);
			}
			else
			{
				// Without aUpdateEquipStat, weapons run the unlock list check only at level 1,
				// while bombs and utilities always run it.
				if (level == 1)
				{
					var unlockStat = SteamStats.GetStatName(SteamStats.STAT_TYPE.rifle, aEquipmentData.statKey, true, level);

					SteamAchievements.Instance.globalStats.ListCheck(unlockStat, SteamAchievements.Instance.globalStats.unlockableRifles);
				}
			}

			SwitchWeapon(aEquipmentData, level);
			break;
		case EQUIPMENT_TYPE.bomb:
			SteamStats.Instance.SetStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.grenade, aEquipmentData.statKey, true, 0), 1);

			if (aUpdateEquipStat)
			{
				SteamStats.Instance.IncrementStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.grenade, aEquipmentData.statKey, false, 0), 1);
			}
			else
			{
				var unlockStat = SteamStats.GetStatName(SteamStats.STAT_TYPE.grenade, aEquipmentData.statKey, true, 0);

				SteamAchievements.Instance.globalStats.ListCheck(unlockStat, SteamAchievements.Instance.globalStats.unlockableGrenades);
			}

			SwitchBomb(aEquipmentData);
			break;
		case EQUIPMENT_TYPE.utility:
			SteamStats.Instance.SetStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.utility, aEquipmentData.statKey, true, 0), 1);

			if (aUpdateEquipStat)
			{
				SteamStats.Instance.IncrementStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.utility, aEquipmentData.statKey, false, 0), 1);
			}
			else
			{
				var unlockStat = SteamStats.GetStatName(SteamStats.STAT_TYPE.utility, aEquipmentData.statKey, true, 0);

				SteamAchievements.Instance.globalStats.ListCheck(unlockStat, SteamAchievements.Instance.globalStats.unlockableUtilities);
			}
			SwitchUtility(aEquipmentData);
			break;
		}
	}
	
	/// <summary>
	/// The color case ignores aIndex and reads the palette already on the description. It saves the
	/// color as "r/g/b/a" floats, so Color(1, 0.5, 0, 1) becomes "1/0.5/0/1".
	/// </summary>
	public void SetCustomization(JumperCustomizationSelect.SECTION aCustomizationType, int aIndex)
	{
		switch (aCustomizationType)
		{
		case JumperCustomizationSelect.SECTION.color:
		{
			Color color = playerDescription.palette.primaryColor;

			playerDescription.Profile.color = color.r + "/" + color.g + "/" + color.b + "/" + color.a;

			SteamStats.Instance.IncrementStat
			(
				SteamStats.GetStatName(SteamStats.STAT_TYPE.color, playerDescription.palette.statKey, false, 0),
				1
			);

			ColorBackground(color);
			DisplayBanner("Display");
		}
		break;
		case JumperCustomizationSelect.SECTION.icon:
		{
			// aIndex must be within Insignias. The profile stores the sprite's name, not an index.
			SkinSupplier.Insignia tInsignia = skinSupplier.Insignias[aIndex];
			playerDescription.icon = tInsignia.PlayerIcon;

			SteamStats.Instance.IncrementStat
			(
				SteamStats.GetStatName(SteamStats.STAT_TYPE.insignia, tInsignia.Key, false, 0),
				1
			);

			SteamStats.Instance.SetStat
			(
				SteamStats.GetStatName(SteamStats.STAT_TYPE.insignia, tInsignia.Key, true, 0),
				1
			);

			playerDescription.Profile.icon = playerDescription.icon.name;
			DisplayIcon("Display");
		}
		break;
		case JumperCustomizationSelect.SECTION.skin:
		{
			// The skin is stored by its name; nothing visual is refreshed here.
			Skin tSkin = skinSupplier.skins[aIndex];
			playerDescription.Profile.skin = tSkin.name;

			SteamStats.Instance.IncrementStat
			(
				SteamStats.GetStatName(SteamStats.STAT_TYPE.skin, tSkin.statKey, false, 0),
				1
			);

			SteamStats.Instance.SetStat
			(
				SteamStats.GetStatName(SteamStats.STAT_TYPE.skin, tSkin.statKey, true, 0),
				1
			);
		}
		break;
		}
	}

	#endregion

	#region utility functions

	/// <summary>
	/// Acts only in the Hive scene. The weapon type is found from equipmentName plus "Level" and
	/// the level, so level 2 appends "Level2". A new pattern is spawned only when the type differs
	/// from the current weapon.
	/// </summary>
	private void SwitchWeapon(EquipmentData aEquipmentData, int equipmentLevel)
	{
        if( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hive")
        {
            string tWeaponLevelName = aEquipmentData.equipmentName + "Level" + equipmentLevel;
            WeaponSupplier.eWeaponTypes tWeaponType = weaponSupplier.GetWeaponType(tWeaponLevelName);
            if (playerDescription.PlayerSharedData.WeaponManager.CurrentWeapon.Type != tWeaponType)
            {
                GameObject tChangingPattern = GameObject.Instantiate(weaponSupplier.GetPatternPrefab(tWeaponType));
                Weapon tWeapon = tChangingPattern.GetComponent<Weapon>();

                tWeapon.SetBulletType(weaponSupplier.GetBulletPool(tWeaponType));
                tChangingPattern.transform.position = new Vector3(0, 0, 0);
                // OnDeath runs on the manager before the swap, the same order used for bombs.
                playerDescription.PlayerSharedData.WeaponManager.OnDeath();
                playerDescription.PlayerSharedData.WeaponManager.SwapWeapons(tChangingPattern);
            }
        }
	}

	private void SwitchBomb(EquipmentData aEquipmentData)
	{
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hive")
        {
            WeaponSupplier.eBombTypes tBombType = weaponSupplier.GetBombType(aEquipmentData.equipmentName);
            // Compares the thrown weapon's ammo type, then swaps in the bomb's pool and data.
            if (playerDescription.PlayerSharedData.WeaponManager.CurrentThrownWeapon.AmmoType.Type != tBombType)
            {
                playerDescription.PlayerSharedData.WeaponManager.OnDeath();
                playerDescription.PlayerSharedData.WeaponManager.SwapThrownWeaponsAmmoType(weaponSupplier.GetBombPool(tBombType), weaponSupplier.GetBombData(aEquipmentData.equipmentName));

            }
        }
	}

	private void SwitchUtility(EquipmentData aEquipmentData)
	{
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hive")
        {
            UtilitySupplier.eUtilityTypes tUtilityType = utilitySupplier.GetUtilityType(aEquipmentData.equipmentName);
            if (playerDescription.PlayerSharedData.UtilityManager.CurrentUtility.Type != tUtilityType)
            {
                Object tUtilityPrefab = utilitySupplier.GetUtilityItem(tUtilityType);
                Utility tUtility = (Instantiate(tUtilityPrefab) as Utility);
                // The deployable pool is chosen by the prefab's name and assigned before
                // SwitchUtility receives the new instance.
                playerDescription.PlayerSharedData.UtilityManager.deployablePool = utilitySupplier.GetDeployablePool(tUtilityPrefab.name);

                playerDescription.PlayerSharedData.UtilityManager.SwitchUtility(tUtility);
            }
        }
	}

	#endregion

	#region menu functions

	/// <summary>
	/// Shows only the dialog for aModeType. The banner, icon and name refresh only when a trigger
	/// is given, and only in equipment mode or the Hive scene.
	/// </summary>
	public void ShowMenu(MODE_TYPE aModeType, string aTrigger = null, int aOpenedSection = -1)
	{
		currentModeType = aModeType;
		openedSection = aOpenedSection;

		Menu tMenu = GetMenu(aModeType, true);
		
		if (!string.IsNullOrEmpty(aTrigger))
		{
            if (aModeType == MODE_TYPE.equipment || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hive")
            {
                DisplayBanner(aTrigger);
                DisplayIcon(aTrigger);

                // The name shown depends on the state. Online with an active flow uses the slot
                // alias; online otherwise uses the profile name. Offline challenge mode uses the
                // Steam persona name; any other case uses the profile name.
                if (draterex.Status.isOnline)
                {
                    if (draterex.Flow.isActive)
                    {
                        profileNameField.text = draterex.Slot.getAlias(playerDescription.playerNumber);
                    }
                    else
                    {
                        profileNameField.text = playerDescription.Profile.name;
                    }
                }
                else
                {
                    profileNameField.text = (Singleton<GameInfoManager>.Instance.IsChallengeMode) ?
                                            Steamworks.SteamFriends.GetPersonaName() :
                                            playerDescription.Profile.name;
                }
            }
		}			
		
		// Display is called only on a mode select that has already initialized.
		if (tMenu.modeSelect.Initialized)
		{
			tMenu.modeSelect.Display();
		}
	}

	/// <summary>
	/// With aChangeVisibility, it activates the matching dialog and hides every other one. If
	/// nothing matches, all dialogs are hidden and menus[0] is returned. Without it, Array.Find
	/// gives a default Menu with null fields when no mode matches.
	/// </summary>
	public Menu GetMenu(MODE_TYPE aModeType, bool aChangeVisibility = false)
	{
		if (aChangeVisibility)
		{
			Menu tReturnMenu = menus[0];

			for (int i = 0; i < menus.Length; i++)
			{
				if (aModeType == menus[i].modeType)
				{
					tReturnMenu = menus[i];
					tReturnMenu.dialog.SetActive(true);
				}
				else
				{
					menus[i].dialog.SetActive(false);
				}
			}

			return tReturnMenu;
		}
		else
		{
			return System.Array.Find(menus, m => aModeType == m.modeType);
		}
	}

	public void DisableMenus()
	{
		if (menus != null)
		{
			foreach (Menu tMenu in menus)
			{
				tMenu.dialog.SetActive(false);
			}
		}
	}

	public void DisableCurrentMenu()
	{
		if (menus != null)
		{
			Menu currentMenu = GetMenu(currentModeType);
			currentMenu.dialog.SetActive(false);
		}
	}

	public void UnlockMenu()
	{
		if (menus != null)
		{
			Menu currentMenu = GetMenu(currentModeType);

			currentMenu.modeSelect.Unready();
			currentMenu.modeLocked.Unlock();
		}
	}

	public void EnableMenusMouseInput(bool aEnable)
	{
		if (menus != null)
		{
			foreach (Menu tMenu in menus)
			{
				tMenu.modeSelect.EnableMouseInput(aEnable);
			}
		}
	}

	/// <summary>
	/// Colors the buttons of the mode last shown by ShowMenu.
	/// </summary>
	public void ChangeSelectionButtonsColor(string aImageColor)
	{
		ChangeButtonColor(currentModeType, aImageColor);
	}

	/// <summary>
	/// "highlight" and "lowlight" pick those palette colors; any other string keeps the primary
	/// color. It writes exactly three button images.
	/// </summary>
	public void ChangeButtonColor(MODE_TYPE aModeType, string aImageColor)
	{
		Menu tMenu = GetMenu(aModeType);

		Color tButtonColor = playerDescription.palette.primaryColor;

		switch (aImageColor)
		{
		case "highlight":
			tButtonColor = playerDescription.palette.highlightColor;
			break;
		case "lowlight":
			tButtonColor = playerDescription.palette.lowlightColor;
			break;
		}

		tMenu.buttonImages[0].color = tButtonColor;
		tMenu.buttonImages[1].color = tButtonColor;
		tMenu.buttonImages[2].color = tButtonColor;
	}

	public void ColorBackground(Color aColor)
	{
		background.color = aColor;
	}

	/// <summary>
	/// The profile's skin is the palette name up to its first underscore, so "A_B" gives "A". The
	/// color is saved in the same "r/g/b/a" form as SetCustomization.
	/// </summary>
	public void UpdatePlayerDescription(PlayerPalette aPlayerPalette = null, Sprite aIcon = null)
	{
		if (aPlayerPalette != null)
		{
			playerDescription.palette = aPlayerPalette;
			playerDescription.Profile.skin = aPlayerPalette.name.Split('_')[0];

			Color tColor = aPlayerPalette.primaryColor;
			playerDescription.Profile.color = tColor.r + "/" + tColor.g + "/" + tColor.b + "/" + tColor.a;
		}

		if (aIcon != null)
		{
			playerDescription.icon = aIcon;
			playerDescription.Profile.icon = aIcon.name;
		}
	}

	/// <summary>
	/// Locked menus are only unlocked. Unlocked menus with an initialized state machine get the
	/// "Reset" message. Every dialog is hidden either way.
	/// </summary>
	public void Reset()
	{
		foreach (Menu tMenu in menus)
		{
			if (tMenu.modeLocked.Locked)
			{
				tMenu.modeLocked.Unlock();
			}
			else if (tMenu.stateMachine.Initialized)
			{
				tMenu.stateMachine.ReceiveMessage("Reset");
			}

			tMenu.dialog.SetActive(false);
		}
	}

	#endregion

	#region custom struct

	/// <summary>
	/// A value type, so a Menu returned by GetMenu is a copy. It shares the referenced components,
	/// but assigning a field on it leaves the array entry unchanged.
	/// </summary>
	public struct Menu
	{
		public MODE_TYPE modeType;
		public GameObject dialog;
		public BaseModeSelect modeSelect;
		public BaseModeLocked modeLocked;
		public StateMachine stateMachine;
		public Animator menuAnimator;
		public Image[] buttonImages;

		public Menu(GameObject aDialog, MODE_TYPE aModeType)
		{
			modeType = aModeType;
			dialog = aDialog;
			stateMachine = aDialog.GetComponent<StateMachine>();
			modeSelect = aDialog.GetComponent<BaseModeSelect>();
			modeLocked = aDialog.GetComponent<BaseModeLocked>();

			// The dialog needs a child named "MainMenu" with at least three children carrying
			// Image components. These become the buttons ChangeButtonColor tints.
			Transform tMenu = aDialog.transform.FindChild("MainMenu");
			buttonImages = new Image[3];
			buttonImages[0] = tMenu.GetChild(0).GetComponent<Image>();
			buttonImages[1] = tMenu.GetChild(1).GetComponent<Image>();
			buttonImages[2] = tMenu.GetChild(2).GetComponent<Image>();

			menuAnimator = aDialog.GetComponent<Animator>();
		}
	}

	#endregion
}
