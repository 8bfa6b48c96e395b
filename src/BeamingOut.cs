/*
 * Spawns a beam effect at the player, pauses the player, fires each animator's Death trigger and
 * tints the beam with the player's palette. After two half-second waits it hides the listed body
 * objects and the current utility, then starts the beam-out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeamingOut : State
{
    [SerializeField]
    private GameObject beamPrefab;

	[SerializeField]
	private GameObject[] bodyToHide;

    private PlayerSharedData playerSharedData;

    #region Setup

    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();

        return keys;
    }

    public override void Initialize()
    {
        base.Initialize();
        playerSharedData = GetComponent<PlayerSharedData>();
    }

    public override void DoEnable()
    {
        base.DoEnable();

        StartCoroutine(StartBeamOut());
    }

	#endregion

	private IEnumerator StartBeamOut()
	{
		GameObject beam = (GameObject)Instantiate(beamPrefab, transform.position, Quaternion.identity);
		BeamOut beamOut = beam.GetComponent<BeamOut>();

		// Stays null when there is no PlayerSharedData; in that case only the bodyToHide objects
		// get hidden.
		Utility currentUtility = null;

		if (playerSharedData != null)
		{
			playerSharedData.PausePlayer(true, null, true);

			foreach (Animator i_animator in playerSharedData.MasterAnimator.animators)
			{
				i_animator.SetTrigger("Death");
			}

			beamOut.ColorizeBeamEffects(playerSharedData.PlayerDescription.palette.colorizedEffects,
				playerSharedData.PlayerDescription.palette.colorizedLights);

			currentUtility = playerSharedData.UtilityManager.CurrentUtility;
		}

		// One second in total: 0.5 s before hiding the body, then another 0.5 s before BeamOut
		// starts.
		yield return NetWaitFor.Seconds(this, 0.5f);
		foreach (GameObject i_obj in bodyToHide)
		{
			i_obj.SetActive(false);
		}

		if (currentUtility != null)
		{
			currentUtility.gameObject.SetActive(false);
		}

		yield return NetWaitFor.Seconds(this, 0.5f);
		beamOut.StartBeamOut();
	}
}
