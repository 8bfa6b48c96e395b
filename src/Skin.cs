using System;
using UnityEngine;

/// <summary>
/// A jumper body with its colour palettes; palettes are named "SkinName_Colour".
/// </summary>
[Serializable]
public class Skin
{
	public string name;
	public string statKey;
	public Sprite icon;
	public PlayerPalette[] palettes;

	[SerializeField]
	private LockEquipmentData lockData;

	public LockEquipmentData LockData { get { return lockData; } }
}
