/*
 * Drives a hovering boss minion that blinks between scene markers tagged "DelphiMarker", hovers
 * around the current marker and fires bursts of projectiles at living players and the backpack.
 * Initialize must run before Activate. After that, Update ticks a blink timer and an attack timer
 * while the unit is active and not stunned, and FinishBlink, called from outside, completes each
 * teleport. The shield from Health is sized by player count. When Health invokes the registered
 * callback, a coroutine stuns the unit and removes its collider, then refills the shield later.
 * Separate entry points play the intro, raise the unit, and beam it out while stopping the looping
 * hover sound.
 */
using UnityEngine;

public class DelphiController : MonoBehaviour
{
    [Header("Shield")]
    [SerializeField]
    private Animator shieldAnimator;
    [SerializeField]
    private float shieldRegenerationTime = 10f;
    [SerializeField]
    private float shieldHealth1P;
    [SerializeField]
    private float shieldHealth2P;
    [SerializeField]
    private float shieldHealth3P;
    [SerializeField]
    private float shieldHealth4P;

    [Header("Movement"), Tooltip("Lower is faster")]
    [SerializeField]
    private float hoverSpeed;
    [SerializeField]
    private float hoverRadius;
    [SerializeField]
    private float blinkRate;

    [Header("Attack")]
    [SerializeField]
    private GameObject projectilePrefab;
    [SerializeField]
    private float force;
    [SerializeField]
    private int burstAmount = 3;
    [SerializeField]
    private float burstInterval = 0.25f;
    [SerializeField]
    private float attackRate;

    [Header("Beaming")]
    [SerializeField]
    private GameObject beamPrefab;
    [SerializeField]
    private Material beamMaterial;
    [SerializeField]
    private Color beamColor;
    [SerializeField]
    private float timeToBeamOut = 3f;
    [SerializeField]
    private GameObject[] disableOnBeamOut;

    [SerializeField, FMODUnity.EventRef, Header("FMOD")]
    private string hoverSoundPath;
    [FMODUnity.EventRef]
    private FMOD.Studio.EventInstance hoverSound;

    [SerializeField, FMODUnity.EventRef]
    private string shootSoundPath;

    /// <summary>
    /// Filled once in Initialize with every object tagged "DelphiMarker". currentBlinkIndex and
    /// previousBlinkIndex index into it, and both start at 0.
    /// </summary>
    private GameObject[] blinkLocations;
    private ObjectPool projectilePool;
    private Animator animator;
    private Health health;
    private Vector2 velocity;
    private new Collider2D collider;

    private Vector3 targetPosition = Vector3.zero;
    /// <summary>
    /// Set only during shield regeneration. While it is true, Update neither moves the unit nor
    /// advances the attack timer.
    /// </summary>
    private bool stunned;
    private bool active;
    /// <summary>
    /// blinking stays true from StartBlink until FinishBlink, and hovering pauses in between.
    /// attacking blocks a new blink from starting but does not stop hovering.
    /// </summary>
    private bool blinking;
    private bool attacking;
    private int currentBlinkIndex;
    private int previousBlinkIndex;

    private float currentAttackTime;
    private float currentBlinkTime;

    public void Initialize()
    {
        health = GetComponent<Health>();
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();

        blinkLocations = GameObject.FindGameObjectsWithTag("DelphiMarker");

        // Reuses a pool already registered for the projectile prefab. Otherwise it builds one on a
        // new object, sized by the prefab's PoolableObject.poolSize.
        projectilePool = HiveManager.Instance.GetPool(projectilePrefab);
        if (projectilePool == null)
        {
            GameObject poolCreator = new GameObject("Delphi projectile pool");
            projectilePool = poolCreator.AddComponent<ObjectPool>();
            projectilePool.Initialize<Projectile>(projectilePrefab, projectilePrefab.GetComponent<PoolableObject>().poolSize, false);
        }

        // StartShieldRegeneration is handed to Health as the callback that begins the
        // stun-and-refill cycle.
        health.InitializeShield(GetShieldHealth(), StartShieldRegeneration, shieldAnimator);

        // Both blink indices are still 0 here, so the first hover target circles the first marker
        // found.
        targetPosition = GetTargetHoverPosition();
        // Starts facing left, matching the negative-x scale that FinishBlink uses when the Queen
        // lies to the left.
        transform.localScale = new Vector3(-1f, 1f, 1f);

        hoverSound = FMODUnity.RuntimeManager.CreateInstance(hoverSoundPath);
        // Starts the looping hover event with its "state" parameter at 0. ProcessHover raises it
        // to 1 once movement begins.
        AudioController.Start(hoverSound, "state", 0f, new FMOD.ATTRIBUTES_3D());
    }

    public void Activate()
    {
        // Priming the timer at blinkRate means the first active Update exceeds it and blinks at
        // once, unless a burst is in progress.
        currentBlinkTime = blinkRate;
        active = true;
    }
    
    private void Update()
    {
        if(active && !stunned)
        {
            // A failed mission switches the unit off for good here, since only Activate sets
            // active again.
            if(HiveManager.Instance.IsMissionFailed)
            {
                active = false;
                return;
            }

            if(!blinking)
            {
                // The blink timer advances only between blinks, and StartBlink zeroes it.
                // blinkRate is therefore counted from the end of the previous blink.
                currentBlinkTime += NetTime.deltaTime;
                // If the interval elapses while a burst is firing, the unit keeps hovering and
                // blinks on the first frame after the burst ends.
                if(currentBlinkTime > blinkRate && !attacking)
                {
                    StartBlink();
                }
                else
                {
                    ProcessHover();
                }
            }

            currentAttackTime += NetTime.deltaTime;
            // The attack timer keeps running mid-blink and is zeroed when a burst starts, so
            // attackRate spans from one burst start to the next.
            if(currentAttackTime >= attackRate)
            {
                currentAttackTime = 0f;
                StartCoroutine(ProcessAttack());
            }
        }
    }

    /// <summary>
    /// Redraws until the index differs from both the current and the previous marker, so the unit
    /// never returns to either of its last two spots. The move itself waits for FinishBlink.
    /// </summary>
    private void StartBlink()
    {
        currentBlinkTime = 0f;

        int index = 0;

        do
        {
            index = NetRandom.Range(0, blinkLocations.Length);
        }
        while (currentBlinkIndex == index || previousBlinkIndex == index);

        previousBlinkIndex = currentBlinkIndex;
        currentBlinkIndex = index;
        blinking = true;
        animator.SetTrigger("Blink");
    }

    /// <summary>
    /// Always clears blinking, but moves the unit only if it is still active, so a deactivated unit
    /// stays where it is.
    /// </summary>
    public void FinishBlink()
    {
        blinking = false;

        if(active)
        {
            transform.position = blinkLocations[currentBlinkIndex].transform.position;

            // Takes the sign of the Queen's x minus the unit's own x. A negative result means the
            // Queen is to the left and gives scale (-1,1,1); zero or positive faces right.
            int direction = (int)FixedMath.Sign((Fixed32)HiveManager.Instance.Queen.transform.position.x - (Fixed32)transform.position.x);
            transform.localScale = direction < 0 ? new Vector3(-1f, 1f, 1f) : new Vector3(1f, 1f, 1f);

            targetPosition = GetTargetHoverPosition();
        }
    }

    private void ProcessHover()
    {
        // Once within 2 units of the target, a fresh point is picked on the circle around the
        // current marker, so the unit keeps wandering around it.
        if(VectorUtilities.WithinRange(targetPosition, transform.position, 2f))
        {
            targetPosition = GetTargetHoverPosition();
        }

        // Uses hoverSpeed as the smoothing time, no maximum speed and the networked delta time.
        // velocity carries between frames through the ref field.
        transform.position = Vector2.SmoothDamp(transform.position, targetPosition, ref velocity, hoverSpeed, float.MaxValue, NetTime.deltaTime);

        AudioController.Set3DAttributes(hoverSound, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
        AudioController.SetParameterValue(hoverSound, "state", 1f);
    }

    /// <summary>
    /// Returns a point exactly hoverRadius from the current marker in a random direction. For
    /// example, marker (4,2), radius 1.5 and direction (0,1) give (4,3.5).
    /// </summary>
    private Vector3 GetTargetHoverPosition()
    {
        return blinkLocations[currentBlinkIndex].transform.position + (Vector3)NetRandom.onUnitCircle * hoverRadius;
    }

    /// <summary>
    /// Each of burstAmount rounds fires one projectile at each player whose health is above zero.
    /// It also fires one at the backpack when the backpack exists, is not dying and is not held.
    /// Each round then waits burstInterval. With the defaults, two living players and a free
    /// backpack receive 9 projectiles over 0.75 s.
    /// </summary>
    private System.Collections.IEnumerator ProcessAttack()
    {
        attacking = true;

        for(int i = 0; i < burstAmount; i++)
        {
            foreach(PlayerDescription description in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                if(description.PlayerSharedData.Health.health > 0f)
                {
                    Projectile proj = projectilePool.GetObjectComponent<Projectile>();
                    proj.transform.position = transform.position;
                    proj.Launch(force, description.Player);

                    AudioController.PlayOneShot(shootSoundPath, transform.position);
                }
            }

            BackpackController backpack = HiveManager.Instance.Backpack;
            if(backpack != null && !backpack.IsInDeath && !backpack.IsHeld)
            {
                Projectile proj = projectilePool.GetObjectComponent<Projectile>();
                proj.transform.position = transform.position;
                proj.Launch(force, backpack.gameObject);

                AudioController.PlayOneShot(shootSoundPath, transform.position);
            }
            yield return NetWaitFor.Seconds(this, burstInterval);
        }

        attacking = false;
    }

    private void StartShieldRegeneration()
    {
        StartCoroutine(ProcessShieldRegeneration());
    }

    /// <summary>
    /// For shieldRegenerationTime seconds the unit is invincible, stunned and has no collider. The
    /// collider and animation are restored before the shield is refilled and invincibility is
    /// lifted.
    /// </summary>
    private System.Collections.IEnumerator ProcessShieldRegeneration()
    {
        health.isInvincible = true;
        stunned = true;
        animator.SetTrigger("Stunned");
        collider.enabled = false;

        yield return NetWaitFor.Seconds(this, shieldRegenerationTime);

        collider.enabled = true;
        animator.SetTrigger("Recover");
        health.FillShield();
        stunned = false;
        health.isInvincible = false;
    }

    /// <summary>
    /// Picks the shield value for the current player count. Any count other than 1 to 4 falls back
    /// to 1.
    /// </summary>
    private float GetShieldHealth()
    {
        switch(Singleton<GameInfoManager>.Instance.PlayerDescriptionCount)
        {
            case 1:
                return shieldHealth1P;

            case 2:
                return shieldHealth2P;

            case 3:
                return shieldHealth3P;

            case 4:
                return shieldHealth4P;

            default:
                return 1f;
        }
    }

    public void TriggerIntro()
    {
        animator.SetTrigger("Activate");
    }

    public void StartRaising()
    {
        StartCoroutine(RaiseUp());
    }

    /// <summary>
    /// Adding half the delta time each frame makes t reach 1 after two seconds, lifting the unit
    /// 2.5 units from its start. Lerp clamps t, so the last frame lands exactly on the raised
    /// position.
    /// </summary>
    private System.Collections.IEnumerator RaiseUp()
    {
        Vector2 startPosition = transform.position;
        Vector2 raisedPosition = startPosition + (Vector2.up * 2.5f);
        float time = 0f;
        
        do
        {
            time += NetTime.deltaTime / 2f;
            transform.position = Vector3.Lerp(startPosition, raisedPosition, time);
            yield return null;
        }
        while (time < 1f);
    }

    public void StartBeamOut()
    {
        // Checks the tag of layer 0's current state so the Stunned trigger is not set again when
        // the unit already shows as stunned.
        if(!animator.GetCurrentAnimatorStateInfo(0).IsTag("Stunned"))
        {
            animator.SetTrigger("Stunned");
        }

        StartCoroutine(ProcessBeamOut());
    }

    /// <summary>
    /// The sequence takes timeToBeamOut plus one second. It spawns a recoloured beam effect, hides
    /// the listed objects after 0.5 s (skipping null entries), and after another 0.5 s stops the
    /// hover sound and starts the beam-out.
    /// </summary>
    private System.Collections.IEnumerator ProcessBeamOut()
    {
        yield return NetWaitFor.Seconds(this, timeToBeamOut);

        GameObject beamOutObject = Instantiate(beamPrefab, gameObject.transform.position, Quaternion.identity);
        BeamOut beamOut = beamOutObject.GetComponent<BeamOut>();
        beamOut.ColorizeBeamEffects(beamMaterial, beamColor);

        yield return NetWaitFor.Seconds(this, 0.5f);

        foreach(GameObject objectToDisable in disableOnBeamOut)
        {
            if(objectToDisable != null)
            {
                objectToDisable.SetActive(false);
            }
        }

        yield return NetWaitFor.Seconds(this, 0.5f);

        UnloadFMODEvent();

        beamOut.StartBeamOut();
    }

    private System.Collections.IEnumerator HideDuringBeamout()
    {
        yield return NetWaitFor.Seconds(this, 0.25f);
       
    }

    /// <summary>
    /// Only halts Update. Coroutines already running, such as a burst or a regeneration, keep
    /// going.
    /// </summary>
    public void Deactivate()
    {
        active = false;
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    /// <summary>
    /// Stops the hover event immediately. Both the beam-out and OnDestroy call this, so the loop
    /// ends in either case.
    /// </summary>
    private void UnloadFMODEvent()
    {
        if (hoverSound != null)
        {
            AudioController.Stop(hoverSound, "state", 0f, FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
