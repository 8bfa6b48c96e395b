/*
 * Abstract base for pooled deployables placed by utilities. InitializeUtility caches collision,
 * the animator and a looping FMOD event on first use, and restarts that event on reuse. Activate
 * plays the activation animation, then turns on the activatable object and marks the deployable
 * active. While it is active, Update checks the ground below from time to time and deactivates the
 * deployable once the ground is gone. Deactivation either plays an end-of-life animation, or
 * switches off, stops the sound and drops gibs, then returns the deployable to the pool.
 */
using System.Collections;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public abstract class UtilityDeployable : PoolableObject
{
    [SerializeField]
    [EventRef]
    [Header("FMOD Events")]
    private string utilitySoundName;

    public bool usesAmmo;
    public GameObject ammoType;
    [SerializeField]
    private float groundedCheckRate = 0.5f;
    [SerializeField]
    private float groundCheckLength = 1f;
    [SerializeField]
    private LayerMask groundedLayers;
    [SerializeField]
    private GameObject activatableObject;
    [SerializeField]
    private GameObject[] gibs;
    [HideInInspector]
    public GameObject owningPlayer;
    protected Animator spriteAnimator;
    /// <summary>
    /// Set only at the end of Activate and cleared first in HandleDeactivation. It gates the ground
    /// checks in Update.
    /// </summary>
    protected bool active;

    private Phys2dCollision phys2dCollision;
    private EventInstance utilityEventSound;
    private float currentCheckTime;
    /// <summary>
    /// Tells the first initialization apart from later reuses from the pool.
    /// </summary>
    private bool initialized;

    public virtual void InitializeUtility()
    {
        if (!initialized)
        {
            phys2dCollision = GetComponent<Phys2dCollision>();
            if (phys2dCollision != null)
            {
                phys2dCollision.Initialize(null);
            }

            MasterAnimator animator = GetComponent<MasterAnimator>();
            if (animator != null)
            {
                // Only the first animator in the MasterAnimator receives the triggers used here.
                spriteAnimator = animator.animators[0];
            }

            InitializeFMODsound();
            initialized = true;
        }
        else
        {
            // On reuse the existing event handle is started again, because UnloadFMODEvent stops
            // it but keeps the handle.
            AudioController.Start(utilityEventSound, "state", 0f, new ATTRIBUTES_3D());
        }
    }

    private void InitializeFMODsound()
    {
        utilityEventSound = RuntimeManager.CreateInstance(utilitySoundName);
        AudioController.Start(utilityEventSound, "state", 0f, new ATTRIBUTES_3D());
    }

    protected virtual void Update()
    {
        if (active)
        {
            if (!IsGrounded())
            {
                HandleDeactivation();
            }

            // State 0.2 marks the running phase. Activation sets 0.1 and an end-of-life
            // deactivation sets 0.3.
            AudioController.SetParameterValue(utilityEventSound, "state", 0.2f);
        }
        // The sound's position is updated every frame, whether active or not.
        AudioController.Set3DAttributes(utilityEventSound, transform.position.To3DAttributes());

    }

    public virtual IEnumerator Activate()
    {
        if (spriteAnimator != null)
        {
            spriteAnimator.SetTrigger("Activate");
            AudioController.SetParameterValue(utilityEventSound, "state", 0.1f);
            // Waits for the Activate animation before enabling anything.
            yield return StartCoroutine(MecanimAnimator.WaitForAnimation(spriteAnimator, "Activate", 0, null, this, 0.2f));
        }
        else
        {
            // Without an animator, activation still takes one frame.
            yield return null;
        }

        if (activatableObject != null)
        {
            activatableObject.SetActive(true);
        }

        active = true;
    }

    public virtual void HandleDeactivation(bool aLifespanEnded = false)
    {
        // Cleared first so Update stops ground checks at once.
        active = false;
        // A coroutine cannot start on an inactive object, so an inactive deployable skips the
        // deactivation sequence.
        if (gameObject.activeSelf)
        {
            StartCoroutine(Deactivate(aLifespanEnded));
        }
    }

    private IEnumerator Deactivate(bool aLifespanEnded = false)
    {
        if (activatableObject != null)
        {
            activatableObject.SetActive(false);
        }

        // When the lifespan ends, the Deactivate animation plays and the code waits for states
        // tagged Deactivation. Any other cause, such as losing the ground, turns the deployable
        // off at once, stops the sound and drops gibs.
        if (aLifespanEnded)
        {
            if (spriteAnimator != null)
            {
                spriteAnimator.SetTrigger("Deactivate");
                AudioController.SetParameterValue(utilityEventSound, "state", 0.3f);

                yield return StartCoroutine(MecanimAnimator.WaitForAnimationByTag(spriteAnimator, "Deactivation", 0, null, this, 0.2f));
            }
        }
        else
        {
            if (spriteAnimator != null)
            {
                spriteAnimator.SetTrigger("Turn Off");
                UnloadFMODEvent();
            }
            if (gibs != null && gibs.Length > 0)
            {
                Singleton<LootDropper>.Instance.DropObjects(transform.position, gibs);
            }
        }

        // Every path waits one frame before repooling.
        yield return null;

        RePool();
    }

    public bool IsGrounded()
    {
        currentCheckTime += NetTime.deltaTime;

        // Once the accumulated time reaches groundedCheckRate the ray is cast and the
        // timer resets; before that, the method returns true without casting.
        if (currentCheckTime >= groundedCheckRate)
        {
            currentCheckTime = 0f;
            // For example, with groundedCheckRate 0.5 a ray is cast about twice a second, and only
            // a missed ray reports the deployable as ungrounded.
            return phys2dCollision.CheckDirection(groundCheckLength, (int)groundedLayers, phys2dCollision.BottomPacket).collider != null;
        }

        return true;
    }

    public void MoveToGround()
    {
        RaycastHit2D hit = phys2dCollision.CheckDirection(groundCheckLength, (int)groundedLayers, phys2dCollision.BottomPacket);
        if (hit.collider != null)
        {
            // Snaps the deployable onto the hit point, offset by its vertical extent.
            phys2dCollision.SetVerticalPosition(hit.point, phys2dCollision.Extents.y);
        }
    }

    public override void RePool()
    {
        UnloadFMODEvent();
        base.RePool();
    }

    private void OnDisable()
    {
        UnloadFMODEvent();
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        if (utilityEventSound != null)
        {
            AudioController.Stop(utilityEventSound, "state", 0f, STOP_MODE.IMMEDIATE);
        }
    }
}
