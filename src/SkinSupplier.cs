using System;
using UnityEngine;

/// <summary>
/// Catalogue of skins, their palettes and the insignias; turns a profile's stored skin name,
/// "r/g/b/a" colour and icon name back into a palette and player icon.
/// </summary>
public class SkinSupplier : MonoBehaviour
{
	/// <summary>
	/// An insignia: the small icon shown above the jumper and the larger one in the loadout. A
	/// profile stores PlayerIcon's name.
	/// </summary>
	[Serializable]
	public class Insignia
	{
		[SerializeField]
		private Sprite playerIcon;
		[SerializeField]
		private Sprite loadoutIcon;
		[SerializeField]
		private string key;
		[SerializeField]
		private LockEquipmentData lockData;

		public Sprite PlayerIcon { get { return playerIcon; } }
		public Sprite LoadoutIcon { get { return loadoutIcon; } }
		public string Key { get { return key; } }
		public LockEquipmentData LockData { get { return lockData; } }
	}

	public Skin[] skins;
	public PlayerPalette defaultPalette;
	public Sprite defaultIcon;

	[SerializeField]
	private Insignia[] insignias;

	public Insignia[] Insignias { get { return insignias; } }

	/// <summary>
	/// The palette and player icon stored in the profile; a null profile or missing values give
	/// the defaults, and so does a stored skin or insignia that is locked for the profile, by the
	/// rule the customization picker uses.
	/// </summary>
	public void GetProfileCustomizations(ProfileData aProfile, out Sprite aIcon, out PlayerPalette aPalette)
	{
		aIcon = defaultIcon;
		aPalette = defaultPalette;
		if (aProfile == null)
			return;

		Insignia insignia = string.IsNullOrEmpty(aProfile.icon) ? null : Array.Find(insignias, i => i.PlayerIcon != null && i.PlayerIcon.name == aProfile.icon);
		Skin skin = GetSkin(aProfile.skin);
		if ((insignia != null && IsLocked(insignia.LockData, aProfile)) || IsLocked(skin.LockData, aProfile))
			return;

		if (insignia != null)
			aIcon = insignia.PlayerIcon;

		if (!string.IsNullOrEmpty(aProfile.skin) || !string.IsNullOrEmpty(aProfile.color))
		{
			PlayerPalette palette = null;
			if (!string.IsNullOrEmpty(aProfile.color))
			{
				string[] splitData = aProfile.color.Split('/');
				if (splitData.Length == 4)
				{
					Color storedColor = new Color(float.Parse(splitData[0]), float.Parse(splitData[1]), float.Parse(splitData[2]), float.Parse(splitData[3]));
					palette = Array.Find(skin.palettes, p => p.primaryColor == storedColor);
				}
			}
			if (palette == null && skin.palettes.Length > 0)
				palette = skin.palettes[0];
			if (palette != null)
				aPalette = palette;
		}
	}

	static bool IsLocked(LockEquipmentData aLockData, ProfileData aProfile)
	{
		return aLockData != null && aLockData.Locked && !aLockData.AreRequirementsMet(aProfile.Stats);
	}

	public Skin GetSkin(int aIndex)
	{
		return skins[aIndex];
	}

	/// <summary>
	/// The skin with that name, or the first skin.
	/// </summary>
	public Skin GetSkin(string aName)
	{
		return skins[GetSkinIndex(aName)];
	}

	/// <summary>
	/// The skin owning the palette, or the first skin.
	/// </summary>
	public Skin GetSkin(PlayerPalette aPalette)
	{
		Skin skin = Array.Find(skins, s => Array.IndexOf(s.palettes, aPalette) >= 0);
		return skin ?? skins[0];
	}

	public int GetSkinIndex(string aName)
	{
		return Mathf.Max(0, Array.FindIndex(skins, s => s.name == aName));
	}

	public PlayerPalette GetPalette(int aSkinIndex, int aColorIndex)
	{
		return skins[aSkinIndex].palettes[aColorIndex];
	}

	/// <summary>
	/// The colour icon of the skin's palette with that primary colour, or of its first palette.
	/// </summary>
	public Sprite GetColorIcon(int aSkinIndex, Color aPrimaryColor)
	{
		PlayerPalette[] palettes = skins[aSkinIndex].palettes;
		PlayerPalette palette = Array.Find(palettes, p => p.primaryColor == aPrimaryColor);
		return (palette != null ? palette : palettes[0]).colorIcon;
	}

	/// <summary>
	/// Finds the insignia by either icon's name and returns its loadout or player icon.
	/// </summary>
	public Sprite GetIcon(string aName, bool aLoadoutIcon)
	{
		Insignia insignia = Array.Find(insignias, i => (i.PlayerIcon != null && i.PlayerIcon.name == aName) || (i.LoadoutIcon != null && i.LoadoutIcon.name == aName));
		if (insignia == null)
			return defaultIcon;

		return aLoadoutIcon ? insignia.LoadoutIcon : insignia.PlayerIcon;
	}
}
