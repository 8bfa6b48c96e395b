/*
 * Runs a nuke through drop-in, activation, countdown, detonation or destruction, driving its
 * animator, FMOD sounds and the hive UI. DropIn makes it available for Activate. The warning alert
 * then calls FinishActivation, which starts a countdown whose end calls FinishCountdown to raise
 * ShouldDetonate. StartDetonation and Detonate then run ProcessDetonation, which spawns pooled
 * explosions and hands off to FinishDetonation and the stored callback. Update steps the animation
 * stages and the looping sound's "state" parameter along the countdown, and Destroyed is the other
 * way the sequence can end.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class NukeController : MonoBehaviour {
  /// <summary>
  /// One entry is picked at random per spawned explosion; a prefab with no pool only delays
  /// spawning to a later frame.
  /// </summary>
  [SerializeField]
  [Tooltip("Explosions spawned in as the nuke detonates")]
  private GameObject[] explosionPrefabs;

  [Tooltip("Explosion to be created as the nuke is destroyed")]
  [SerializeField]
  private GameObject deathExplosion;
  /// <summary>
  /// Also used in Update for stage thresholds and sound progress; with 180, the animator advances
  /// at 60 and 120 seconds elapsed.
  /// </summary>
  [Tooltip("Length of time in seconds")]
  [SerializeField]
  private int countdownLength = 180;
  [SerializeField]
  private float detonationTime = 10.0f;
  /// <summary>
  /// Minimum gap between spawns; at most one explosion spawns per frame, so long frames lower the
  /// real count.
  /// </summary>
  [SerializeField]
  private float explosionRate = 0.1f;
  [SerializeField]
  private float shakeScale;

  [Header("FMOD EVENTS")]
  [EventRef]
  [SerializeField]
  private string appearSoundPath = default;
  [EventRef]
  [SerializeField]
  private string activateSoundPath = default;
  [SerializeField]
  [EventRef]
  private string deathSoundPath = default;
  [EventRef]
  [SerializeField]
  private string detonateSoundPath = default;
  [SerializeField]
  [EventRef]
  private string startTimerSoundPath = default;
  [EventRef]
  [SerializeField]
  private string lastFiveTimerSoundPath = default;
  [EventRef]
  [SerializeField]
  private string powerupSoundPath = default;
  /// <summary>
  /// Looping instance whose "state" parameter follows countdown progress and is set to 1 when
  /// detonation begins; UnloadFMODEvent stops it.
  /// </summary>
  [EventRef]
  [SerializeField]
  private FMOD.Studio.EventInstance powerupSound;

  private bool canBeActivaed = false;
  private bool activated = false;
  private bool shouldDetonate = false;
  private bool detonating = false;

  /// <summary>
  /// Stage counter: 0 until FinishActivation starts the countdown, then 1 and 2 while Update waits
  /// for each threshold, 3 afterwards.
  /// </summary>
  private int activeState = 0;
  private bool lastFiveSeconds = false;

  public bool CanBeActivated {
    get { return canBeActivaed; }
  }

  public bool Activated {
    get { return activated; }
  }

  public bool ShouldDetonate {
    get { return shouldDetonate; }
  }

  private Coroutine detonationCoroutine = null;

  private System.Action dropInCallback = null;
  private System.Action detonatedCallback = null;

  private Animator animator = null;
  private Health health = null;

  public Health Health {
    get {
      return health;
    }
  }

  /// <summary>
  /// Must run first, since every later method uses the Health, Animator and sound instance fetched
  /// here.
  /// </summary>
  public void Initialize() {
    health = GetComponent<Health>();
    animator = GetComponent<Animator>();
    powerupSound = RuntimeManager.CreateInstance(powerupSoundPath);

    health.Initialize(HiveManager.Instance.GameUI.NukeHealthUI, true);
    HiveManager.Instance.Nuke = this;
  }

  public void DropIn(System.Action aCallback) {
    dropInCallback = aCallback;

    animator.SetTrigger("Intro");
    AudioController.PlayOneShot(appearSoundPath, gameObject.transform.position);
    canBeActivaed = true;
    health.isInvincible = true;
  }

  public void FinishDroppingIn() {
    if (dropInCallback != null) {
      dropInCallback();
    }
  }

  /// <summary>
  /// Only the first call after DropIn or Deactivate does anything; the alert's completion chains
  /// into FinishActivation.
  /// </summary>
  public void Activate() {
    if (activated == false) {
      activated = true;
      canBeActivaed = false;
      health.isInvincible = false;

      animator.SetTrigger("Activated");
      HiveManager.Instance.GameUI.NukeHealthUI.DisplayUI = true;
      HiveManager.Instance.GameUI.AlertUI.DisplayWarning("UI-Nuke_Warning", true,
        FinishActivation);
      HiveManager.Instance.Queen.NukeActivated();
      AudioController.PlayOneShot(activateSoundPath, gameObject.transform.position);
      AudioController.Start(powerupSound, "state", 0.0f);
      AudioController.Set3DAttributes(powerupSound, transform.position.To3DAttributes());
    }
  }

  private void FinishActivation() {
    HiveManager.Instance.GameUI.AlertUI.DisplayCountdown("UI-Nuke_Countdown", true,
      countdownLength, FinishCountdown);
    AudioController.PlayOneShot(startTimerSoundPath, gameObject.transform.position);
    activeState = 1;
  }

  /// <summary>
  /// Only flags detonation and makes the nuke invincible; something reading ShouldDetonate must
  /// still call StartDetonation.
  /// </summary>
  private void FinishCountdown() {
    shouldDetonate = true;
    var hive = HiveManager.Instance;
    health.isInvincible = true;
    hive.LevelSharedData.CinematicController.ResumeObject(Singleton<GameInfoManager>.Instance.MainCamera.gameObject, true);
  }

  /// <summary>
  /// The callback is invoked by ProcessFinishDetonation with no null check, so it must be given.
  /// </summary>
  public void StartDetonation(System.Action aCallback) {
    HiveManager.Instance.GameUI.NukeHealthUI.DisplayUI = false;
    detonatedCallback = aCallback;
    animator.SetTrigger("Detonate");
    AudioController.PlayOneShot(detonateSoundPath, gameObject.transform.position);
  }

  public void Detonate() {
    detonating = true;
    Singleton<GameInfoManager>.Instance.MainCameraShake.StartShake(shakeScale, true);
    detonationCoroutine = StartCoroutine(ProcessDetonation());
  }

  private IEnumerator ProcessDetonation() {
    var currentDetonatingTime = 0.0f;
    var currentExplosionTime = 0.0f;
    AudioController.SetParameterValue(powerupSound, "state", 1.0f);

    var levelSharedData = HiveManager.Instance.LevelSharedData;
    // Explosions land between the origin, xMax to the right and yMin below; e.g. 40 tiles wide
    // over 2 modules with tile width 1 gives xMax 20.
    var xMax = (levelSharedData.numOfTilesWide / levelSharedData.numOfModulesWide) * levelSharedData.widthOfTile;
    var yMin = -(levelSharedData.numOfTilesHigh / levelSharedData.numOfModulesHigh) * levelSharedData.widthOfTile;
    while (detonating == true) {
      currentDetonatingTime += NetTime.deltaTime;
      // The frame that reaches detonationTime still runs the spawn step before the loop exits.
      if (currentDetonatingTime >= detonationTime) {
        detonating = false;
      }
      currentExplosionTime += NetTime.deltaTime;
      if (currentExplosionTime >= explosionRate) {
        var tempPool = HiveManager.Instance.GetPool(explosionPrefabs[NetRandom.Range(0, explosionPrefabs.Length)]);
        if (tempPool != null) {
          var newExplosion = tempPool.GetObjectComponent<Explosion>();
          var newPosition = new Vector3(NetRandom.Range(0.0f, xMax), NetRandom.Range(yMin, 0.0f), 0.0f);
          newExplosion.Setup(gameObject, newPosition);
          newExplosion.Detonate(false);
          // Reset only after a successful spawn, so a missing pool is retried on the next frame.
          currentExplosionTime = 0.0f;
        }
      }
      yield return null;
    }
    FinishDetonation();
  }

  public void FinishDetonation() {
    StartCoroutine(ProcessFinishDetonation());
  }

  private IEnumerator ProcessFinishDetonation() {
    // When reached from the loop's end, this stops a coroutine that is already finishing; the
    // one-frame wait comes before the sound stops and the callback fires.
    StopCoroutine(detonationCoroutine);
    yield return null;

    UnloadFMODEvent();
    detonatedCallback();
  }

  public void ProcessDamage() {
    animator.SetInteger("Damaged Index", NetRandom.Range(0, 3));
    animator.SetTrigger("Damaged");
  }

  private void Update() {
    if (activated) {
      switch (activeState) {
        case 1: {
          // Elapsed seconds; with 180 total and 120 left this is 60, reaching the one-third mark.
          var time = countdownLength - HiveManager.Instance.GameUI.AlertUI.TimeLeft;
          if (time >= (countdownLength / 3.0f)) {
            animator.SetTrigger("Activated");
            activeState++;
          }
          break;
        }
        case 2: {
          var time = countdownLength - HiveManager.Instance.GameUI.AlertUI.TimeLeft;
          if (time >= (countdownLength / 1.5f)) {
            animator.SetTrigger("Activated");
            activeState++;
          }
          break;
        }
      }
      if (!detonating) {
        // Elapsed fraction; 45 seconds left of 180 gives 0.75. A value of exactly 1 is not sent.
        var percent = 1.0f - (HiveManager.Instance.GameUI.AlertUI.TimeLeft / countdownLength);
        if (percent != 1.0f) {
          AudioController.SetParameterValue(powerupSound, "state", percent);
        }

        var secondsLeft = HiveManager.Instance.GameUI.AlertUI.TimeLeft;
        // The flag keeps this cue to once per activation.
        if (secondsLeft < 5.0f && secondsLeft > 0.0f && !lastFiveSeconds) {
          AudioController.PlayOneShot(lastFiveTimerSoundPath, gameObject.transform.position);
          lastFiveSeconds = true;
        }
      }
    }
  }

  /// <summary>
  /// Clears the flags so Activate can run again; activeState and lastFiveSeconds keep their values.
  /// </summary>
  public void Deactivate() {
    canBeActivaed = false;
    activated = false;
    shouldDetonate = false;

    animator.SetTrigger("De-Activated");
    UnloadFMODEvent();
  }

  /// <summary>
  /// Ends the sequence without detonating and chains AlertDestruction after the alert fades.
  /// </summary>
  public void Destroyed() {
    health.isDead = true;
    UnloadFMODEvent();
    animator.SetTrigger("Destroyed");
    AudioController.PlayOneShot(deathSoundPath, gameObject.transform.position);

    var tempPool = HiveManager.Instance.GetPool(deathExplosion);
    if (tempPool != null) {
      var newExplosion = tempPool.GetObjectComponent<Explosion>();
      newExplosion.Setup(gameObject, transform.position);
      newExplosion.Detonate(true);
    }

    HiveManager.Instance.GameUI.AlertUI.FadeOutAlert(AlertDestruction);
    HiveManager.Instance.GameUI.NukeHealthUI.DisplayUI = false;
    HiveManager.Instance.Queen.NukeDeactivated();
  }

  private void AlertDestruction() {
    HiveManager.Instance.GameUI.AlertUI.DisplayAlert("UI-Nuke_Destroyed", true, true, -1.0f, null);
    if (HiveManager.Instance.IsMissionFailed) {
      HiveManager.Instance.LevelStateMachine.ReceiveMessage("MissionFailed");
    }
  }

  void OnDisable() {
    UnloadFMODEvent();
  }

  void OnDestroy() {
    UnloadFMODEvent();
  }

  /// <summary>
  /// Shared by every ending path and by OnDisable and OnDestroy, so it can run several times for
  /// one nuke.
  /// </summary>
  private void UnloadFMODEvent() {
    if (powerupSound != null) {
      AudioController.Stop(powerupSound, "shoot", 1.0f, FMOD.Studio.STOP_MODE.IMMEDIATE);
    }
  }
}
