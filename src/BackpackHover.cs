/*
 * Lets the host's input device steer the backpack in four directions at hoverSpeed, but only while
 * nobody holds it and no player is alive. Entering the state turns on modification listening,
 * locks the rigidbody, shows the hover particles and creates the hover FMOD event with its "state"
 * parameter set to 1. Each DoAction moves that event's 3D position to the backpack. Leaving the
 * state unlocks the rigidbody, hides the particles and stops the event; OnDestroy also stops the
 * event.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackpackHover : State
{
	[SerializeField]
	private float hoverSpeed = 2.0f;
	[SerializeField]
	private ParticleSystem hoverParticles;

	[SerializeField]
	[FMODUnity.EventRef]
	[Header ("FMOD Events")]
	private string hoverSoundName;

    private FMOD.Studio.EventInstance hoverEventSound;

	private BackpackController backpackController;
	private PlayerDescription playerDescription;

	#region Setup

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("Idle");
		keys.Add("Float");

		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();
		backpackController = GetComponent<BackpackController>();

		// The particles stay hidden until the state is entered.
		hoverParticles.gameObject.SetActive(false);
	}

	public override void DoEnable()
	{
		base.DoEnable();

		backpackController.ModificationCheck.Listening = true;
		backpackController.Rigidbody.Locked = true;

		hoverParticles.gameObject.SetActive(true);

		// The host's description is read again on each entry, and its input device drives all
		// steering.
		playerDescription = GameInfoManager.Instance.HostDescription;
		hoverEventSound = FMODUnity.RuntimeManager.CreateInstance(hoverSoundName);
        AudioController.SetParameterValue(hoverEventSound, "state", 1f);
	}

	#endregion

	public override void DoAction()
	{
		base.DoAction();

        AudioController.Set3DAttributes(hoverEventSound, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));

        if (backpackController.IsHeld == false && GameInfoManager.Instance.AnyLivingPlayers == false)
		{                
            // The horizontal axis is read first (true) and the vertical axis later (false). Each
            // axis moves at most one step per frame, and a 0.1 deadzone ignores small stick
            // values.
            float movementInput = InputUtilities.GetMovementInput(playerDescription.InputDevice, true);                
            if (movementInput >
                0.1f)
			{
                RaycastHit2D hit;
                // The probe covers exactly the distance about to be moved. If anything is hit, the
                // step is skipped entirely rather than shortened. Example: hoverSpeed 2 at a
                // deltaTime of 0.02 probes and moves 0.04 units.
                backpackController.Rigidbody.CheckDirection(DIRECTION.right, hoverSpeed * NetTime.deltaTime, out hit);
                if (hit.collider == null)
                {
                    transform.Translate(Vector3.right * (hoverSpeed * NetTime.deltaTime));
                }                
			}
			else if (movementInput < -0.1f)
			{
                RaycastHit2D hit;
                backpackController.Rigidbody.CheckDirection(DIRECTION.left, hoverSpeed * NetTime.deltaTime, out hit);
                if (hit.collider == null)
                {
                    transform.Translate(Vector3.left * (hoverSpeed * NetTime.deltaTime));
                }
				
			}

			// The same input value is reused for the vertical axis, so diagonal input moves on
			// both axes in one frame.
			movementInput = InputUtilities.GetMovementInput(playerDescription.InputDevice, false);
                

            if (movementInput > 0.1f)
			{
                RaycastHit2D hit;
                backpackController.Rigidbody.CheckDirection(DIRECTION.up, hoverSpeed * NetTime.deltaTime, out hit);
                if (hit.collider == null)
                {
                    transform.Translate(Vector3.up * (hoverSpeed * NetTime.deltaTime));
                }
				
			}
			else if (movementInput < -0.1f)
			{
                RaycastHit2D hit;
                backpackController.Rigidbody.CheckDirection(DIRECTION.down, hoverSpeed * NetTime.deltaTime, out hit);
                if (hit.collider == null)
                {
                    transform.Translate(Vector3.down * (hoverSpeed * NetTime.deltaTime));
                }
				
			}
		}
	}

	public override void DoDisable()
	{
		base.DoDisable();

		backpackController.Rigidbody.Locked = false;

		hoverParticles.gameObject.SetActive(false);
        UnloadFMODEvent();
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        if (hoverEventSound != null)
        {
            AudioController.Stop(hoverEventSound, "state");
        }
    }
}
