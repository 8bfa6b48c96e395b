using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Leader shared data. Acts as a shared data component for every leader. A leader is a group of enemies that move according to a navigation file.
/// </summary>
public class LeaderSharedData : PoolableObject {

	/// <summary>
	/// PathRunner reference holding the navigation file to follow.
	/// </summary>
	protected PathRunner pathRunner;
	/// <summary>
	/// Gets the path runner.
	/// </summary>
	/// <value>The path runner.</value>
	public PathRunner PathRunner {
		get {
			return pathRunner;
		}
	}
	
	/// <summary>
	/// The AIManager reference. For inquiring about targets.
	/// </summary>
	protected AIManager manager;
	/// <summary>
	/// Gets the manager.
	/// </summary>
	/// <value>The manager.</value>
	public AIManager Manager {
		get {
			return manager;
		}
	}
	
	/// <summary>
	/// The current target's game object.
	/// </summary>
	protected GameObject target;
	/// <summary>
	/// Gets the target.
	/// </summary>
	/// <value>The target.</value>
	public GameObject Target {
		get {
			return target;
		}
	}

	/// <summary>
	/// The current target's health.
	/// </summary>
	protected Health targetHealth;
	/// <summary>
	/// Gets the target health.
	/// </summary>
	/// <value>The target health.</value>
	public Health TargetHealth {
		get {
			return targetHealth;
		}
	}

	/// <summary>
	/// The current target's transform.
	/// </summary>
	protected Transform targetTransform;
	/// <summary>
	/// Gets the target transform.
	/// </summary>
	/// <value>The target transform.</value>
	public Transform TargetTransform {
		get {
			return targetTransform;
		}
	}
	
	/// <summary>
	/// The bugs that are spawned from this node.
	/// </summary>
	protected List<Bug> bugs = new List<Bug> ();
	/// <summary>
	/// Gets the bugs.
	/// </summary>
	/// <value>The bugs.</value>
	public List<Bug> Bugs {
		get {
			return bugs;
		}
	}
	
	/// <summary>
	/// The targeting mode for the leader's enemy.
	/// </summary>
	[SerializeField]
	protected TARGETING_MODE targetingMode;
	/// <summary>
	/// Gets the targeting mode.
	/// </summary>
	/// <value>The targeting mode.</value>
	public TARGETING_MODE TargetingMode {
		get {
			return targetingMode;
		}
	}

	/// <summary>
	/// The targeting type for the leader's enemy.
	/// </summary>
	[SerializeField]
	protected TARGETING_TYPE targetingType = TARGETING_TYPE.Player;
	/// <summary>
	/// Gets the type of the targeting.
	/// </summary>
	/// <value>The type of the targeting.</value>
	public TARGETING_TYPE TargetingType {
		get {
			return targetingType;
		}
	}

	/// <summary>
	/// The type representing the leaders type.
	/// </summary>
	[SerializeField]
	protected  ENEMY_TYPE enemyType;
	/// <summary>
	/// Gets the type of the enemy.
	/// </summary>
	/// <value>The type of the enemy.</value>
	public ENEMY_TYPE EnemyType {
		get {
			return enemyType;
		}
	}

	/// <summary>
	/// The rank representing the leaders rank.
	/// </summary>
	[SerializeField]
	protected  ENEMY_RANK enemyRank;
	/// <summary>
	/// Gets the type of the enemy.
	/// </summary>
	/// <value>The type of the enemy.</value>
	public ENEMY_RANK EnemyRank {
		get {
			return enemyRank;
		}
	}

	/// <summary>
	/// How far away the leader should begin it's attack. Children leaders use this for path following.
	/// </summary>
	[SerializeField]
	protected float attackDistance;
	/// <summary>
	/// Gets the attack distance.
	/// </summary>
	/// <value>The attack distance.</value>
	public virtual float AttackDistance {
		get {
			return attackDistance;
		}
	}

	/// <summary>
	/// How close before the leader should be trying to track down the player.
	/// </summary>
	[SerializeField]
	protected float trackDistance = 10f;
	/// <summary>
	/// Gets the track distance.
	/// </summary>
	/// <value>The track distance.</value>
	public float TrackDistance {
		get {
			return trackDistance;
		}
	}

	/// <summary>
	/// The default bug count for this leader.
	/// </summary>
	[SerializeField]
	protected int defaultBugCount;
	
	/// <summary>
	/// Gets the count of the bug.
	/// </summary>
	/// <value>The count of the bug.</value>
	public int BugCount {
		get {
			return bugs.Count;
		}
	}

	/// <summary>
	/// The leaders transform.
	/// </summary>
	protected Transform leaderTransform;
	/// <summary>
	/// Gets the leader transform.
	/// </summary>
	/// <value>The leader transform.</value>
	public Transform LeaderTransform {
		get {
			return leaderTransform;
		}
	}

	/// <summary>
	/// The raycast filter.
	/// </summary>
	[SerializeField]
	protected LayerMask checkAgainst;
	/// <summary>
	/// Gets the check against filter.
	/// </summary>
	/// <value>The check against filter.</value>
	public LayerMask CheckAgainst {
		get {
			return checkAgainst;
		}
	}

	/// <summary>
	/// The state machine.
	/// </summary>
	protected StateMachine stateMachine;

	/// <summary>
	/// The bounds of this leaders collider.
	/// </summary>
	protected Bounds colliderBounds;

	/// <summary>
	/// The init level.
	/// </summary>
	protected InitLevel initLevel;

	/// <summary>
	/// The bug material index for this leader.
	/// </summary>
	protected int bugMaterialIndex;

	/// <summary>
	/// Indicates whether the leader aggresively chases the player through the hive.
	/// </summary>
	[SerializeField]
	[Tooltip("Indicates whether the leader aggresively chases the player through the hive.")]
	private bool isAggressive;

	/// <summary>
	/// The initialized mark.
	/// </summary>
	protected bool initialized = false;
	/// <summary>
	/// The currently active mark.
	/// </summary>
	private bool active = false;

	/// <summary>
	/// The despawning mark.
	/// </summary>
	private bool despawning = true;

	/// <summary>
	/// Raycast to ensure we're pooling at the appropriate time.
	/// </summary>
	private RaycastHit2D[] targetRaycast = new RaycastHit2D[1];

	/// <summary>
	/// Gets or sets the target is currently active.
	/// </summary>
	/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
	public  bool Active {
		get {
			return active;
		}
		set {
			active = value;
		}
	}

	/// <summary>
	/// Gets or sets whether or not we are despawning.
	/// </summary>
	/// <value><c>true</c> if despawning; otherwise, <c>false</c>.</value>
	public bool Despawning {
		get {
			return despawning;
		}
		set {
			despawning = value;
		}
	}

	/// <summary>
	/// Gets whether or not we are aggressive.
	/// </summary>
	/// <value><c>true</c> if is aggressive; otherwise, <c>false</c>.</value>
	public bool IsAggressive {
		get {
			return isAggressive;
		}
	}

	/// <summary>
	/// Whether or not the leader is attacking.
	/// </summary>
	protected bool attacking;
	
	/// <summary>
	/// Gets a value indicating whether this instance is attacking.
	/// </summary>
	/// <value><c>true</c> if this instance is attacking; otherwise, <c>false</c>.</value>
	public bool IsAttacking {
		get {
			return attacking;
		}
	}

	/// <summary>
	/// The current count of bugs.
	/// </summary>
	protected int currentBugCount;

	/// <summary>
	/// The leader death action.
	/// </summary>
	private Action leaderDeathAction;
	/// <summary>
	/// Gets or sets the leader death action.
	/// </summary>
	/// <value>The leader death action.</value>
	public Action LeaderDeathAction {
		get {
			return leaderDeathAction;
		}
		set {
			leaderDeathAction = value;
		}
	}

	/// <summary>
	/// Initializes this instance the first time it is spawned in the editor to ensure proper references.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize ();
		leaderTransform = transform;
		stateMachine = GetComponent<StateMachine> ();
	}

	/// <summary>
	/// Initializes the leader. Sets up the bounds of the bugs, lighting materials, path info and the bugs pool.
	/// </summary>
	/// <param name="aManager">The AIManager.</param>
	/// <param name="aInitLevel">The InitLevel reference.</param>
	/// <param name="overridingBugCount">The overriding bug count. Should only use when an enemy requires specific information like the soldier.</param>
	public virtual void InitializeLeader(AIManager aManager, InitLevel aInitLevel, int overridingBugCount = -1)
	{
		manager = aManager;
		initLevel = aInitLevel;

		leaderTransform = transform;
		// Matches materials by name, not by reference; if no name matches, the index is -1 and
		// later AddBug calls will index out of range.
		bugMaterialIndex = System.Array.FindIndex(initLevel.LightingMaterials, m=>(m as Material).name == aManager.GetBugMaterial(enemyType, enemyRank).name);
	
		// Component lookups and collider bounds are cached only once, since pooled leaders are
		// initialized again on each reuse.
		if (!initialized)
		{
			pathRunner = GetComponent<PathRunner> ();
			colliderBounds = GetComponent<BoxCollider2D>().bounds;
			initialized = true;
		}

		// The path runner is reinitialized on every call so a reused leader follows the current
		// path environment.
		if (pathRunner != null)
			pathRunner.PathRunnerInitialize (aManager.CurrentPathEnvironment);
	}

	/// <summary>
	/// Adds the bug given a bug component. Used for the solder leader after it has spawned it's initial first soldier.
	/// </summary>
	/// <returns>The bug.</returns>
	/// <param name="aBug">The bug component.</param>
	protected Bug AddBug (Bug aBug)
	{
		// Does not assign a new CurveData, unlike the pooled overload, so the bug keeps whatever
		// curve state it already had.
		aBug.SpriteRenderer.material = initLevel.LightingMaterials [bugMaterialIndex] as Material;
		aBug.Leader = this;
		bugs.Add (aBug);
		return aBug;
	}

	/// <summary>
	/// Adds the bug via pooling given the enemy type and rank.
	/// </summary>
	/// <returns>The bug.</returns>
	/// <param name="aType">Type.</param>
	/// <param name="aRank">Rank.</param>
	public Bug AddBug (ENEMY_TYPE aType, ENEMY_RANK aRank)
	{
		Bug bug = manager.GetEnemy(aType, aRank, LevelPalette.PALETTE_TYPE.none).BugPool.GetObjectComponent<Bug> ();
		bug.SpriteRenderer.material = initLevel.LightingMaterials [bugMaterialIndex] as Material;
		bug.CurveData = new CurveData();

		bug.Leader = this;
		bugs.Add (bug);
		return bug;
	}

	/// <summary>
	/// Removes the bug from this leader. We are assuming we are removing a dead bug.
	/// </summary>
	/// <param name="aBug">The bug.</param>
	public virtual void RemoveBug (Bug aBug)
	{
		bugs.Remove (aBug);
		// Decrements on every call even if the bug was not in the list, so a duplicate removal
		// undercounts.
		currentBugCount--;

		// If this is the last bug remove this pathing so no more bugs spawn.
		if (bugs.Count <= 0)
		{
			if (leaderDeathAction!= null)
			{
				leaderDeathAction();
			}
			manager.RemovePathLeader(this);
		}
	}

	/// <summary>
	/// Enables the attack. Sets all the bugs in the leader to attack.
	/// </summary>
	public virtual void EnableAttack ()
	{
		attacking = true;
		foreach (Bug bug in bugs)
		{
			bug.SetTarget (target);
			bug.StateMachine.ReceiveMessage ("Attack");
		}
	}

	/// <summary>
	/// Enables the attack. Used if we want a single bug to attack.
	/// </summary>
	/// <param name="aBug">The bug.</param>
	public virtual void EnableAttack (Bug aBug)
	{
		attacking = true;
		aBug.SetTarget (target);
		aBug.StateMachine.ReceiveMessage ("Attack");
	}

	/// <summary>
	/// Disables the attack.
	/// </summary>
	public virtual void DisableAttack ()
	{
		attacking = false;
		for (int i = 0 ; i < bugs.Count ; ++i)
		{
			bugs[i].StateMachine.ReceiveMessage ("IdleLevel");
		}
	}

	/// <summary>
	/// Switchs the target. Sets our new target to all the leaders bugs.
	/// </summary>
	public void SwitchTarget ()
	{
		for (int i = 0 ; i < bugs.Count ; ++i)
		{
			bugs[i].SetTarget (target);
		}
	}

	/// <summary>
	/// Sets the target.
	/// </summary>
	/// <param name="aTarget">The new target's reference.</param>
	/// <param name="aGetHealth">If set to <c>true</c> get health.</param>
	public void SetTarget (GameObject aTarget, bool aGetHealth = true)
	{
		// A null target or the same target is ignored, so this never clears the target and never
		// refreshes health for an unchanged target.
		if (target != aTarget && aTarget != null)
		{
			target = aTarget;
			targetTransform = target.transform;
			if (aGetHealth)
			{
				targetHealth = target.GetComponent<Health>();
			}
		}
	}
	/// <summary>
	/// Determines whether or not you are within a given distance of a target.
	/// </summary>
	/// <returns><c>true</c> if within the given distance, otherwise <c>false</c>.</returns>
	/// <param name="aRange">The given distance.</param>
	public virtual bool TargetDistanceCheck (float aRange)
	{
		// In range and with nothing from checkAgainst on the line between leader and target; a
		// null target always fails.
		if (target != null && VectorUtilities.WithinRange (targetTransform.position, leaderTransform.position, aRange) && Physics2D.LinecastNonAlloc (leaderTransform.position, targetTransform.position, targetRaycast, checkAgainst) == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gets a value indicating whether or not the leader is in an active activation vicinity. This is controlled by whether or not the leader is receiving raycasts or not.
	/// </summary>
	/// <value><c>true</c> if in an active vicinity; otherwise, <c>false</c>.</value>
	public virtual bool InActiveVicinity {
		get {
			return true;
		}
	}
	
	/// <summary>
	/// Gets the position of the target.
	/// </summary>
	/// <returns>The target position.</returns>
	/// <param name="aTransform">The current target's transform.</param>
	public virtual Vector3 GetTargetPosition (Transform aTransform)
	{
		return aTransform.position;
	}

	/// <summary>
	/// Updates the direction of the leader's bugs walk direction.
	/// </summary>
	/// <param name="aDirection">The new direction to face.</param>
	public void UpdateWalkDirection (Vector3 aDirection)
	{
		// The animator takes 2 for facing right and 1 for facing left; zero x counts as left.
		int walk_dir = aDirection.x > 0 ? 2 : 1;
		foreach (Bug bug in bugs)
		{
			bug.Animator.SetInteger ("WalkDirection", walk_dir);
		}
	}

	/// <summary>
	/// Update our despawning state and starts the state transition to idle.
	/// </summary>
	public void Despawn()
	{
		despawning = true;
		stateMachine.ReceiveMessage ("Idle");
	}

	/// <summary>
	/// Put the leader and it's bugs back up the pool.
	/// </summary>
	public override void RePool()
	{
		target = null;
		active = false;
		despawning = true;
		attacking = false;
		if (pathRunner != null)
			pathRunner.ResetPath ();
		// Each bug is sent to IdleLevel before being pooled so it leaves any attack state.
		if (bugs.Count > 0)
		{
			for (int i = 0 ; i < bugs.Count ; ++i)
			{
				bugs[i].StateMachine.ReceiveMessage ("IdleLevel");
				bugs[i].RePool();
			}
		}
		// Ensure this leader's state machine returns back to idle if it isn't already in the idle state. (Similar to a reset)
		if (stateMachine != null && stateMachine.CurrentState.GetType () != typeof(LeaderIdle))
		{
			stateMachine.ReceiveMessage ("Idle");
		}
		// Cleared after the loop, since RePool on a bug must not change the list while it is being
		// iterated.
		bugs.Clear ();
		currentBugCount = 0;
		base.RePool ();
	}
}
