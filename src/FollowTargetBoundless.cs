/*
 * Camera state that smooth-damps toward LockedAnchor plus the offset, with no bounds clamp and no
 * pixel snapping. It does nothing while LockedAnchor is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowTargetBoundless : State
{
	private CameraSharedData cameraSharedData;

	private Vector2 velocity;

	#region Setup

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();

		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();

		cameraSharedData = GetComponent<CameraSharedData>();
	}

	#endregion

	public override void DoAction()
	{
		base.DoAction();

		if (cameraSharedData.LockedAnchor == null)
		{
			return;
		}

		Vector3 followPosition = new Vector3(cameraSharedData.LockedAnchor.transform.position.x + cameraSharedData.Offset.x, cameraSharedData.LockedAnchor.transform.position.y + cameraSharedData.Offset.y, cameraSharedData.LockedAnchor.transform.position.z);

		// The check compares against the anchor's own position, not followPosition.
		if (transform.position != cameraSharedData.LockedAnchor.transform.position)
		{
			// SmoothDamp returns a Vector2, so assigning it to the position sets z to 0.
			transform.position = Vector2.SmoothDamp(transform.position, followPosition, ref velocity, cameraSharedData.SmoothRate, float.MaxValue, NetTime.deltaTime);
		}
	}
}
