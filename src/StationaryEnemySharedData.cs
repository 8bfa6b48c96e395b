using UnityEngine;

/// <summary>
/// Stationary enemy shared data. Shared data for a stationary entity that generally acts as one of two deaths.
/// </summary>
public class StationaryEnemySharedData : MonoBehaviour
{
	/// <summary>
	/// Radius to search for the given target. If the target is within range than begin attacking.
	/// </summary>
	[Tooltip("Radius to search for the given target. If the target is within range than begin attacking.")]
	[SerializeField]
	private float searchRadius = 10f;

	/// <summary>
	/// How often the object searches for the target.
	/// </summary>
	[Tooltip("How often the object searches for the target.")]
	[SerializeField]
	private float searchRate = 2f;

	/// <summary>
	/// Whether or not this object can turn around, usually not in an enclosed space.
	/// </summary>
	[SerializeField]
	private bool canTurn;

	/// <summary>
	/// The layers to check against to confirm that we are a valid target.
	/// </summary>
	[SerializeField]
	private LayerMask targetLayers;

	/// <summary>
	/// The animator that controls all the animations for this object.
	/// </summary>
	[SerializeField]
	private Animator animator;

	/// <summary>
	/// The current target GameObject.
	/// </summary>
	private GameObject target;

	/// <summary>
	/// The current target's health.
	/// </summary>
	private Health targetHealth;

	/// <summary>
	/// Whether or not this object is currently turning.
	/// </summary>
	private bool isTurning;  

	/// <summary>
	/// Whether or not the current turn direction is left, false is right.
	/// </summary>
	private bool isTurningLeft; 

	/// <summary>
	/// Whether or not the object is facing left. Used to calculate the next turn.
	/// </summary>
	private bool isFacingLeft = true;

	/// <summary>
	/// The left scale of this object, used to transform the facing direction.
	/// </summary>
	private Vector3 leftScale = new Vector3(1.0f, 1.0f, 1.0f);

	/// <summary>
	/// The right scale of this object, used to transform the facing direction.
	/// </summary>
	private Vector3 rightScale = new Vector3(-1.0f, 1.0f, 1.0f);

	/// <summary>
	/// Gets the target search radius.
	/// </summary>
	/// <value>The search radius.</value>
	public float SearchRadius {
		get {
			return searchRadius;
		}
	}

	/// <summary>
	/// Gets the search rate.
	/// </summary>
	/// <value>The search rate.</value>
	public float SearchRate {
		get {
			return searchRate;
		}
	}

	/// <summary>
	/// Gets the target layers.
	/// </summary>
	/// <value>The target layers.</value>
	public LayerMask TargetLayers {
		get {
			return targetLayers;
		}
	}

	/// <summary>
	/// Gets or sets the target and it's health componenet.
	/// </summary>
	/// <value>The target.</value>
	public GameObject Target {
		get {
			return target;
		}
		set {
			// A null value throws here; the health is read before the target is stored.
			targetHealth = value.GetComponent<Health>();
			target = value;
		}

	}

	/// <summary>
	/// Gets the target's health.
	/// </summary>
	/// <value>The target health.</value>
	public Health TargetHealth {
		get {
			return targetHealth;
		}
	}
	/// <summary>
	/// Gets the animator controlling the animations for this object.
	/// </summary>
	/// <value>The animator.</value>
	public Animator Animator {
		get {
			return animator;
		}
	}

	/// <summary>
	/// Gets a value indicating whether or not this object can turn around.
	/// </summary>
	/// <value><c>true</c> if this instance can turn; otherwise, <c>false</c>.</value>
	public bool CanTurn {
		get {
			return canTurn;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is facing left.
	/// </summary>
	/// <value><c>true</c> if this instance is facing left; otherwise, <c>false</c>.</value>
	public bool IsFacingLeft {
		get {
			return isFacingLeft;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is turning.
	/// </summary>
	/// <value><c>true</c> if this instance is turning; otherwise, <c>false</c>.</value>
	public bool IsTurning {
		get {
			return isTurning;
		}
	}

	/// <summary>
	/// Begins the turn based on the given direction.
	/// </summary>
	/// <param name="aTurnLeft">If set to <c>true</c> turn left.</param>
	public void BeginTurn (bool aTurnLeft)
	{
		isTurning = true;
		isTurningLeft = aTurnLeft;
		// Only records the intended direction; the facing and scale change when EndTurn is called.
		animator.SetTrigger ("Turn");
	}

	/// <summary>
	/// Ends the turning sequence and starts idling.
	/// </summary>
	public void EndTurn ()
	{
		if (isTurningLeft)
		{
			isFacingLeft = true;
			// Setting the whole scale replaces any other scale on this object with one.
			transform.localScale = leftScale;
		}
		else
		{
			isFacingLeft = false;
			transform.localScale = rightScale;
		}
		animator.SetTrigger ("Idle");
		isTurning = false;
	}
}
