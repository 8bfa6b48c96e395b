/*
 * Harvester boss state. It cycles through action patterns and remembers the current action and the
 * tail and ingestion flags. On Reset it restores the camera to the living players and tears down
 * its attacks and head.
 */
using System.Linq.Expressions;
using UnityEngine;

public class HarvesterSharedData : BossSharedData
{
	[SerializeField]
	private BossActionPattern[] patterns;
    [SerializeField]
    private GameObject head;

	private int patternIndex;
	private bool tailLowered;
    public BossAction currentAction;
	private bool didIngestObjects;
    private BackpackController backpack;
    private Health health;

	public BossActionPattern[] Patterns
	{
		get { return patterns; }
	}

	public int PatternIndex
	{
		get { return patternIndex; }
	}

	public bool DidIngestObjects
	{
		get { return didIngestObjects; }
		set { didIngestObjects = value; }
	}

	public bool TailLowered 
	{ 
		get { return tailLowered; } 
		set { tailLowered = value; }
	}

	public BossAction CurrentAction
	{
		get { return currentAction; }
		set { currentAction = value; }
	}

    public Health Health 
    {
        get
        {
            // Looked up on first use and cached.
            if (health == null)
            {
                health = GetComponent<Health>();
            }
            return health;
        }
    }

    public override void Initialize(AIManager aAIManager, BossSpawner aBossSpawner)
    {
        base.Initialize(aAIManager, aBossSpawner);
        didIngestObjects = true;
    }

    public override void Reset()
    {
        base.Reset();
		// make sure all players can escape
        var gameInfo = Singleton<GameInfoManager>.Instance;
		// Runs after base.Reset has cleared the main camera data. Players are re-added only when
		// draterex.Status.isOnline is false and their health is not dead.
		for (var i = 0; i < gameInfo.PlayerDescriptionCount; ++i)
		{
			var pd = gameInfo.GetPlayerDescription(i);
			if (!draterex.Status.isOnline && !pd.PlayerSharedData.Health.isDead)
			{
				gameInfo.MainCameraAveragingTargets.AddTarget(pd.Player);
			}

		}
        HiveManager.Instance.SwitchToGameplayCamera();
        GetComponent<TailShotAttack>().Cleanup();
        GetComponent<VomitAttack>().Cleanup();
        head.SetActive(false);
    }

	public BossActionPattern NextPattern
	{
		get
		{
			// Rewinds the pattern being left, then advances with wrap-around, so with 3 patterns
			// index 2 becomes 0.
			patterns[patternIndex].ResetPattern();
			patternIndex = (int)Mathf.Repeat(patternIndex + 1, patterns.Length);
			return patterns[patternIndex];
		}
	}
}
