using UnityEngine;
using System.Collections;

/// <summary>
/// Laughing stalker ememy controller class.
/// </summary>
public class LaughingStalkerSharedData : MonoBehaviour {

	/// <summary>
	/// Distance to the target upon spawning
	/// </summary>
	[Tooltip("Distance to the target upon spawning")]
	[SerializeField]
	private float spawningDistance;

	/// <summary>
	/// Explosion for blinking.
	/// </summary>
	[SerializeField]
	private GameObject blinkExplosion;

	/// <summary>
	/// Current target's game object.
	/// </summary>
	private GameObject target;
	/// <summary>
	/// Current target's health.
	/// </summary>
	private Health targetHealth;
	

	/// <summary>
	/// Current new target's targeting type.
	/// </summary>
	[SerializeField]
	private TARGETING_TYPE targetingType = TARGETING_TYPE.Backpack;
	/// <summary>
	/// Current new target's targeting mode.
	/// </summary>
	[SerializeField]
	private TARGETING_MODE targetingMode = TARGETING_MODE.ShortestDistance;

	/// <summary>
	/// The ready time. Once in the passive state how long before the stalker can chase.
	/// </summary>
	[Tooltip("Once spawning how long the stalker takes to be ready to chase.")]
	[SerializeField]
	private float readyTime = 0.5f;

	/// <summary>
	/// Gets or sets the target.
	/// </summary>
	/// <value>The target.</value>
	public GameObject Target {
		get {
			return target;
		}
		set {
			target = value;
			// A null value clears the target but leaves the previous health reference in place;
			// only a non-null target refreshes it.
			if (target != null) {
				targetHealth = target.GetComponent<Health> ();
			}
		}
	}
	
	/// <summary>
	/// Gets the target's health.
	/// </summary>
	/// <value>The target's health.</value>
	public Health TargetHealth {
		get {
			return targetHealth;
		}
	}

	/// <summary>
	/// The stalker's health.
	/// </summary>
	private Health health;
	
	/// <summary>
	/// Gets the stalker's health.
	/// </summary>
	/// <value>The stalker's health.</value>
	public Health Health {
		get {
			if (health == null) {
				health = GetComponent<Health>();
			}
			return health;
		}
	}

	/// <summary>
	/// The animator.
	/// </summary>
	private Animator animator;
	
	/// <summary>
	/// Gets the animator.
	/// </summary>
	/// <value>The animator.</value>
	public Animator Animator
	{
		get
		{
			if (animator == null)
			{
				// Uses the first animator of the MasterAnimator; the MasterAnimator must exist
				// with at least one animator, or this throws.
				animator = GetComponent<MasterAnimator>().animators[0];
			}
			return animator;
		}
	}

	/// <summary>
	/// Whether or not the stalker is recovering.
	/// </summary>
	private bool recovering = false;
	
	/// <summary>
	/// Gets whether or not the stalker is recovering.
	/// </summary>
	/// <value><c>true</c> if recovering; otherwise, <c>false</c>.</value>
	public bool Recovering {
		get {
			return recovering;
		}
	}
	
	/// <summary>
	/// Whether or not the stalker is in transition.
	/// </summary>
	private bool inTransition = false;
	
	/// <summary>
	/// Gets whether or not the stalker is in transition.
	/// </summary>
	/// <value><c>true</c> if in transition; otherwise, <c>false</c>.</value>
	public bool InTransition {
		get {
			return inTransition;
		}
	}
	
	/// <summary>
	/// Whether or not it is attacking.
	/// </summary>
	private bool attacking = false;
	
	/// <summary>
	/// Gets or sets whether or not it is attacking.
	/// </summary>
	/// <value><c>true</c> if attacking; otherwise, <c>false</c>.</value>
	public bool Attacking {
		get {
			return attacking;
		}
		set {
			attacking = value;
		}
	}

	/// <summary>
	/// Update this instance, requires the Intensity and Stalker parameters to be around.
	/// </summary>
	void Update()
	{
		// Keep the music in its stalker mode while the stalker is active.
		if (this.gameObject.activeSelf)
		{
			// Runs every frame while active, so any other writer of these music parameters is
			// overridden until this object is disabled.
			AudioController.MusicEvent.setParameterValue("Intensity", 0f);
			AudioController.MusicEvent.setParameterValue("Stalker", 1f);
		}
	}

	/// <summary>
	/// Start chasing a player.
	/// </summary>
	public void StartChase()
	{
		// The object must be active before StartCoroutine, since Unity refuses to start a
		// coroutine on an inactive object.
		this.gameObject.SetActive (true);
		recovering = false;
		StartCoroutine (ProcessChase ());
	}
	
	/// <summary>
	/// Process the chase.
	/// </summary>
	private IEnumerator ProcessChase()
	{
		yield return NetWaitFor.Seconds (this,readyTime);
		FindTarget ();
		// Keeps polling once per frame until a target is found; the chase never continues while no
		// target is available.
		while (target == null) {
			FindTarget();
			yield return null;
		}
		AudioController.PlayOneShot("event:/Aliens/ALIEN_LAUGHING_INITIATE", Vector3.zero);
		// Places the stalker on a circle of radius spawningDistance around the target, e.g. a
		// distance of 6 with the target at (10, 4) gives a point 6 units from (10, 4).
		Vector3 startingPosition = NetRandom.onUnitCircle * spawningDistance + (Vector2)target.transform.position;
		// The unit circle offset is two-dimensional, so z is forced to zero to keep the stalker on
		// the gameplay plane.
		startingPosition.z = 0f;
		transform.position = startingPosition;
		StateMachine stateMachine = GetComponent<StateMachine> ();
		stateMachine.ReceiveMessage ("Finished");
	}

	/// <summary>
	/// Recover, similar to reset.
	/// </summary>
	public void Recover()
	{
		inTransition = false;
		target = null;
		targetHealth = null;
		recovering = true;
	}
	
	/// <summary>
	/// Recovers after attacking.
	/// </summary>
	public void RecoverAfterAttack()
	{
		inTransition = true;
		// Moves the stalker far from the play area so it is out of view while it recovers.
		transform.position = new Vector3 (500f,500f,transform.position.z);
		target = null;
		targetHealth = null;
		StartCoroutine (ProcessAttackRecovery ());
	}
	
	/// <summary>
	/// Processes the attack recovery.
	/// </summary>
	private IEnumerator ProcessAttackRecovery()
	{
		// Waits one frame so the move and cleared target take effect before the state machine is
		// reset.
		yield return null;
		inTransition = false;
		StateMachine stateMachine = GetComponent<StateMachine> ();
		stateMachine.ReceiveMessage ("Reset");
	}

	/// <summary>
	/// Finds the target.
	/// </summary>
	public void FindTarget()
	{
		// This allows us to target given the target type and the target mode. 
		Target = HiveManager.Instance.AIManager.RequestNewTarget (this.gameObject, targetingMode, targetingType);
	}

	/// <summary>
	/// Creates a blink explosion.
	/// </summary>
	public void CreateBlinkExplosion() 
	{
		ObjectPool explosionPool = HiveManager.Instance.GetPool (blinkExplosion);
		if (explosionPool != null)
		{
			Explosion explosion = explosionPool.GetObjectComponent<Explosion>();
			explosion.Setup(this.gameObject, transform.position, null , Color.clear);
			explosion.Detonate(true);
		}
	}

	/// <summary>
	/// Ensures optimization of sound. Disables stalker sound parameter. 
	/// </summary>
	private void OnDisable()
	{
		// The Update loop holds Stalker at 1 only while active, so disabling must clear it or the
		// music stays in stalker mode.
		AudioController.MusicEvent.setParameterValue("Stalker", 0f);
	}
}
