using UnityEngine;

/// <summary>
/// A pooled minion. Its leader moves it along the leader's curve and hands it the target to attack.
/// </summary>
public class Bug : PoolableObject
{
	private AIManager manager;
	private LeaderSharedData leader;
	private CurveData curveData = new CurveData();

	private GameObject target;
	private Transform targetTransform;
	private Health targetHealth;

	private StateMachine stateMachine;
	private Animator animator;
	private SpriteRenderer spriteRenderer;
	private Transform cachedTransform;

	public AIManager Manager { get { return manager; } }
	public LeaderSharedData Leader { get { return leader; } set { leader = value; } }
	public CurveData CurveData { get { return curveData; } set { curveData = value; } }

	public GameObject Target { get { return target; } }
	public Transform TargetTransform { get { return targetTransform; } }
	public Health TargetHealth { get { return targetHealth; } }

	// The lookups are lazy so a prefab that was never pooled (AIManager.GetBugMaterial) still answers.
	public StateMachine StateMachine
	{
		get
		{
			if (stateMachine == null) stateMachine = GetComponent<StateMachine>();
			return stateMachine;
		}
	}

	public Animator Animator
	{
		get
		{
			if (animator == null) animator = GetComponentInChildren<Animator>(true);
			return animator;
		}
	}

	public SpriteRenderer SpriteRenderer
	{
		get
		{
			if (spriteRenderer == null) spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
			return spriteRenderer;
		}
	}

	public Transform Transform
	{
		get
		{
			if (cachedTransform == null) cachedTransform = transform;
			return cachedTransform;
		}
	}

	/// <summary>
	/// Runs when the pool creates the copy, before its state machine is set up.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		stateMachine = GetComponent<StateMachine>();
		animator = GetComponentInChildren<Animator>(true);
		spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
		cachedTransform = transform;
	}

	/// <summary>
	/// Called once per pooled copy by the AIManager that owns the pool.
	/// </summary>
	public void InitializeBug(AIManager aManager)
	{
		manager = aManager;
		foreach (CrawlerDamageOnCollision damage in GetComponentsInChildren<CrawlerDamageOnCollision>(true))
		{
			damage.Initialize(this);
		}
	}

	public void PositionOnCurve(Vector3 aPosition)
	{
		Transform.position = aPosition;
	}

	/// <summary>
	/// A null target clears the target, its transform and its health.
	/// </summary>
	public void SetTarget(GameObject aTarget)
	{
		target = aTarget;
		targetTransform = aTarget != null ? aTarget.transform : null;
		targetHealth = aTarget != null ? aTarget.GetComponent<Health>() : null;
	}

	/// <summary>
	/// Leaves the leader's list untouched: the leader clears it itself after repooling its bugs.
	/// </summary>
	public override void RePool()
	{
		SetTarget(null);
		leader = null;
		base.RePool();
	}
}
