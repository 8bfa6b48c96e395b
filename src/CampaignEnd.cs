/*
 * Ends a campaign by clearing the host's old campaign data and saving the profile. It then shows a
 * win or lose alert for alertDisplayTime seconds and loads the CampaignSelect scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CampaignEnd : State
{
	public string alertWinText;
	public string alertLoseText;
	public float alertDisplayTime;

	#region Setup

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();

		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();
	}

	public override void DoEnable()
	{
		base.DoEnable();

		StartCoroutine(ProcessEnding());
	}

	#endregion

	/// <summary>
	/// Overridden with an empty body, so the base DoAction never runs in this state.
	/// </summary>
	public override void DoAction()
	{

	}

	private IEnumerator ProcessEnding()
	{
		//erases campaign data
		GameInfoManager.Instance.HostDescription.Profile.oldCampaignData = null;
		// The profile is saved before the alert, so the cleared data is stored before any scene
		// change.
		GameInfoManager.Instance.SavePlayerProfile(GameInfoManager.Instance.HostDescription);

		yield return StartCoroutine(DisplayAlert());

		GameInfoManager.Instance.LoadScene("CampaignSelect", false);
	}

	private IEnumerator DisplayAlert()
	{
		// Any state other than playerWon shows the lose text.
		string alertText = CampaignManager.currentVictoryState == CampaignManager.VICTORY_STATE.playerWon
			? alertWinText
			: alertLoseText;

		CampaignManager.DisplayAlert(alertText);

		yield return NetWaitFor.Seconds(this, alertDisplayTime);

		CampaignManager.HideAlert();
	}
}
