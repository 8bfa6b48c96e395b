/*
 * Drops a hanging icicle once something passes beneath it. Each frame before the fall, Update
 * casts a short ray straight down against tripwireLayers. The first hit starts the Fall coroutine.
 * Fall plays the trigger animations, particles and optional shake sound, and turns on the parent
 * collider's listening. It then waits timeToFall seconds, resets the sprite animator, clears the
 * particles and moves the platform down at fallSpeed units per second. Start must run first,
 * because it caches the platform transform and animator and turns listening off. Nothing shown
 * sets falling back to false, so the icicle trips only once.
 */
using FMODUnity;
using UnityEngine;
using System.Collections;

public class FallingIcicleHazard : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Used for collisions with objects that should make the icicle start falling")]
    private LayerMask tripwireLayers;

    [SerializeField]
    private GameObject platform;

    [SerializeField]
    private Animator debrisAnimator;

    [SerializeField]
    private ParticleSystem triggeredParticles;

    [Tooltip("Parent collider governs the OnCollision behavior of object once falling")]
    [SerializeField]
    private GameObject parentCollider;

    [SerializeField]
    private float timeToFall = 1;

    [SerializeField]
    private float fallSpeed = 1;

    [SerializeField]
    private float tripRayLength = 1;

    [EventRef]
    [SerializeField]
    string shakeSoundPath;

    private Transform platformTransform;

    private bool falling;

    private Animator spriteAnimator;

    private OnCollision parentOnCollision;

    // Use this for initialization
    void Start()
    {
        platformTransform = platform.transform;
        spriteAnimator = platform.GetComponent<Animator>();
        parentOnCollision = parentCollider.GetComponent<OnCollision>();
        // Listening stays off while the icicle hangs, so the parent collider's collision behavior
        // takes effect only after Fall turns it on.
        parentOnCollision.isListening = false;
    }

    // Update is called once per frame
    void Update()
    {
        // If it is not falling, then cast a ray to check if an object will trip the falling behavior
        if (!falling)
        {
            // With tripRayLength 1, any collider on a tripwire layer within one unit below this
            // object's pivot trips the icicle; the cast to Vector2 drops z.
            if (Physics2D.Raycast((Vector2)transform.position, Vector2.down, this.tripRayLength, tripwireLayers).collider != null)
            {
                // The flag is set before the coroutine starts, so later frames skip the raycast
                // and no second Fall is started.
                falling = true;
                StartCoroutine(Fall());
            }
        }
    }

    private IEnumerator Fall()
    {
        if (spriteAnimator != null)
        {
            spriteAnimator.SetTrigger("Triggered");
        }
        debrisAnimator.SetTrigger("Fell Debris");

        parentOnCollision.isListening = true;
        ParticlesController.Play(triggeredParticles);
        if (!string.IsNullOrEmpty(shakeSoundPath))
            AudioController.PlayOneShot(shakeSoundPath, transform.position);

        falling = true;

        // This is the warning phase: the animations, particles and sound run for timeToFall
        // seconds before the descent.
        yield return NetWaitFor.Seconds(this, timeToFall);

        if (spriteAnimator != null)
        {
            spriteAnimator.SetTrigger("Reset");
        }
        ParticlesController.StopAndClear(triggeredParticles);

        // The gravity seems to be negative, so stead of a negative fallSpeed, the value is inverted
        Vector3 startingPosition = platformTransform.position;
        // Only the y of this tracked copy changes, so each frame the platform's x and z are
        // written back to where the fall began.
        Vector3 newPosition = startingPosition;
        while (falling)
        {
            yield return new WaitForEndOfFrame();
            // With fallSpeed 1 and a 0.02 second frame, the icicle drops 0.02 units per frame, or
            // one unit per second.
            newPosition.y -= fallSpeed * NetTime.deltaTime;

            platformTransform.position = newPosition;
        }
    }
}
