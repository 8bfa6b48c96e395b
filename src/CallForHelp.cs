/*
 * Summons reinforcements for a boss. On enable it spawns a wave through the shared AI manager,
 * plays the call sound and the Call animation, and starts the particles. When the animation ends,
 * a callback sets a flag that DoAction polls every update; DoAction then stops the particles and
 * sends Return to the parent state machine.
 */
using UnityEngine;
using System.Collections.Generic;

public class CallForHelp : State
{
	[SerializeField][FMODUnity.EventRef][Header("FMOD Events")]
	private string callSoundName;

	[SerializeField]
	private ParticleSystem particles;

	[Tooltip ("The amount of enemies that will spawn per spawner if the amount if allowed")]
	[SerializeField]
	private int enemiesPerSpawner = 3;

	[SerializeField]
	private float callDelay = 1;

	private Animator animator;
	private BossSharedData bossSharedData;
	/// <summary>
	/// Set only by FinishCalling and cleared on enable and on exit, so Return is sent once per
	/// call.
	/// </summary>
	private bool called = false;

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitionList = new List<string>();
		transitionList.Add("Return");

		return transitionList;
	}

	public override void Initialize()
	{
		base.Initialize();

		bossSharedData = GetComponent<BossSharedData>();
		animator = bossSharedData.Animators[0];
	}

	public override void DoEnable()
	{
		animator.SetTrigger("Idle");
		called = false;

		SpawnBugs();
		
		AudioController.PlayOneShot(callSoundName, transform.position);
	}

	public override void DoAction()
	{
		if(called)
		{
			called = false;
			ParticlesController.Stop(particles);
			parentStateMachine.ReceiveMessage("Return");
		}
	}

	private void SpawnBugs()
	{
		bossSharedData.AIManager.SpawnWave(int.MaxValue, enemiesPerSpawner, callDelay);
		animator.SetTrigger("Call");
		StartCoroutine(MecanimAnimator.WaitForAnimationByTag(animator, "Call", 0, FinishCalling, this, 0f));
		ParticlesController.Play(particles);
	}

	private void FinishCalling()
	{
		called = true;
	}
}
