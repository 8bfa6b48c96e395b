/*
 * Handles the slide on slick ground. The slide ends with Jump when a fresh Jump press finds no
 * ceiling within 0.2, and with Grounded on horizontal input past ±0.1 or once the surface is no
 * longer slick. Otherwise the base sliding physics runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputPhys2dSliding : Phys2dSliding 
{
    protected Animator[] anims;

	#region Public Methods

    public override void Initialize()
    {
        base.Initialize();
        // Animators are read from a MasterAnimator on the same object, not through
        // PlayerSharedData.
        anims = GetComponent<MasterAnimator>().animators;
    }

	public override void DoAction ()
	{
        if (playerSharedData.PlayerDescription.CanInput)
        {
            // Same fresh-press and ceiling rule as the grounded movement state. A blocked jump
            // sets tempIsJumping, so Jump must be released before another attempt.
            if (data.device.GetButton("Jump") && !data.tempIsJumping)
            {
                RaycastHit2D hit = data.phys2dCollision.CheckDirection(0.2f, (int)data.layerMask, data.phys2dCollision.TopPacket);

                if (hit.collider == null)
                {
                    foreach (Animator anim in anims)
                    {
                        anim.SetTrigger("Jump");
                    }
                    data.IsInAir = true;
                    data.lastHorizontalSpeed = 0;
                    parentStateMachine.ReceiveMessage("Jump");
                    return;
                }
                else
                {
                    data.tempIsJumping = true;
                }
            }

            float axisHorizontalValue = InputUtilities.GetMovementInput(data.device, true);

            if (axisHorizontalValue >= 0.1f || axisHorizontalValue <= -0.1f)
            {
                parentStateMachine.ReceiveMessage("Grounded");
                return;
            }
        }

		// This check runs even without input allowed, so leaving slick ground always ends the
		// slide.
		if (!data.onSlickSurface)
		{
			parentStateMachine.ReceiveMessage ("Grounded");
			return;
		}

		base.DoAction();
	}

	public override void DoDisable ()
	{
		base.DoDisable();
	}

	#endregion
	#region Private Methods
	#endregion
}
