/*
 * Extends ShooterHazard so its sprite animator runs only while a target is near. Start turns the
 * animator off after the base setup. Update then re-checks a circle of vicinityRadius every
 * vicinityCheckRate seconds.
 */
using UnityEngine;

public class LavaShooterHazard : ShooterHazard
{
    [SerializeField]
    private float vicinityRadius;

    [SerializeField]
    private float vicinityCheckRate;

    [Tooltip("Layers that when within the vicinity of this object will activate said object")]
    [SerializeField]
    private LayerMask targetLayers;

    private float currentVicinityCheckTime;

    protected override void Start()
    {
        base.Start();
        spriteAnimator.enabled = false;
    }

    private void Update()
    {
        // The timer starts at 0, so the first vicinity check runs on the first frame.
        currentVicinityCheckTime -= NetTime.deltaTime;

        if (currentVicinityCheckTime <= 0)
        {
            spriteAnimator.enabled = NetPhysics.OverlapCircleAny(transform.position, vicinityRadius, targetLayers);
            currentVicinityCheckTime = vicinityCheckRate;
        }
    }
}
