/*
 * Egg pouch on the Caretaker. It gives the side it faces as an angle and the half-size of its
 * collider for position spread, and it has a shield that switches the object's tag between
 * Untagged and Weakpoint.
 */
using UnityEngine;

public class CaretakerEggPouch : MonoBehaviour 
{
    /// <summary>
    /// Flag values combine by bitwise OR, so left_top is 1 | 2 = 3 and all is 1 | 2 | 4 = 7.
    /// </summary>
    [System.Flags]
    public enum SIDE
    {
        none = 0,
        left = 1,
        top = 2,
        right = 4,

        left_top = 3,
        left_right = 5,
        top_right = 6,

        all = 7,
    }

    [SerializeField]
	private SIDE side;
	[SerializeField]
	private float angleVariance;

    private Vector2 positionVariance;
    private bool shielded = true;

    public SIDE Side
    {
        get { return side; }
    }

    public float Angle
    {
        get
        {
            // Only single sides have their own angle; none and every combined value fall to the
            // default of 0, the same as right.
            switch (side)
            {
            case SIDE.left:
                return 180f;
            case SIDE.top:
                return 90f;
            case SIDE.right:
                return 0f;
            default:
                return 0f;
            }
                
        }
    }

    public bool Shielded
    {
        get { return shielded; }
    }

    public Vector2 PositionVariance
    {
        get { return positionVariance; }
    }

    public float AngleVariance
    {
        get { return angleVariance; }
    }

    void Start()
	{
        // Bounds extents are half of the collider's world-space box, so a 2 × 1 box gives (1,
        // 0.5). The value is read once at Start, and its z part is dropped.
        positionVariance = GetComponent<Collider2D>().bounds.extents;
	}

    public void ActivateShield(bool aActivate = true)
    {
        shielded = aActivate;
        if (aActivate)
        {
            gameObject.tag = "Untagged";
        }
        else
        {
            gameObject.tag = "Weakpoint";
        }
    }
}
