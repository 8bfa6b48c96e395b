/*
 * Drives the Queen boss fight. Initialize maps each QueenExtension by key, picks spawning settings
 * for the player count and registers the controller with HiveManager. Activate plays the intro and
 * stores a callback, which FinishActivation fires once the Queen goes active. While active, Update
 * starts every ready extension action and spawns enemy waves on a timer read from a curve of lost
 * health. Frenzy, nuke and music calls adjust that loop, and BecomeCaptured or BecomeDead stop it
 * and release audio.
 */
using FMODUnity;
using UnityEngine;
using System.Collections.Generic;
using System;
using FMOD.Studio;
using Rewired;
using Color = UnityEngine.Color;

public class QueenController : MonoBehaviour
{
    [SerializeField]
    private QueenExtension[] extensions;
    [SerializeField]
    private Collider2D[] colliders;

    /// <summary>
    /// Passed to IsActionReady as its multiplier while frenzied; 1 is passed otherwise.
    /// </summary>
    [Tooltip("How much to divide action times by to speed them up while frenzied")]
    [SerializeField]
    private float actionTimeDivisor;

    [HeaderAttribute("FMOD")]
    [SerializeField, EventRef]
    private string frenzyRoarSound;

    [SerializeField, EventRef]
    private string capturedBreathingSoundPath;
    [SerializeField, EventRef]
    private EventInstance capturedBreathingSound;

    /// <summary>
    /// Multiplies the wave interval while the nuke is active, so a wait of 4 becomes 3 at 0.75.
    /// </summary>
    [Range(0,1)]
    [Tooltip("How much to decrease spawn rate wait time while the nuke is active")]
    [SerializeField]
    private float activeNukeSpawnDivisor = 0.75f;

    [HeaderAttribute("Spawning")]
    [SerializeField]
    private SpawningAttributes[] spawningAttributes;

    /// <summary>
    /// Built in Initialize. A duplicate key keeps the later extension here, though both stay in
    /// extensions and both run in Update.
    /// </summary>
    Dictionary<string, QueenExtension> extensionsMapping;

	private QueenController.SpawningAttributes currentSpawningAttributes;

    private QueenSharedData sharedData;
    
    private Health health;
    
    private bool active = false;
    private bool frenzied = false;
    private Fixed32 currentSpawnTime;
    private string queenSnapshot = "snapshot:/Queen";
    private EventInstance queenSnapshotEvent;

    Action activationCallback;

    Fixed32 currentSpawnDivisor = (Fixed32)1;

    [System.Serializable]
    private class SpawningAttributes
    {
        [SerializeField]
        private string key;
        [SerializeField]
        private AnimationCurve spawningCurve;
        [SerializeField]
        private int maxNumberOfSpawners = 12;
        [SerializeField]
        private int maxBugsPerSpawner = 3;

        public AnimationCurve SpawningCurve { get { return spawningCurve; } }
        public int MaxNumberOfSpawners { get { return maxNumberOfSpawners; } }
        public int MaxBugsPerSpawner { get { return maxBugsPerSpawner; } }
    }

    public void Initialize()
    {
        sharedData = GetComponent<QueenSharedData>();
        health = GetComponent<Health>();

        extensionsMapping = new Dictionary<string, QueenExtension>();
        
        foreach (var extension in extensions)
        {
            extensionsMapping[extension.Key] = extension;
            extension.Initialize(sharedData);
        }

		// Indexed by player count minus one, so one player uses entry 0 and four players use entry
		// 3; the array needs an entry for each supported count.
		currentSpawningAttributes = spawningAttributes[Singleton<GameInfoManager>.Instance.PlayerDescriptionCount - 1];
		currentSpawnTime = (Fixed32)0;
		HiveManager.Instance.Queen = this;
        capturedBreathingSound = RuntimeManager.CreateInstance(capturedBreathingSoundPath);
        // The breathing event starts here with state 0, and BecomeCaptured raises it to 1.
        AudioController.Start(capturedBreathingSound, "state", 0f, default(FMOD.ATTRIBUTES_3D));
    }

    public void Activate(Action aCallback)
    {
        foreach (var animator in sharedData.Animators)
        {
            animator.SetTrigger("Intro");
        }

        activationCallback = aCallback;
    }

    public void FinishActivation()
    {
        active = true;
        sharedData.BossSpawner.EnableBossUI();
        AudioController.MusicEvent.setParameterValue("Phase", 1);

        queenSnapshotEvent = RuntimeManager.CreateInstance(queenSnapshot);
        queenSnapshotEvent.start();

        foreach (var animator in sharedData.Animators)
        {
            animator.SetTrigger("Idle");
        }

        if (activationCallback != null)
        {
            activationCallback();
        }
    }

    void Update()
    {
        if (active)
        {
            var multiplier = frenzied ? actionTimeDivisor : 1;
            foreach (var extension in extensions)
            {
                // CanStartAdditionalAction is read again for each extension rather than once per
                // frame.
                if (sharedData.CanStartAdditionalAction
                    && !extension.ActionInProgress && extension.IsActionReady(multiplier))
                {
                    extension.StartAction();
                }
            }

            currentSpawnTime += NetTime.deltaTime32;
            // When the timer reaches the rate, it restarts at 0 and any overshoot is discarded; a
            // rate of 3 with steps of 1 spawns on the third step.
            if (currentSpawnTime >= GetSpawnRate())
            {
                currentSpawnTime = (Fixed32)0;
                SpawnEnemies();
            }
        }
    }

    public void UpdateIdle(string aExtensionKey)
    {
        QueenExtension extension;
        // Null, empty or unknown keys are ignored.
        if (!string.IsNullOrEmpty(aExtensionKey) && extensionsMapping.TryGetValue(aExtensionKey, out extension))
        {
            extension.UpdateIdle();
        }
    }

    public void FinishAction(string aExtensionKey)
    {
        QueenExtension extension;
        if (!string.IsNullOrEmpty(aExtensionKey) && extensionsMapping.TryGetValue(aExtensionKey, out extension))
        {
            extension.FinishAction();
        }
    }

    public void AnimationEvent(string aExtensionAction)
    {
        if (!string.IsNullOrEmpty(aExtensionAction))
        {
            // Expects the form "Key-Event": the first part names the extension and the second part
            // is the event. Unlike UpdateIdle, this throws on an unknown key or a string with no
            // '-'.
            string[] split = aExtensionAction.Split('-');
            extensionsMapping[split[0]].TriggerActionEvent(split[1]);
        }
    }

    public QueenExtension GetExtension(string aKey)
    {
        QueenExtension extension = null;
        // Returns null for an unknown key; a null key throws, as Dictionary does.
        extensionsMapping.TryGetValue(aKey, out extension);
        return extension;
    }
    
    void SpawnEnemies()
    {
        sharedData.AIManager.SpawnWave(currentSpawningAttributes.MaxNumberOfSpawners,
                                       currentSpawningAttributes.MaxBugsPerSpawner, 0f);
    }
    
    Fixed32 GetSpawnRate()
    {
        // The curve's input is the share of health lost, 0 at full health and 1 at none, and its
        // result is scaled by currentSpawnDivisor.
        return (Fixed32)currentSpawningAttributes.SpawningCurve.Evaluate((health.maxHealth - health.health) / health.maxHealth) * currentSpawnDivisor;
    }

    public void BecomeFrenzied()
    {
        frenzied = true;

        AudioController.PlayOneShot(frenzyRoarSound, transform.position);
        
        // Requires a Head extension with a Telepathy action; frenzy unlocks that action and queues
        // it at once.
        var head = GetExtension("Head");
        var telepathy = head.FindAction("Telepathy");
        telepathy.Unlock();
        head.QueueAction(telepathy);
    }

    public void KillAllControlledAI()
    {
        HiveManager.Instance.LevelSharedData.AIManager.KillAI();
    }

    public void NukeActivated()
    {
        currentSpawnDivisor = (Fixed32)activeNukeSpawnDivisor;
    }

    public void NukeDeactivated()
    {
        currentSpawnDivisor = (Fixed32)1;
    }

    public void StartPhase2Music()
    {
        AudioController.MusicEvent.setParameterValue("Phase", 2);
    }

    /// <summary>
    /// Stops the fight while the Queen stays in the scene. Update halts, every extension action
    /// ends, colliders are disabled and sharedData.Reset runs. This path also ends the nuke,
    /// resumes the main camera in the cinematic controller and switches the breathing to its
    /// captured state.
    /// </summary>
    public void BecomeCaptured()
    {
        active = false;

        var delphiController = FindObjectOfType<DelphiController>();
        if (delphiController != null)
        {
            delphiController.Deactivate();
        }

        AudioController.SetParameterValue(capturedBreathingSound, "state", 1);
        HiveManager.Instance.Nuke.Deactivate();
        foreach (var extension in extensions)
        {
            extension.FinishAction();
        }

        foreach (var cl in colliders)
        {
            cl.enabled = false;
        }

        foreach (var animator in sharedData.Animators)
        {
            animator.SetTrigger("Capture");
        }

        sharedData.Reset();
        HiveManager.Instance.LevelSharedData.CinematicController.ResumeObject(Singleton<GameInfoManager>.Instance.MainCamera.gameObject, true);

        AudioController.MusicEvent.setParameterValue("Phase", 3);

        CleanupSnapshot();
    }

    /// <summary>
    /// Same shutdown as capture, but instead of the nuke, camera and breathing steps it calls
    /// RemoveAllDOTs and makes the health invincible.
    /// </summary>
    public void BecomeDead()
    {
        active = false;
        var delphiController = FindObjectOfType<DelphiController>();
        if (delphiController != null)
        {
            delphiController.Deactivate();
        }

        foreach (var extension in extensions)
        {
            extension.FinishAction();
        }

        foreach (var cl in colliders)
        {
            cl.enabled = false;
        }

        foreach (var animator in sharedData.Animators)
        {
            animator.SetTrigger("Died");
        }

        health.RemoveAllDOTs();
        health.isInvincible = true;
        sharedData.Reset();
        AudioController.MusicEvent.setParameterValue("Phase", 3);

        CleanupSnapshot();
    }

    /// <summary>
    /// Breathing is stopped on both disable and destroy; the snapshot is cleaned up only on destroy
    /// and in the capture and death paths.
    /// </summary>
    void OnDestroy()
    {
        UnloadFMODEvent();
        CleanupSnapshot();
    }

    void OnDisable()
    {
        UnloadFMODEvent();
    }

    void CleanupSnapshot()
    {
        if (queenSnapshotEvent != null)
        {
            queenSnapshotEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            queenSnapshotEvent.release();
        }
    }

    void UnloadFMODEvent()
    {
        if (capturedBreathingSound != null)
        {
            AudioController.Stop(capturedBreathingSound, "state", 0f, FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
