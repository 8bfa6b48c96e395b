using UnityEngine;

/// <summary>
/// Holds shared data for agents using the jetpack modification.
/// Allows the agents' control scripts to work notably simpler.
/// </summary>
public class JetpackSharedData : MonoBehaviour
{
	/// <summary>
	/// The time you can use the jetpack until it resets.
	/// </summary>
	public float initialJetpackTime = 2.0f;
	/// <summary>
	/// The boosters that appear when the jetpack is used.
	/// </summary>
	[SerializeField]
    GameObject boosterLeft;
	/// <summary>
	/// The boosters that appear when the jetpack is used.
	/// </summary>
	[SerializeField]
    GameObject boosterRight;
    /// <summary>
    /// An object used for activating single animated sprite for the hoverpack.
    /// </summary>
	public GameObject hoverEffects;

	/// <summary>
	/// Starts at zero until ResetJetpackTime is called.
	/// </summary>
	float currentJetpackTime;
	bool jetpackActive;
    bool hoverActive;

	public float JetpackTime
    {
        get{ return currentJetpackTime; }
    }

	public GameObject BoosterLeft
	{
		get{ return boosterLeft; }
	}

	public GameObject BoosterRight
	{
		get{ return boosterRight; }
	}

	public bool JetpackActive
	{
		get{ return jetpackActive; }
		set{ jetpackActive = value; }
	}

    public bool HoverActive
    {
        get{ return hoverActive; }
        set{ hoverActive = value; }
    }

	/// <summary>
	/// No clamp is applied, so the remaining time can drop below zero.
	/// </summary>
	public void ReduceJetpackTime( float aAmount )
	{
		currentJetpackTime -= aAmount;
	}

	public void ResetJetpackTime()
	{
		// Refills the fuel to the inspector value, 2 seconds by default.
		currentJetpackTime = initialJetpackTime;
	}
}
