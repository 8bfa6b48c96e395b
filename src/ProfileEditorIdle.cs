/*
 * Resting state of the profile editor: entering it hides both the select and create screens until
 * the "Open" transition.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileEditorIdle : State 
{
	public GameObject selectScreen;
	public GameObject createScreen;

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitions = new List<string>();
		transitions.Add("Open");
		return transitions;
	}

	public override void Initialize()
	{
		base.Initialize();
		
	}
	
	public override void DoEnable()
	{
		base.DoEnable();
		selectScreen.SetActive(false);
		createScreen.SetActive(false);
	}
}
