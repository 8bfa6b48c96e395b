/*
 * Triggers the off-screen marker sonar for sonarTime seconds, with an animation and a one-shot
 * sound. The base ActivateAbility then either starts the cooldown or runs ReduceLifespan, and the
 * countdown ends by starting the cooldown and switching the sonar off.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class SonarPulse : Utility
{
    [Tooltip("Time that the sonar mapping will stay active")]
    [SerializeField]
    private float sonarTime = 5f;

    [Header("FMOD Events")]
    [SerializeField]
    [EventRef]
    private string sonarSoundName;

    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);

        activated = false;
    }

    /// <summary>
    /// Activates the map highlight
    /// </summary>
    public override void ActivateAbility()
    {
        // Stops an earlier countdown so that only one can be running.
        if (lifespanCoroutine != null)
        {
            StopCoroutine(lifespanCoroutine);
            lifespanCoroutine = null;
        }

        HiveManager.Instance.GameUI.OffscreenMarkerController.ActivateSonar(sonarTime);
        animator.SetTrigger("Activate");
        AudioController.PlayOneShot(sonarSoundName, gameObject.transform.position);

        // The base starts the lifespan countdown only if activated is true and abilityLifespan is
        // positive; otherwise it starts the cooldown.
        base.ActivateAbility();
    }

    protected override IEnumerator ReduceLifespan()
    {
        yield return StartCoroutine(base.ReduceLifespan());

        while (currentLifespan > 0)
        {
            // The countdown starts from abilityLifespan, which the base sets, independent of
            // sonarTime.
            currentLifespan -= NetTime.deltaTime;
            playerUI.UpdateCooldownSlider(currentLifespan, abilityLifespan);
            yield return null;
        }

        StartCooldown();
        // Switches the sonar off when the lifespan ends, even if sonarTime has not yet run out.
        HiveManager.Instance.GameUI.OffscreenMarkerController.DeactivateSonar();
    }

    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);
    }
}
