/*
 * Runs the equipment step of a loadout menu by routing the shared omniUI's return and finish
 * callbacks into "Back" and "Finished" transitions. The ReturningToMenu flag on
 * LoadoutUIController decides whether entering this state opens the equipment menu fresh or only
 * unlocks the one already on screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadoutEquipmentSelect : State
{
	private LoadoutUIController loadoutUI;

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitions = new List<string>();
		transitions.Add("Finished");
		transitions.Add("Back");
		return transitions;
	}

	public override void Initialize()
	{
		base.Initialize();
		loadoutUI = GetComponent<LoadoutUIController>();
	}

	public override void DoEnable()
	{
		loadoutUI.omniUI.ReturnCallback = ReturnToPreviousState;
		loadoutUI.omniUI.FinishedCallback = ProceedToNextState;
        loadoutUI.omniUI.openedSection = -1;

        // When the flag is set, the menu is only unlocked instead of being shown again through
        // ShowMenu. The flag is then cleared, so the next entry shows the menu fresh unless
        // ReturnToPreviousState sets the flag again.
        if (loadoutUI.ReturningToMenu)
		{
            loadoutUI.omniUI.UnlockMenu();
        }
		else
		{
			loadoutUI.omniUI.ShowMenu(MODE_TYPE.equipment, "Set", -1);
        }
		loadoutUI.ReturningToMenu = false;
	}

	private void ReturnToPreviousState()
	{
		loadoutUI.ReturningToMenu = true;
		parentStateMachine.ReceiveMessage("Back");
	}

	private void ProceedToNextState()
	{
		loadoutUI.ReturningToMenu = false;
		parentStateMachine.ReceiveMessage("Finished");
	}

	public override void DoDisable()
	{
		// Clearing both callbacks stops omniUI from sending this state's transitions while it is
		// disabled.
		loadoutUI.omniUI.ReturnCallback = null;
		loadoutUI.omniUI.FinishedCallback = null;
	}
}
