/*
 * Turns an animal around in stages. After idling for turnDelay seconds it triggers the Turn
 * animation and repools the children of the listed colliders. When the animator reaches a state
 * tagged Turn_End, it enables a knockback collider and plays the turn sound. Once the animator
 * leaves that tag, it flips the x scale, disables the collider and sends "PathFind".
 */
using UnityEngine;
using System.Collections.Generic;

public class TurningState : State 
{
    Animator animator;
    /// <summary>
    /// Facing is stored as localScale, and ReturnFromState swaps between these two values.
    /// </summary>
    Vector3 leftFacingDirection = new Vector3(1f, 1f, 1f);
    Vector3 rightFacingDirection = new Vector3(-1f, 1f, 1f);

    [SerializeField]
    GameObject knockBackCollider;

	[SerializeField] GameObject[] collidersToClear;

	[SerializeField] float turnDelay;
    float currentTime;
    bool turning;
    bool turnStarted;

    [Header("FMOD Events"), SerializeField, FMODUnity.EventRef]
    private string turnSoundName;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();
        transitions.Add("PathFind");

        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();

        animator = gameObject.GetComponent<MasterAnimator>().animators[0];
    }

    public override void DoEnable()
    {
        animator.SetTrigger("Idle");
        // The timer and flags are reset on every entry, so each visit plays one full turn.
        currentTime = 0f;
        turnStarted = false;
        turning = false;
    }

    public override void DoAction()
    {
        if (currentTime > turnDelay) //Make sure the animal doesn't turn too instantaneously for natural purposes
        {
            if (!turnStarted)
            {
                turnStarted = true; //Make sure we only start this once
                animator.SetTrigger("Turn");
				foreach (var collider in collidersToClear)
				{
					GameObjectUtilities.RepoolChildrenRecursively(collider);
				}
			}
            // Once Turn_End has been seen, leaving that tag marks the end of the turn animation.
            if (turning == true)
            {
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                if (!info.IsTag("Turn_End"))
                {
                    ReturnFromState();
                    currentTime += NetTime.deltaTime;
                    return;
                }
            }
            // The knockback collider is active only from the start of Turn_End until the state
            // exits.
            if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Turn_End") && turning == false) //Start Turning
            {
                turning = true;
                knockBackCollider.SetActive(true);
                AudioController.PlayOneShot(turnSoundName, transform.position);
            }
        }
        currentTime += NetTime.deltaTime;
    } 

    void ReturnFromState()
    {
        // A scale exactly equal to rightFacingDirection becomes leftFacingDirection, and any other
        // scale becomes rightFacingDirection.
        transform.localScale = transform.localScale == rightFacingDirection ? leftFacingDirection : rightFacingDirection;
        knockBackCollider.SetActive(false);
        parentStateMachine.ReceiveMessage("PathFind");
    }
}
