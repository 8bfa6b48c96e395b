/*
 * Runs the crusher's push charge: entering the state records the facing direction and starts run
 * particles, a sound and the "Push" animation. Each frame it slides along the ground at full speed
 * in a "Push_Run" state and at a sixth of that otherwise. When the ground probe misses, it waits
 * for the "Push_Stop" animation, plays end particles, and sends "PathFind" once that animation is
 * over.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class PushAttack : State
{
    [SerializeField] private float groundSpeed = 2.0f;
    [SerializeField] private float groundCheckLength = 2.0f;
    [SerializeField] private float minMoveSpeed;
    [SerializeField] private ParticleSystem runParticleSystem;
    [SerializeField] private ParticleSystem endParticleSystem;

    [Header("FMOD Events")]
    [SerializeField][EventRef]
    private string pushSoundName;
    [SerializeField][EventRef]
    private string pushEndSoundName;

    private int layerMask;
    private Animator animator;
    private Vector3 direction;
    private float actualSpeed;
    private float adjustedCurrentSpeed;
    private bool isStopping = false;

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
        layerMask = 1 << LayerMask.NameToLayer("Ground");
    }

    public override void DoEnable()
    {
        animator.SetTrigger("Idle");
        // The crusher faces against its x scale, so a scale x of 1 gives a direction of (-1, 0,
        // 0).
        direction = -transform.localScale;
        direction.y = 0;
        direction.z = 0;
        isStopping = false;
        ParticlesController.Play(runParticleSystem);
        AudioController.PlayOneShot(pushSoundName, this.transform.position);
        animator.SetTrigger("Push");

    }

    public override void DoAction()
    {
        if (CheckForGround() == true)
        {
            // Mathf.Clamp with no real upper limit only enforces minMoveSpeed. With groundSpeed 2
            // and minMoveSpeed 3 the speed is 3 while running and 0.5 otherwise.
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsTag("Push_Run"))
                actualSpeed = Mathf.Clamp(groundSpeed, minMoveSpeed, float.MaxValue);
            else
                actualSpeed = Mathf.Clamp(groundSpeed, minMoveSpeed, float.MaxValue) / 6;
            direction = Vector3.Normalize(direction);

            transform.Translate(direction * actualSpeed * NetTime.deltaTime);
        }
        //This if else here is to play the end particle as soon as it leaves the ground
        else if (isStopping)
        {
            ParticlesController.Play(endParticleSystem);
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (!stateInfo.IsTag("Push_Stop"))
            {
                ReturnFromState();
            }
        }
        else if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Push_Stop"))
        {
            // isStopping is raised only once the stop animation has begun, and from then on the
            // branch above waits for it to end.
            isStopping = true;
        }
        else
        {
            // Off the ground but not yet stopping, "Push" is set again each frame.
            animator.SetTrigger("Push");
        }
    }

    private void ReturnFromState()
    {
        ParticlesController.Stop(runParticleSystem);
        ParticlesController.Stop(endParticleSystem);
        parentStateMachine.ReceiveMessage("PathFind");
    }

    private bool CheckForGround()
    {
        // The ray points down and forward, using the same facing sign as the move direction, and
        // only hits the "Ground" layer.
        RaycastHit2D groundHit = Physics2D.Raycast(transform.position, Vector3.down + transform.right * -transform.localScale.x, groundCheckLength, layerMask);
        return groundHit.collider != null;
    }

    public override void DoDisable()
    {
        // The end sound plays on every exit.
        AudioController.PlayOneShot(pushEndSoundName, this.transform.position);
    }
}
