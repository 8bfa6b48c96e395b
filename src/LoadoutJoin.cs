/*
 * Waits for a player to join a loadout slot. Entering removes any player already held in the slot
 * and shows the join text. Leaving marks the slot occupied, hides the text and switches that
 * player to the "Menu" controller map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoadoutJoin : State
{
	public Text joinTextBlock;

	private LoadoutUIController loadoutUI;

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitions = new List<string>();
		transitions.Add("Finished");
		return transitions;
	}
	
	public override void Initialize()
	{
		base.Initialize();
		loadoutUI = GetComponent<LoadoutUIController>();
	}
	
	public override void DoEnable()
	{
		if (loadoutUI.hasActivePlayer)
		{
			// The flag is cleared before removal, so entering again does not remove the same
			// player twice.
			loadoutUI.hasActivePlayer = false;
			GameInfoManager.Instance.RemovePlayer(loadoutUI.PlayerDescription, true);
		}
		loadoutUI.ReturningToMenu = false;
		joinTextBlock.enabled = true;
	}
	
	public override void DoAction()
	{

	}
	
	public override void DoDisable()
	{
		loadoutUI.hasActivePlayer = true;
		joinTextBlock.enabled = false;
		loadoutUI.PlayerDescription.SetActiveControllerMap("Menu");
	}
}
