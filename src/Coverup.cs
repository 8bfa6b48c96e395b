/*
 * Plays a reveal animation while anything on the trigger layers overlaps this object's collider
 * area, and reverses it when nothing does. Start captures the collider bounds once, so the checked
 * area stays put even if the object later moves. Update polls every frame but only sets the
 * animator's "reveal" bool when the state changes.
 */
using UnityEngine;

public class Coverup : MonoBehaviour {

    [SerializeField]
    private LayerMask triggerLayers;
    [SerializeField]
    private Animator coverupAnimator;

    private Collider2D[] currentCollisions;

    private bool revealed;

    private Vector2 overlapMin;
    private Vector2 overlapMax;
    // Use this for initialization
    void Start ()
    {
        if (coverupAnimator == null)
        {
            coverupAnimator = GetComponent<Animator>();
        }

        // One slot is enough because only whether the hit count exceeds zero is used.
        currentCollisions = new Collider2D[1];

        Collider2D myCollider = GetComponent<Collider2D>();

        overlapMin = new Vector2(myCollider.bounds.min.x, myCollider.bounds.min.y);
        overlapMax = new Vector2(myCollider.bounds.max.x, myCollider.bounds.max.y);
    }
	
	// Update is called once per frame
	void Update()
    {
        if (Physics2D.OverlapAreaNonAlloc(overlapMin, overlapMax, currentCollisions, (int)triggerLayers) > 0)
        {
            if(!revealed)
            {
                revealed = true;
                coverupAnimator.SetBool("reveal", revealed);
            }
        }
        else if(revealed)
        {
            revealed = false;
            coverupAnimator.SetBool("reveal", revealed);
        }
    }
}
