/*
 * Makes hovering a toggle. ActivateAbility alternates between telling the player's state machine
 * "Hover" and "TellToFall" and switches the hover effects and the FMOD "state" parameter with it.
 * The base ActivateAbility then starts ReduceLifespan when hovering was just turned on and
 * abilityLifespan is positive, and otherwise starts the cooldown. When the countdown expires, it
 * starts the cooldown and forces a fall.
 */
using System.Collections;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class InfinityJetpack : Utility
{
    private StateMachine playerStateMachine;

    private JetpackSharedData jetpackData;

    [Header("FMOD Events")]
    [SerializeField]
    [EventRef]
    private string utilitySoundName;
    private EventInstance utilityEventSound;

    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);

        if (aInitialEnable)
        {
            // Clearing this on first enable makes the first press turn hovering on.
            activated = false;
            jetpackData = player.GetComponent<JetpackSharedData>();

            if (playerStateMachine == null)
            {
                playerStateMachine = player.GetComponent<StateMachine>();
            }

            utilityEventSound = RuntimeManager.CreateInstance(utilitySoundName);
        }

        AudioController.Start(utilityEventSound, "state", 0f);
    }

    public override void ActivateAbility()
    {
        // With jetpacks disabled for the level the press is ignored entirely, and no cooldown
        // starts.
        if (!HiveManager.Instance.LevelSharedData.JetpacksEnabled)
            return;

        // Stops an earlier countdown so that turning hover off by hand cannot leave it running to
        // zero and forcing a second fall and cooldown.
        if (lifespanCoroutine != null)
        {
            StopCoroutine(lifespanCoroutine);
            lifespanCoroutine = null;
        }

        AudioController.Set3DAttributes(utilityEventSound, RuntimeUtils.To3DAttributes(transform.position));

        if (!activated)
        {
            playerSharedData.PhysSharedData.IsHovering = true;
            playerStateMachine.ReceiveMessage("Hover");
            jetpackData.hoverEffects.SetActive(true);
            AudioController.SetParameterValue(utilityEventSound, "state", 0.1f);
        }
        else
        {
            playerSharedData.PhysSharedData.IsHovering = false;
            playerStateMachine.ReceiveMessage("TellToFall");
            jetpackData.hoverEffects.SetActive(false);
            AudioController.SetParameterValue(utilityEventSound, "state", 1f);
        }

        // The flip must come before the base call, because the base reads activated to choose
        // between a lifespan countdown and a cooldown.
        activated = !activated;

        base.ActivateAbility();
    }

    protected override IEnumerator ReduceLifespan()
    {
        yield return StartCoroutine(base.ReduceLifespan());

        // The base has just set currentLifespan to abilityLifespan, so e.g. 5 gives about 5
        // seconds of hover.
        while (currentLifespan > 0)
        {
            utilityEventSound.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
            currentLifespan -= NetTime.deltaTime;
            playerUI.UpdateCooldownSlider(currentLifespan, abilityLifespan);
            yield return null;
        }

        // StartCooldown also clears activated, so the next press starts hovering again.
        StartCooldown();

        jetpackData.hoverEffects.SetActive(false);
        AudioController.SetParameterValue(utilityEventSound, "state", 1f);
        playerStateMachine.ReceiveMessage("TellToFall");
    }

    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);
    }

    public override void Reset()
    {
        // Calling ActivateAbility while active runs its off branch and starts the cooldown, unless
        // jetpacks are disabled for the level, in which case nothing changes.
        if (activated)
        {
            ActivateAbility();
        }
    }

    private void UnloadFMODEvent()
    {
        if (utilityEventSound != null)
        {
            AudioController.Stop(utilityEventSound, "state", 0f, STOP_MODE.IMMEDIATE);
        }
    }

    void OnDestroy()
    {
        UnloadFMODEvent();
    }
}
