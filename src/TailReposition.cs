/*
 * Harvester state that sets the tail's lowered flag from the current action's Variant and plays
 * the tail animation when the flag changes. If the flag does not change, it sends Idle straight
 * away.
 */
using System.Collections.Generic;
using UnityEngine;

public class TailReposition : State {
	MasterAnimator masterAnimator;
	HarvesterSharedData harvesterData;

	public override List<string> SetupTransitionKeys()
	{
		List<string> keyList = new List<string>();
		keyList.Add("Died");
		keyList.Add("Idle");
		return keyList;
	}

	public override void Initialize()
	{
		base.Initialize();
		harvesterData = GetComponent<HarvesterSharedData>();
		masterAnimator = GetComponent<MasterAnimator>();
	}

	public override void DoEnable()
	{
		base.DoEnable();

		bool lowerTail = harvesterData.TailLowered;
		// Variant 1 clears TailLowered, 2 sets it, and any other value toggles it. lowerTail keeps
		// the old value, so for example Variant 1 on a tail that is not lowered changes nothing
		// and goes straight back to Idle.
		switch(harvesterData.CurrentAction.Variant) {
			case 1:
				if(harvesterData.TailLowered) harvesterData.TailLowered = false;
				break;
			case 2:
				if(!harvesterData.TailLowered) harvesterData.TailLowered = true;
				break;
			default:
				harvesterData.TailLowered = !harvesterData.TailLowered;
				break;
		}

		if (lowerTail != harvesterData.TailLowered) {
			if (masterAnimator.animators != null) {
				foreach (Animator animator in masterAnimator.animators) {
					animator.SetBool ("LowerTail", harvesterData.TailLowered);
					animator.SetTrigger ("RepositionTail");
				}
			}
		} else {
			parentStateMachine.ReceiveMessage("Idle");
		}
	}

	public override void DoAction()
	{
		base.DoAction();
	}

	public override void DoDisable()
	{
		base.DoDisable();
	}
}
