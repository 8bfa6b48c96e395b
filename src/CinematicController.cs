/*
 * Drives scripted level cinematics by moving the main camera and each player along ordered lists
 * of location markers and firing the events attached to each marker. Setup builds one
 * ObjectManager per object, and StartCinematic fires the current-marker events of the living
 * objects. Those events start movement, pause managers, or hand control to dialogue, nuke, queen
 * and Delphi callbacks. Update moves each unpaused, moving manager toward its next marker, and on
 * arrival it advances and fires that marker's events unless auto-transition was switched off.
 * Resume and ResumeObject restart managers that events paused, QueenActivated clears
 * CinematicInProgress, and QueenDefeated starts the level's ending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CinematicController : MonoBehaviour
{
	/// <summary>
	/// Per-object cursor over a marker list: CurrentMarker is the marker whose events were or will
	/// be fired, and NextMarker is the one the object travels toward. Paused, moving and
	/// AutoTransition decide whether Update moves it and whether arrival advances it.
	/// </summary>
	[Serializable]
	public class ObjectManager
	{
		/// <summary>
		/// Markers in path order; for players, only those whose Identifier matches the player
		/// number.
		/// </summary>
		private List<LocationMarker> locationMarkers;
    
		private LocationMarker currentMarker;

		private LocationMarker nextMarker;

		private GameObject associatedObject;

		/// <summary>
		/// Copied once from the first marker and not updated when markers change.
		/// </summary>
		private int identifier;

		private float speed;

		private bool paused;
    
		private bool moving;

		/// <summary>
		/// Ignore_Transition clears it; each marker transition and each Resume or ResumeObject sets
		/// it again.
		/// </summary>
		private bool autoTransition = true;

		private bool triggered;
		
		/// <summary>
		/// The list must hold at least one marker, since index 0 is read unguarded; with a single
		/// marker NextMarker starts null, so UpdateMovement stops the object at once.
		/// </summary>
		public ObjectManager(List<LocationMarker> aLocationMarkers, GameObject aAssociatedObject)
		{
			this.associatedObject = aAssociatedObject;
			this.locationMarkers = aLocationMarkers;
			this.currentMarker = this.locationMarkers[0];
			this.nextMarker = this.locationMarkers.Count <= 1 ? null : this.locationMarkers[1];
			this.identifier = this.currentMarker.Identifier;
		}
    
		public GameObject AssociatedObject
		{
			get
			{
				return this.associatedObject;
			}
		}
    
		public List<LocationMarker> LocationMarkers
		{
			get
			{
				return this.locationMarkers;
			}
		}
    
		public LocationMarker CurrentMarker
		{
			get
			{
				return this.currentMarker;
			}
		}

		public LocationMarker NextMarker
		{
			get
			{
				return this.nextMarker;
			}
		}
    
		public int Identifier
		{
			get
			{
				return this.identifier;
			}
		}

		public float Speed
		{
			get
			{
				return this.speed;
			}
			set
			{
				this.speed = value;
			}
		}

		public bool Paused
		{
			get
			{
				return this.paused;
			}
			set
			{
				this.paused = value;
			}
		}
    
		public bool AutoTransition
		{
			get
			{
				return this.autoTransition;
			}
			set
			{
				this.autoTransition = value;
			}
		}

		/// <summary>
		/// True once the current marker's events have fired.
		/// </summary>
		public bool Triggered
		{
			get
			{
				return this.triggered;
			}
			set
			{
				this.triggered = value;
			}
		}

		public bool IsMoving
		{
			get
			{
				return this.moving;
			}
		}

		/// <summary>
		/// Same flag as IsMoving; Resume and ResumeObject read it to tell a manager still
		/// travelling from one that has stopped.
		/// </summary>
		public bool InAction
		{
			get
			{
				return this.moving;
			}
		}

		/// <summary>
		/// Requires a non-null NextMarker. The new next marker is found by the current marker's
		/// MarkerIndex plus one, so MarkerIndex must equal the marker's position in this manager's
		/// own list; e.g. the marker at position 2 of a 3-marker list gives nextIndex 3, past the
		/// end, so NextMarker becomes null and the path is over.
		/// </summary>
		public void TransitionToNextMarker()
		{
			this.currentMarker = this.nextMarker;

			int nextIndex = this.currentMarker.MarkerIndex + 1;
			this.nextMarker = nextIndex >= this.locationMarkers.Count ? null : this.locationMarkers[nextIndex];
			// Cleared so the new current marker counts as not yet fired until TriggerManagerEvents
			// runs.
			this.triggered = false;

			// Re-enabling auto-advance here means an Ignore_Transition holds for one leg only.
			this.autoTransition = true;
		}

		/// <summary>
		/// An out-of-range index gives a null CurrentMarker, which TriggerManagerEvents skips;
		/// NextMarker is left unchanged.
		/// </summary>
		public void SetMarker(int aIndex)
		{
			this.currentMarker = aIndex >= this.locationMarkers.Count ? null : this.locationMarkers[aIndex];
			this.triggered = false;
		}

		/// <summary>
		/// Stopping with Moving(false) also resets Speed to 0, so a later move needs a speed passed
		/// again.
		/// </summary>
		public void Moving(bool aMoving, float aSpeed = 0.0f)
		{
			this.moving = aMoving;
			this.speed = aSpeed;
		}
	}
    
    /// <summary>
    /// One entry per cinematic object, camera first; null until Setup runs, and Update walks it
    /// each frame while the component is enabled.
    /// </summary>
    private List<CinematicController.ObjectManager> objectManagers;

    /// <summary>
    /// Must run before the component is enabled, since Update reads the list. Each player needs at
    /// least one marker carrying its player number, or the constructor throws on the empty list.
    /// </summary>
    public void Setup(bool aStartCinematic = false)
    {
        this.objectManagers = new List<CinematicController.ObjectManager>();

        this.objectManagers.Add(new CinematicController.ObjectManager(HiveManager.Instance.LevelSharedData.CameraMarkers, Singleton<GameInfoManager>.Instance.MainCamera.gameObject));

        foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            this.objectManagers.Add(new CinematicController.ObjectManager(HiveManager.Instance.LevelSharedData.PlayerMarkers.FindAll(m => m.Identifier == playerDescription.playerNumber), playerDescription.Player));
        }

        if (aStartCinematic)
        {
            this.StartCinematic();
        }
    }

    public void StartCinematic()
    {
        // Enabling the component starts Update, which moves managers each frame.
        this.enabled = true;

        foreach (CinematicController.ObjectManager objectManager in this.objectManagers)
        {
            objectManager.Paused = false;
        }

        // Paused is checked again because a fired event can pause managers: e.g. a Queen_0 on the
        // camera's marker calls PauseManagers, so the players after it in the list are skipped
        // until a Resume.
        foreach (CinematicController.ObjectManager objectManager in this.objectManagers)
        {
            if (objectManager.Paused)
            {
                continue;
            }

            // Objects without a Health component count as alive; dead ones keep their state and
            // their events are not fired.
            Health health = objectManager.AssociatedObject.GetComponent<Health>();
            
            if (health != null && health.isDead)
            {
                continue;
            }
            
            this.TriggerManagerEvents(objectManager);
        }
    }
    
    /// <summary>
    /// Fires the object's current-marker events without enabling the component or checking Paused;
    /// an object not in the list is ignored.
    /// </summary>
    public void StartObjectCinematic(GameObject aIdentifier)
    {
        CinematicController.ObjectManager objectManager = this.objectManagers.Find(m => m.AssociatedObject == aIdentifier);

        if (objectManager != null)
        {
            Health health = objectManager.AssociatedObject.GetComponent<Health>();
            
            if (health == null || health.isDead == false)
            {
                this.TriggerManagerEvents(objectManager);
            }
        }
    }

    /// <summary>
    /// Unpauses every living manager; one still moving just continues in Update from where it
    /// stopped.
    /// </summary>
    public void Resume()
    {
        if (!this.enabled)
        {
            this.enabled = true;
        }

        foreach (CinematicController.ObjectManager objectManager in this.objectManagers)
        {
            Health health = objectManager.AssociatedObject.GetComponent<Health>();
            
            if (health == null || health.isDead == false)
            {
                objectManager.Paused = false;

                objectManager.AutoTransition = true;

                // A manager paused before its current marker fired fires it now; one halted
                // after firing it goes on to the next marker.
                if (objectManager.InAction == false && objectManager.Triggered == false)
                {
                    this.TriggerManagerEvents(objectManager);
                }
                else if (objectManager.InAction == false && objectManager.NextMarker != null)
                {
                    this.ToNextMarker(objectManager);
                }
            }
        }
    }

    /// <summary>
    /// An object not in the list, or a dead one, is left untouched, and the component is then not
    /// enabled either.
    /// </summary>
    public void ResumeObject(GameObject aIdentifier, bool aInstantTrigger = false)
    {
        CinematicController.ObjectManager objectManager = this.objectManagers.Find(m => m.AssociatedObject == aIdentifier);
        
        if (objectManager != null)
        {
            Health health = objectManager.AssociatedObject.GetComponent<Health>();
            
            if (health == null || health.isDead == false)
            {
                if (!this.enabled)
                {
                    this.enabled = true;
                }

                objectManager.Paused = false;

                objectManager.AutoTransition = true;

                // NextMarker must be non-null here, as TransitionToNextMarker reads it. After a
                // mid-move advance the moving flag and speed stay set, so Update carries the
                // object on toward the new next marker unless a fired event changes them.
                if (aInstantTrigger || !objectManager.InAction)
                {
                    // Unlike Resume, this always advances to the next marker before firing events,
                    // so the current marker's events are not fired. aInstantTrigger advances even
                    // mid-move, skipping the rest of the travel.
                    this.ToNextMarker(objectManager);
                }
            }
        }
    }
    
    /// <summary>
    /// Paused managers keep their moving flag and speed, so movement picks up again once they are
    /// unpaused.
    /// </summary>
    public void PauseManagers()
    {
        foreach (CinematicController.ObjectManager objectManager in this.objectManagers)
        {
            objectManager.Paused = true;
        }
    }

    /// <summary>
    /// Each moving manager steps once per frame; one that an event pauses mid-path freezes in
    /// place.
    /// </summary>
    private void Update()
    {
        foreach (CinematicController.ObjectManager objectManager in this.objectManagers)
        {
            if (objectManager.Paused || !objectManager.IsMoving)
            {
                continue;
            }

            this.UpdateMovement(objectManager);
        }
    }
    
    /// <summary>
    /// Worked case: Speed 3.25 and a frame time of 0.02 give steps of 0.065; MoveTowards never
    /// overshoots, and the object stops once WithinRange with 0.1 holds, so it may rest short of
    /// the marker's exact position.
    /// </summary>
    private void UpdateMovement(CinematicController.ObjectManager aManager)
    {
        // No next marker means the path is finished; stopping here also zeroes Speed.
        if (aManager.NextMarker == null)
        {
            aManager.Moving(false);
            return;
        }

        Transform objectTransform = aManager.AssociatedObject.transform;

        if (!VectorUtilities.WithinRange(objectTransform.position, aManager.NextMarker.transform.position, 0.1f))
        {
            objectTransform.position = Vector3.MoveTowards(objectTransform.position, aManager.NextMarker.transform.position, aManager.Speed * NetTime.deltaTime);
        }
        else
        {
            // Stopping clears Speed before advancing, so the next leg only moves if the new
            // marker's events set a speed, as Camera_Move or Player_Movement_Run do.
            aManager.Moving(false);

            // With AutoTransition off the object waits at the marker with Triggered still true,
            // and Resume or ResumeObject then advances it.
            if (aManager.AutoTransition)
            {
                this.ToNextMarker(aManager);
            }
        }
    }
    
    /// <summary>
    /// Triggered is set before any event runs, so a Resume called from inside an event does not
    /// fire the same marker again. All events of the marker run in list order even if one pauses
    /// the manager; entries with an empty ID are skipped.
    /// </summary>
    private void TriggerManagerEvents(CinematicController.ObjectManager aManager)
    {
        aManager.Triggered = true;

        if (aManager.CurrentMarker != null)
        {
            foreach (CinematicEvent cinematicEvent in aManager.CurrentMarker.Events)
            {
                if (string.IsNullOrEmpty(cinematicEvent.ID))
                {
                    continue;
                }
                
                this.TriggerEvent(cinematicEvent, aManager);
            }
        }
    }
    
    /// <summary>
    /// Dispatches one marker event by ID. Queen_0 to Queen_2 pause managers (Queen_0 only when a
    /// dialogue starts) and hand control to a callback that later resumes the cinematic; the Camera
    /// and Player cases act at once.
    /// </summary>
    public void TriggerEvent(CinematicEvent aEvent, CinematicController.ObjectManager aManager)
    {
        switch (aEvent.ID)
        {
            case "Queen_0":
            
                // Both dialogues finish through DelphiFirstDialogueComplete, which resumes all
                // managers; with neither Delphi nor campaign level 0 the event does nothing and
                // the cinematic keeps running.
                if (HiveManager.Instance.HasDelphi)
                {
                    this.PauseManagers();
                    
                    ObjectSpawner delphiSpawner = GameObject.FindGameObjectWithTag("DelphiSpawner").GetComponent<ObjectSpawner>();
            
                    delphiSpawner.Spawn().GetComponent<DelphiController>().Initialize();
            
                    Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription = Singleton<GameInfoManager>.Instance.HostDescription;
                    
                    Dialoguer.StartDialogue(DialoguerDialogues.CampaignQueen, Dialoguer.POSITION.middleBottom, DelphiFirstDialogueComplete);
                }
                else if (HiveManager.Instance.CampaignLevel == 0)
                {
                    this.PauseManagers();
                    
                    Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription = Singleton<GameInfoManager>.Instance.HostDescription;

                    if (HiveManager.Instance.Backpack == null || HiveManager.Instance.Backpack.IsDead)
                    {
                        Dialoguer.StartDialogue(DialoguerDialogues.CampaignEasyQueenNoBackpack, Dialoguer.POSITION.middleBottom, DelphiFirstDialogueComplete);
                    }
                    else
                    {
                        Dialoguer.StartDialogue(DialoguerDialogues.CampaignEasyQueenBackpack, Dialoguer.POSITION.middleBottom, DelphiFirstDialogueComplete);
                    }
                }

            break;

            case "Queen_1":
                
                this.PauseManagers();
            
                // A backpack that exists but is dead skips the drop-in and resumes the camera at
                // once; a missing backpack still gets the drop-in.
                if (HiveManager.Instance.Backpack != null && HiveManager.Instance.Backpack.IsDead)
                {
                    this.NukeDropInComplete();
                }
                else
                {
                    HiveManager.Instance.Nuke.DropIn(this.NukeDropInComplete);
                }

            break;

            case "Queen_2":

                this.PauseManagers();

                // Both coroutines start now: the intro fires after 0.6 seconds and the second
                // dialogue after 3.6, i.e. 3.0 seconds after the intro, and that dialogue's end
                // resumes the camera.
                if (HiveManager.Instance.HasDelphi)
                {
                    StartCoroutine(this.StartDelphiRiseDelayed());
                    StartCoroutine(this.DelphiRiseComplete());
                }
                else
                {
                    this.DelphiSecondDialogueComplete();
                }

            break;

            case "Queen_3":
                
                // Does not pause; QueenActivated runs when the queen reports activation.
                HiveManager.Instance.Queen.Activate(this.QueenActivated);

            break;

            case "Queen_4":

                this.QueenDefeated();

            break;

            case "Camera_Move":

                // FloatValue is the travel speed toward the next marker.
                aManager.Moving(true, aEvent.FloatValue);

            break;

            case "Camera_Size":

                Singleton<GameInfoManager>.Instance.MainCameraSharedData.TransitionCameraSize(aEvent.IntValue, aEvent.FloatValue);

            break;

            case "Camera_Anchor":

                // Anchors the camera to this marker's own GameObject.
                Singleton<GameInfoManager>.Instance.MainCameraSharedData.LockedAnchor = aManager.CurrentMarker.gameObject;

            break;

            case "Camera_Offset_X":

                Singleton<GameInfoManager>.Instance.MainCameraSharedData.SetOffsetX(aEvent.FloatValue);

            break;

            case "Camera_Offset_Y":

                Singleton<GameInfoManager>.Instance.MainCameraSharedData.SetOffsetY(aEvent.FloatValue);

            break;

            case "Camera_Lock_X":

                // Arguments are the X and Y locks, matching the case names.
                Singleton<GameInfoManager>.Instance.MainCameraSharedData.SetCameraLocks(true, false);

            break;

            case "Camera_Lock_Y":

                Singleton<GameInfoManager>.Instance.MainCameraSharedData.SetCameraLocks(false, true);

            break;
            
            case "Camera_Lock_X_Y":

                Singleton<GameInfoManager>.Instance.MainCameraSharedData.SetCameraLocks(true, true);

            break;

            case "Player_Movement_Run":

                // The player is found by the marker's Identifier, so player markers must carry
                // their player number; IntValue sets WalkDirection on every animator and
                // FloatValue is the speed.
                PlayerDescription marchingPlayerDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(aManager.CurrentMarker.Identifier);
                
                foreach (Animator playerAnimator in marchingPlayerDescription.PlayerSharedData.MasterAnimator.animators)
                {
                    playerAnimator.SetInteger("WalkDirection", aEvent.IntValue);
                }

                aManager.Moving(true, aEvent.FloatValue);

            break;
            
            case "Enable_Game_UI":

                GameUIController gameUIController = HiveManager.Instance.GameUI;

                if (aEvent.BoolValue)
                {
                    gameUIController.EnablePlayerUI();
                }
                else
                {
                    gameUIController.DisablePlayerUI();
                }

                // Backpack health UI follows only while a backpack exists that is neither dying
                // nor held; boss UI only while bosses exist.
                if (HiveManager.Instance.Backpack != null && !HiveManager.Instance.Backpack.IsInDeath && !HiveManager.Instance.Backpack.IsHeld)
                {
                    gameUIController.BackpackHealthUI.DisplayUI = aEvent.BoolValue;
                }

                if (HiveManager.Instance.AIManager.AllBosses.Count > 0)
                {
                    gameUIController.bossUI.DisplayUI = aEvent.BoolValue;
                }

            break;

            case "Player_Movement_Idle":

                marchingPlayerDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(aManager.CurrentMarker.Identifier);

                // Only Speed is zeroed; the moving flag stays set, so the object holds its place
                // and Resume still treats the manager as in action.
                aManager.Speed = 0.0f;

                marchingPlayerDescription.PlayerSharedData.IdleInDirection(aEvent.IntValue, true, true);

            break;
                
            case "Pause_Manager":

                // Pauses only this manager; the rest of this marker's events still run.
                aManager.Paused = true;

            break;

            case "Ignore_Transition":

                // Lasts until the next marker transition or resume turns it back on.
                aManager.AutoTransition = false;

            break;

            default:

                Debug.LogWarning("No event for ID: " + aEvent.ID);

            break;
        }
    }
    
    /// <summary>
    /// aTriggerEvents defaults to true, and every caller in this class uses the default.
    /// </summary>
    private void ToNextMarker(CinematicController.ObjectManager aManager, bool aTriggerEvents = true)
    {
        aManager.TransitionToNextMarker();

        if (aTriggerEvents)
        {
            this.TriggerManagerEvents(aManager);
        }
    }

    /// <summary>
    /// Resumes only the camera; player managers stay paused until a later Resume.
    /// </summary>
    private void NukeDropInComplete()
    {
        this.ResumeObject(Singleton<GameInfoManager>.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Resumes every living manager, firing any current marker that was paused before it fired.
    /// </summary>
    private void DelphiFirstDialogueComplete()
    {
        this.Resume();
    }

    private System.Collections.IEnumerator StartDelphiRiseDelayed()
    {
        yield return NetWaitFor.Seconds(this, 0.6f);
        FindObjectOfType<DelphiController>().TriggerIntro();
    }

    private System.Collections.IEnumerator DelphiRiseComplete()
    {
        yield return NetWaitFor.Seconds(this, 3.6f);

        Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription = Singleton<GameInfoManager>.Instance.HostDescription;

        Dialoguer.StartDialogue(DialoguerDialogues.CampaignQueen2, Dialoguer.POSITION.middleBottom, DelphiSecondDialogueComplete);
    }
    
    private void DelphiSecondDialogueComplete()
    {
        this.ResumeObject(Singleton<GameInfoManager>.Instance.MainCamera.gameObject);
    }
    
    /// <summary>
    /// Clears CinematicInProgress and sends Resume to the level state machine; the controller
    /// itself is not disabled.
    /// </summary>
    private void QueenActivated()
    {
        this.Reset();
        HiveManager.Instance.LevelStateMachine.ReceiveMessage("Resume");

        if (HiveManager.Instance.HasDelphi)
        {
            DelphiController delphi = FindObjectOfType<DelphiController>();
            delphi.Activate();
        }
    }
    
    private void QueenDefeated()
    {
        NukeController nuke = HiveManager.Instance.Nuke;

        // Detonate path: the queen is killed, players are beamed out, each player gets a
        // queenEasyKill stat, and the level completes when detonation finishes. Otherwise the
        // queen counts as captured and a 10-second countdown ends in beam-out.
        if (nuke.ShouldDetonate)
        {
            HiveManager.Instance.QueenCaptured = false;
            HiveManager.Instance.Queen.BecomeDead();
            
            HiveManager.Instance.LevelSharedData.BeamPlayersOut(false);
            
            foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                playerDescription.Player.GetComponent<PlayerStats>().AddStat(PlayerStats.StatType.queenEasyKill, true, "Queen");
            }
            
            HiveManager.Instance.StatsManager.IncrementQueenKilled();

            nuke.StartDetonation(HiveManager.Instance.LevelSharedData.CompleteLevel);
        }
        else
        {
            HiveManager.Instance.QueenCaptured = true;
            
            if (HiveManager.Instance.HasDelphi)
            {
                FindObjectOfType<DelphiController>().StartBeamOut();
            }
            
            // Moving starts the camera toward its next marker at 3.25 without firing any event and
            // without unpausing it; Update moves it only while it is not paused.
            CinematicController.ObjectManager objectManager = this.objectManagers.Find(m => (m.AssociatedObject == Singleton<GameInfoManager>.Instance.MainCamera.gameObject));

            objectManager.Moving(true, 3.25f);

            HiveManager.Instance.GameUI.AlertUI.DisplayCountdown("UI-Mission_Beamout", true, 
                                                                            10, HiveManager.Instance.LevelSharedData.MissionCompleteBeamOut);
        }
    }

    /// <summary>
    /// Only clears the in-progress flag; marker positions and manager states are kept.
    /// </summary>
    public void Reset()
    {
        HiveManager.Instance.CinematicInProgress = false;
    }
}
