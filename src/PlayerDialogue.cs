/*
 * Holds the player still during dialogue. Entering blocks input and weapons, turns the player
 * toward the dialogue's target NPC when there is one, idles, and kneels if the player was
 * kneeling. Leaving stands the player up and restores input and weapons, 0.1 s later when
 * kneeling, and clears the animation triggers after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerDialogue : State 
{
    private PlayerSharedData playerSharedData;

    [SerializeField]
    Animator legAnimator;
    
    /// <summary>
    /// No transitions are sent from this state.
    /// </summary>
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        return keys;
    }

    public override void Initialize()
    {
        base.Initialize();
        playerSharedData = GetComponent<PlayerSharedData>();
    }
    
    public override void DoEnable()
    {
        base.DoEnable();
        playerSharedData.PlayerDescription.CanInput = false;
        playerSharedData.WeaponManager.EnableWeapon(false);
        
        if (Singleton<GameInfoManager>.Instance.DialogueUI.targetNPC != null)
        {
            // AnimationWalkDirection becomes 1 when the NPC's x is smaller than the player's and 2
            // otherwise. With no NPC, the previous value is used.
            playerSharedData.PhysSharedData.AnimationWalkDirection =
                (Singleton<GameInfoManager>.Instance.DialogueUI.targetNPC.transform.position.x < transform.position.x) ? 
                    1 : 2;
        }
        playerSharedData.IdleInDirection(playerSharedData.PhysSharedData.AnimationWalkDirection, true, true);

        if (playerSharedData.PhysSharedData.isKneeling)
        {
            legAnimator.SetTrigger("Kneel");
        }

		playerSharedData.PhysSharedData.ClearFacing();
    }

    public override void DoDisable()
    {
        base.DoDisable();

        if (playerSharedData.PhysSharedData.isKneeling)
        {
            StartCoroutine(DelayedKneelTorsoCleanup());
        }
        else
        {
            // Un Block Input
            playerSharedData.PlayerDescription.CanInput = true;
            playerSharedData.WeaponManager.EnableWeapon(true);
        }

        // Cleared after the check above, which needs the old value to choose the delayed path.
        playerSharedData.PhysSharedData.isKneeling = false;
        legAnimator.SetTrigger("Stand");
        StartCoroutine(CleanupAnimationTriggers());
    }

    IEnumerator CleanupAnimationTriggers()
    {
        legAnimator.ResetTrigger("Kneel");

        // Stand stays set for 0.1 s so the animator can consume it before it is reset.
        yield return NetWaitFor.Seconds(this, .1f);

        legAnimator.ResetTrigger("Stand");
    }

    IEnumerator DelayedKneelTorsoCleanup()
    {
        yield return NetWaitFor.Seconds(this, .1f);

        // Un Block Input
        playerSharedData.PlayerDescription.CanInput = true;
        playerSharedData.WeaponManager.EnableWeapon(true);
    }
}
