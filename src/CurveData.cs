using UnityEngine;

/// <summary>
/// Leader bug curve data. Used in the soldier leader as it moves about the hive.
/// </summary>
public class CurveData
{

	/// <summary>
	/// The time.
	/// </summary>
	private float time;

	/// <summary>
	/// The bugs current direction.
	/// </summary>
	private int direction;

	/// <summary>
	/// Initializes a new instance of the <see cref="CurveData"/> class.
	/// </summary>
	public CurveData ()
	{
		// Direction is left at zero, the same value Reset uses.
		time = 0f;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="CurveData"/> class.
	/// </summary>
	/// <param name="aTime">The current time.</param>
	/// <param name="aDirection">The current direction.</param>
	public CurveData (float aTime, int aDirection)
	{
		time = aTime;
		direction = aDirection;
	}

	/// <summary>
	/// Gets the time.
	/// </summary>
	/// <value>The time.</value>
	public float Time {
		get {
			return time;
		}
		set {
			time = value;
		}
	}

	/// <summary>
	/// Gets the direction.
	/// </summary>
	/// <value>The direction.</value>
	public int Direction {
		get {
			return direction;
		}
		set {
			direction = value;
		}
	}

	/// <summary>
	/// Reset this instance time and direction.
	/// </summary>
	public void Reset ()
	{
		time = 0f;
		direction = 0;
	}
}
