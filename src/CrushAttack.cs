/*
 * Runs the crusher's slam attack: entering the state fires the "Crush" animation, and DoAction
 * waits for the animator to reach a "Crush_Slam" tagged state before doing the slam's effects
 * once. Those effects are a delayed launch of players standing on the crusher's platform, random
 * debris from the level's spawner tiles, particles, camera shake and a sound. The launched flag
 * keeps the effects to one per entry. The state leaves through "PathFind" once the slam clip has
 * played through, or as soon as the animator leaves the slam after the launch.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class CrushAttack : State
{
    [SerializeField] private int launchForce;
    [SerializeField] private float launchStunTime;
    [SerializeField] private float verticalForceModifier;
    [SerializeField] private float horizontalForceModifier;
    [SerializeField] private float launchDelay;
    [SerializeField] private float shakeMagnitude;
    [SerializeField] private OnCollision onCollision;
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private GameObject[] collidersToClear;

    [Header("FMOD Events")]
    [SerializeField][EventRef]
    private string crushSoundName;
    [EventRef][SerializeField]
    private string roarSoundName;

    private CrusherSharedData crusherData;
    private Animator animator;
    private Phys2dSharedData playerData;
    private bool launched = false;
    private int currentWeakpoint;
    private GameObject platform;
    private Shake cameraShakeController;


    private Collider2D platformCollider;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();

        transitions.Add("PathFind");

        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Only the first animator of the MasterAnimator is driven and queried by this state.
        animator = GetComponent<MasterAnimator>().animators[0];
        crusherData = GetComponent<CrusherSharedData>();
        cameraShakeController = Singleton<GameInfoManager>.Instance.MainCameraShake;
        onCollision.Initialize();
    }

    public override void DoEnable()
    {
        animator.SetTrigger("Idle");

        // The platform collider is looked up lazily on first enable and cached, and it is reused
        // as the zone for launching players.
        if (platformCollider == null)
        {
            platformCollider = crusherData.platform.GetComponent<Collider2D>();
        }

        onCollision.TriggerHelper.Clear();
        animator.SetTrigger("Crush");
        AudioController.MusicEvent.setParameterValue("Boss", 1.0f);

        // Reset on every entry so the slam effects can play again this time.
        launched = false;
        AudioController.PlayOneShot(roarSoundName, this.transform.position);
    }

    public override void DoAction()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        if (stateInfo.IsTag("Crush_Slam"))
        {
            // StartCoroutine runs LaunchPlayers up to its first yield before returning, so
            // launched is already true and the effects below fire on one frame only.
            if (!launched)
            {
                StartCoroutine(LaunchPlayers());
                FellStalactites();
                ParticlesController.Play(particles);
                cameraShakeController.StartShake(shakeMagnitude, false);
                AudioController.PlayOneShot(crushSoundName, this.transform.position);
            }

            // normalizedTime above 1 means the slam clip has finished at least one full play.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1) ReturnFromState();
        }
        else if (launched)
        {
            ReturnFromState();
        }
    }

    /// <summary>
    /// Waits launchDelay, then knocks back every grounded player whose position lies inside the
    /// platform collider's bounds. Players who can't be knocked back, are immune or are in the air
    /// are skipped.
    /// </summary>
    private System.Collections.IEnumerator LaunchPlayers()
    {
        launched = true;

        yield return NetWaitFor.Seconds(this, launchDelay);

        foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            GameObject player = playerDescription.Player;

            if (platformCollider.bounds.Contains(player.transform.position))
            {
                playerData = player.GetComponent<Phys2dSharedData>();

                if (playerData != null && playerData.CanBeKnockedBack && !playerData.ImmuneToKnockback && !playerData.IsInAir)
                {
                    // The unit vector from crusher to player is reshaped. For example, (0.6, 0.8)
                    // with launchForce 10, verticalForceModifier 0.5 and horizontalForceModifier
                    // 0.2 becomes (1.2, 5.8).
                    Vector3 direction = Vector3.Normalize(player.transform.position - transform.position);
                    direction.y += verticalForceModifier * launchForce;
                    direction.x *= (horizontalForceModifier * launchForce);

                    direction.z = 0;


                    playerData.SetupKnockback(launchForce, launchStunTime, direction, false, true);

                    // Besides the knockback data, the player's state machine must get "Knockback"
                    // for the launch to play out.
                    StateMachine stateMachine = player.GetComponent<StateMachine>();
                    stateMachine.ReceiveMessage("Knockback");
                }
            }
        }
    }

    private void FellStalactites()
    {
        foreach (var stalactite in HiveManager.Instance.LevelSharedData.DebrisSpawnerTiles)
        {
            // A tile drops debris only when NetRandom.Range(0, 3) yields 1, so usually only some
            // tiles fall per slam.
            if (NetRandom.Range(0, 3) == 1) stalactite.FellDebris();
        }
    }

    private void ReturnFromState()
    {
        ParticlesController.Stop(particles);
        parentStateMachine.ReceiveMessage("PathFind");
    }
}
