/*
 * Two-step teleport toward the aim direction. ReadyAbility plays the activation animation and
 * sound, and a coroutine slides a placeholder sprite from the player to the blink point before
 * setting ready. While ready, PerformPassiveUpdate keeps the placeholder on the target point. It
 * marks the blink blocked if a 1×1 box there overlaps collisionLayers or the line to it crosses
 * impassableLayers, and it passes that state to the animators. ActivateAbility then either moves
 * the player with explosions at both ends or plays the fail sound, and either way clears ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class QuantumBlink : Utility
{
    private InputWeaponManager weaponManager;

    [SerializeField]
    [Header("Blink Attributes")]
    private SpriteRenderer blinkPlaceholder;

    [SerializeField]
    private float activateAnimationSpeed;

    [SerializeField]
    private float blinkDistance;

    [SerializeField]
    [Tooltip("Layers the player cannot blink into")]
    private LayerMask collisionLayers;

    [SerializeField]
    [Tooltip("Layers the player cannot blink through (Ex. as the Harvester's invisible wall)")]
    private LayerMask impassableLayers;

    [Tooltip("Particle explosion to spawn at blink start and endpoints")]
    [SerializeField]
    private GameObject blinkExplosion;

    private Animator[] animators;

    private RaycastHit2D[] blinkCast = new RaycastHit2D[1];
    private bool blocked;

    [Header("FMOD Events")]
    [EventRef]
    [SerializeField]
    private string activateSoundName;
    [SerializeField]
    [EventRef]
    private string blinkSoundName;
    [SerializeField]
    [EventRef]
    private string failSoundName;

    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);

        if (weaponManager == null)
        {
            weaponManager = player.GetComponent<InputWeaponManager>();
        }

        // The animator list is read from MasterAnimator on every Enable, not only the first.
        animators = GetComponent<MasterAnimator>().animators;
    }

    public override void ReadyAbility()
    {
        foreach (var anim in animators)
        {
            anim.SetTrigger("Activated");
        }

        AudioController.PlayOneShot(activateSoundName, transform.position);

        StartCoroutine(AnimateActivation());
    }

    private IEnumerator AnimateActivation()
    {
        var currentTime = 0f;
        do
        {
            // Progress is in units of the full slide; e.g. activateAnimationSpeed 4 at 60 frames
            // per second reaches 1 in about 15 frames, and Vector3.Lerp clamps any overshoot.
            currentTime += activateAnimationSpeed * NetTime.deltaTime;
            blinkPlaceholder.transform.position = Vector3.Lerp(player.transform.position, player.transform.position + (weaponManager.AimingDirection * blinkDistance), currentTime);
            yield return null;
        }
        while (currentTime < 1f);
        // Ready is only set once the slide ends, so blocked checks and blinking wait for the
        // animation.
        ready = true;
    }

    public override void PerformPassiveUpdate() 
    { 
        base.PerformPassiveUpdate();

        if (ready)
        {
            blocked = false;
            blinkPlaceholder.transform.position = player.transform.position + (weaponManager.AimingDirection * blinkDistance);

            // A box cast with zero distance works as an overlap test of a 1×1 box at the blink
            // point.
            if (Physics2D.BoxCastNonAlloc(player.transform.position + (weaponManager.AimingDirection * blinkDistance), Vector2.one, 0f, Vector2.zero, blinkCast, 0f, collisionLayers) > 0)
            {
                blocked = true;
            }
            else if (Physics2D.LinecastNonAlloc(player.transform.position, player.transform.position + (weaponManager.AimingDirection * blinkDistance), blinkCast, impassableLayers) > 0)
            {
                blocked = true;
            }

            foreach (var anim in animators)
            {
                anim.SetBool("Blocked", blocked);
            }
        }
    }

    public override void ActivateAbility()
    {
        // blocked holds the result of the latest passive update, so it reflects the aim at that
        // update.
        if (!blocked)
        {
            // The base call starts the cooldown, and only successful blinks reach it.
            base.ActivateAbility();
            CreateBlinkExplosion(player.transform.position);
            player.transform.Translate(weaponManager.AimingDirection * blinkDistance);
            CreateBlinkExplosion(player.transform.position);
            AudioController.PlayOneShot(blinkSoundName, transform.position);
        }
        else
        {
            AudioController.PlayOneShot(failSoundName, transform.position);
        }

        // animator is the first MasterAnimator animator stored by the base, and only it receives
        // Deactivated.
        animator.SetTrigger("Deactivated");
        ready = false;
    }

    public void CreateBlinkExplosion(Vector3 position)
    {
        // If no pool exists for the explosion prefab, no explosion is spawned.
        var objectPool = HiveManager.Instance.GetPool(blinkExplosion);

        if (objectPool != null)
        {
            var explosion = objectPool.GetObjectComponent<Explosion>();
            explosion.Setup(gameObject, position, null, new Color());
            explosion.Detonate();
        }
    }

    public override void Reset()
    {
        base.Reset();

        // Cancels a pending blink so the next use starts again from ReadyAbility.
        animator.SetTrigger("Deactivated");
        ready = false;
    }
}
