/*
 * Picks the sprite for one of three icon states, using the inactive sprite for any value not
 * listed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class EquipmentIcon {
	public Sprite inactive;
	public Sprite active;
	public Sprite selected;

	public Sprite GetIconType(ICON_TYPE aIconType) {
		Sprite tempIcon = inactive;
		
		switch (aIconType) {
			case ICON_TYPE.inactive:
				break;
			case ICON_TYPE.active:
				tempIcon = active;
				break;
			case ICON_TYPE.selected:
				tempIcon = selected;
				break;
		}

		return tempIcon;
	}
}
