/*
 * Drives a boss through scripted action patterns. Each frame DoAction counts time until the
 * pending action's Timing is reached. It then stores that action as the shared CurrentAction,
 * sends its Action string to the state machine and queues the pattern's next action. NextPattern
 * switches to the shared data's next pattern and starts from a vomit action if something was
 * ingested or the pending action is Ingest.
 */
using System.Collections.Generic;
using UnityEngine;

public class HarvesterIdle : State {
	private BossActionPattern currentPattern;
	private BossAction nextAction;
	private float currentTiming;
	private HarvesterSharedData sharedData;

    /// <summary>
    /// Static, so one lock is shared by every HarvesterIdle instance. It guards currentTiming,
    /// currentPattern and nextAction between DoAction and NextPattern.
    /// </summary>
    private static readonly object patternLock = new object();

    public override List<string> SetupTransitionKeys()
	{
		List<string> keyList = new List<string>();
		keyList.Add("Vomit");
		keyList.Add("TailShot");
		keyList.Add("Ingest");
		keyList.Add("CallForHelp");
		keyList.Add("Died");
		keyList.Add("TailReposition");

		return keyList;
	}

	public override void Initialize()
	{
		base.Initialize();
		sharedData = GetComponent<HarvesterSharedData>();
		currentPattern = sharedData.Patterns[0];
		nextAction = currentPattern.Actions[0];
	}

	public override void DoEnable()
	{
		base.DoEnable();
	}

	public override void DoAction()
	{
		base.DoAction();
        lock (patternLock)
        {
            if (currentTiming >= nextAction.Timing)
            {
                sharedData.CurrentAction = nextAction;
                parentStateMachine.ReceiveMessage(nextAction.Action);

                nextAction = currentPattern.NextAction;
                currentTiming = 0;
            }
            else
            {
                currentTiming += NetTime.deltaTime;
            }
        }
	}

	public void NextPattern() {
        lock (patternLock)
        {
            currentTiming = 0;
            currentPattern = sharedData.NextPattern;

            if (sharedData.DidIngestObjects || nextAction.Action == "Ingest")
            {
                nextAction = currentPattern.NextVomitAction;
            }
            else
            {
                nextAction = currentPattern.Actions[0];
            }
        }
	}
}
