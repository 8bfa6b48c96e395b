using System.Collections;
using UnityEngine;

/// <summary>
///     Checks to see if objects with this script are grounded.
///     If not, then the object is destroyed.
/// </summary>
public class EnsureGrounded : MonoBehaviour
{
    /// <summary>
    /// Determines what is the ground.
    /// </summary>
    [SerializeField]
    private LayerMask destructibleGroundLayers;

    /// <summary>
    /// Keeps our ground checks to the normal-ish of the gameobject.
    /// </summary>
    [SerializeField]
    private Vector2 groundedDirection;

    /// <summary>
    /// Raises a ray and checks if the object stays grounded.
    /// </summary>
    void Start()
    {
        // A horizontal check direction is flipped by the sign of the x scale, so a mirrored prop
        // still probes toward its wall. Otherwise the direction is flipped by transform.up.y, so
        // an upside-down prop probes toward the ceiling.
        if (groundedDirection.x != 0)
            groundedDirection = (Vector2)((FixedVector2)groundedDirection * FixedMath.Sign((Fixed32)transform.localScale.x));
        else
            groundedDirection = (Vector2)((FixedVector2)groundedDirection * FixedMath.Sign((Fixed32)transform.up.y));

        // Only objects that start out grounded within 1 unit are watched. The rest disable this
        // component for good.
        RaycastHit2D groundRaycast = Physics2D.Raycast(transform.position, groundedDirection, 1f, destructibleGroundLayers);

        if (groundRaycast.collider != null)
            StartCoroutine(ProcessCheck());
        else
            enabled = false;
    }

    /// <summary>
    ///     Checks if the ray sent in the direction of the ground hits a collider that is of the ground layermask.
    ///     If there is no collider then destroy the object.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ProcessCheck()
    {
        while (true)
        {
            RaycastHit2D groundRaycast = Physics2D.Raycast(transform.position, groundedDirection, 1f, destructibleGroundLayers);

            // Losing support asks a state machine to die if one exists, else kills Health, else
            // destroys the object. The loop keeps going, so the same request repeats every 0.1
            // seconds until the object is gone.
            if (groundRaycast.collider == null)
            {
                var stateMachine = GetComponent<StateMachine>();

                if (stateMachine != null)
                    stateMachine.ReceiveMessage("Died");
                else
                {
                    var health = GetComponent<Health>();

                    if (health != null)
                        health.Kill();
                    else
                        Destroy(gameObject);
                }
            }

            yield return NetWaitFor.Seconds(this, 0.1f);
        }
    }
}
