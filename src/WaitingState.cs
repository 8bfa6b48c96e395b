/*
 * Keeps a boss dormant and invincible until something on targetLayers comes within vicinityRadius,
 * checked every vicinityCheckRate seconds. stopWaitingDelay seconds after detection, it removes
 * invincibility, enables the boss UI and sends StopWaiting. Initialize also shifts the object once
 * by positionOffset.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaitingState : State
{
	[SerializeField]
	private float stopWaitingDelay = 1;

	[Header("Vicinity Fields")]
	[SerializeField]
	public float vicinityCheckRate = 0.125f;

	[SerializeField]
	public float vicinityRadius = 8;

	[SerializeField]
	private SpriteRenderer spriteRenderer;

	[SerializeField]
	[Tooltip("Move the object an amount off of their starting location (because tiles blow)")]
	private Vector3 positionOffset;

	[SerializeField]
	[Tooltip("Layers that when within the vicinity of this object will activate said object")]
	private LayerMask targetLayers;

	private BossSharedData bossData;
	private Health health;
	private float currentDelayTime;
	private float currentVicinityCheckTime;
	private bool inActiveVicinity;

	public override List<string> SetupTransitionKeys()
	{
		var keys = new List<string>();
		keys.Add("StopWaiting");
		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();

		bossData = GetComponent<BossSharedData>();
		health = GetComponent<Health>();

		if (positionOffset != Vector3.zero)
			transform.position += positionOffset;
	}

	public override void DoEnable()
	{
		health.isInvincible = true;
		
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
		{
			// On every enable, child particle renderers are moved to the Particles sorting layer.
			// Each child particle system needs a Renderer.
			ps.GetComponent<Renderer>().sortingLayerName = "Particles";
		}

		currentVicinityCheckTime = 0;
		currentDelayTime = 0;
	}

	public override void DoAction()
	{
		currentVicinityCheckTime -= NetTime.deltaTime;
		// Once inActiveVicinity is true, it is not rechecked during the delay.
		if (!inActiveVicinity)
		{
			if (currentVicinityCheckTime <= 0)
				CheckVicinity();
		}
		else
		{
			currentDelayTime += NetTime.deltaTime;
			if (currentDelayTime >= stopWaitingDelay)
			{
				health.isInvincible = false;
				bossData.BossSpawner.EnableBossUI();
				parentStateMachine.ReceiveMessage("StopWaiting");
			}
		}
	}

	private void CheckVicinity()
	{
		// The timer is decremented again here. The overlap test runs only if the value is still at
		// or below zero after both decrements, and the countdown then restarts at
		// vicinityCheckRate.
		currentVicinityCheckTime -= NetTime.deltaTime;
		if (currentVicinityCheckTime <= 0)
		{
			bool vicinityCheck = NetPhysics.OverlapCircleAny(transform.position, vicinityRadius, targetLayers);
			inActiveVicinity = vicinityCheck;
			currentVicinityCheckTime = vicinityCheckRate;
		}
	}
}
