using System;
using UnityEngine;

/// <summary>
/// Button prompt icons per controller type, looked up by Rewired's device GUID ("KeyMouse" for
/// keyboard and mouse) and element name. Unknown devices use the generic set.
/// </summary>
public class InputPromptManager : MonoBehaviour
{
	[Serializable]
	public class DevicePrompts
	{
		public DEVICE_TYPE deviceType;
		public string[] deviceGUIDs;
		public InputPromptData[] prompts;
	}

	[SerializeField]
	private DevicePrompts[] devices = new DevicePrompts[0];

	private static InputPromptManager instance;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Null when there is no icon for that element.
	/// </summary>
	public static Sprite GetPromptSprite(string aDeviceGUID, string aElementName)
	{
		if (instance == null)
			return null;

		DEVICE_TYPE deviceType = (aDeviceGUID == "KeyMouse") ? DEVICE_TYPE.keymouse : DEVICE_TYPE.generic;
		DevicePrompts device = Array.Find(instance.devices, d => d.deviceGUIDs != null && Array.IndexOf(d.deviceGUIDs, aDeviceGUID) >= 0);
		if (device == null)
			device = Array.Find(instance.devices, d => d.deviceType == deviceType);
		if (device == null)
			return null;

		InputPromptData prompt = Array.Find(device.prompts, p => p.Key == aElementName);
		return (prompt != null) ? prompt.Icon : null;
	}

	/// <summary>
	/// Shows the icon of the element bound to the prompt's action (its alternate action when
	/// aUseAlternateAction is set and there is one) on the player's device.
	/// </summary>
	public static void SetPromptSprite(PlayerDescription aPlayerDescription, PromptContainer aPrompt, bool aUseAlternateAction)
	{
		string action = (aUseAlternateAction && !string.IsNullOrEmpty(aPrompt.AlternateActionKey)) ? aPrompt.AlternateActionKey : aPrompt.ActionKey;
		NetPlayer inputDevice = aPlayerDescription.InputDevice;
		Rewired.ActionElementMap map = inputDevice.source.controllers.maps.GetFirstElementMapWithAction(action, true);
		if (map != null)
			aPrompt.Icon.sprite = GetPromptSprite(inputDevice.deviceGUID, map.elementIdentifierName);
	}

	public static void SetPromptSprite(PlayerDescription aPlayerDescription, PromptContainer[] aPrompts, bool aUseAlternateAction)
	{
		foreach (PromptContainer prompt in aPrompts)
			SetPromptSprite(aPlayerDescription, prompt, aUseAlternateAction);
	}
}
