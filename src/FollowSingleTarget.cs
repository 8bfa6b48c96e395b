/*
 * Camera state that follows CameraSharedData.Anchor by adding the offset, clamping to the bounds,
 * snapping to pixels and smooth-damping, with extra smoothing time when the camera is far away.
 * While enabled, it listens for anchor changes. Online, a new anchor that isn't the local player's
 * character freezes tracking for anchorUpdateDelay seconds before the camera heads toward it.
 * Disabling the state removes the listener.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FollowSingleTarget : State 
{
    ///////////////////////////Member Fields////////////////////////
    #region Member Fields
    [SerializeField]
	[Tooltip("Amount of delay before the camera starts tracking the new anchor")]
	private float anchorUpdateDelay = 1.0f;

	[SerializeField]
	[Tooltip("Modifier used to smooth the camera at a different rate when the tracking is above a certain distance")]
	private float maxSmoothingModifier;

	protected CameraSharedData cameraSharedData;

	protected Transform cameraTransform;

	/// <summary>
	/// Kept so that a new anchor change restarts the delay instead of running a second timer
	/// alongside it.
	/// </summary>
	private Coroutine anchorUpdateCoroutine;
	private bool updatingAnchor;

	private Vector2 velocity = Vector3.zero;
    #endregion

    ///////////////////////////Setup////////////////////////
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

		cameraTransform = transform;
	}

	public override void DoEnable()
	{
		base.DoEnable();

		cameraSharedData.onAnchorUpdate += OnAnchorUpdate;
	}

	#endregion

	public override void DoAction()
	{
		// While the delay runs, the camera holds its position.
		if (cameraSharedData.Anchor == null || updatingAnchor)
		{
			return;
		}

		Vector3 target = cameraSharedData.Anchor.transform.position;

		Rect bounds = cameraSharedData.Bounds;

		float x, y;

		if (cameraSharedData.LockX)
		{
			x = cameraTransform.position.x;
		}
		else
		{
			x = target.x + cameraSharedData.Offset.x;
		}

		x = Mathf.Clamp(x, bounds.xMax + cameraSharedData.Offset.x, bounds.xMin - cameraSharedData.Offset.x);

		if (cameraSharedData.LockY)
		{
			y = cameraTransform.position.y;
		}
		else
		{
			y = target.y + cameraSharedData.Offset.y;
		}

		y = Mathf.Clamp(y, bounds.yMax + cameraSharedData.Offset.y, bounds.yMin - cameraSharedData.Offset.y);

		target = new Vector2(CameraUtilities.RoundToNearestPixel(x), CameraUtilities.RoundToNearestPixel(y));

		float finalSmoothingModifier = 0;
		// The distance is divided by 4, so extra smoothing applies only beyond 4 units. Example:
		// 12 units gives 3, which is then capped at maxSmoothingModifier; 3 units gives 0.75, so
		// no extra smoothing.
		float distance = Vector2.Distance(target, cameraTransform.position) / 4;
		if (distance > 1)
		{
			finalSmoothingModifier = Mathf.Clamp(distance, 0.0f, maxSmoothingModifier);
		}

		Vector2 finalPosition = Vector2.SmoothDamp(cameraTransform.position, target, ref velocity, cameraSharedData.SmoothRate + finalSmoothingModifier, float.MaxValue, NetTime.deltaTime);
		finalPosition.x = Mathf.Round(finalPosition.x * 100) / 100;
		finalPosition.y = Mathf.Round(finalPosition.y * 100) / 100;
		cameraTransform.position = finalPosition;
	}

	private void OnAnchorUpdate()
	{
		// Offline, anchor changes take effect immediately with no delay.
		if (draterex.Status.isOnline)
		{
			// Keeping camera on player when going online
			int myPlayerNumber = draterex.Slot.findLocal();
			PlayerDescription pd = GameInfoManager.Instance.GetPlayerDescriptionByPlayerNumber(myPlayerNumber);
			// A missing description also starts the delay; only the local player's own character
			// skips it.
			if (pd == null || pd.Player != cameraSharedData.Anchor)
			{
				if (anchorUpdateCoroutine != null)
				{
					StopCoroutine(anchorUpdateCoroutine);
				}
				anchorUpdateCoroutine = StartCoroutine(ProcessAnchorUpdate());
			}
		}
	}

	private IEnumerator ProcessAnchorUpdate()
	{
		updatingAnchor = true;

		yield return NetWaitFor.Seconds(this, anchorUpdateDelay);

		// The handle is cleared so the next anchor change doesn't stop a coroutine that has
		// already finished.
		updatingAnchor = false;
		anchorUpdateCoroutine = null;
	}

	#region Cleanup

	public override void DoDisable()
	{
		base.DoDisable();

		cameraSharedData.onAnchorUpdate -= OnAnchorUpdate;
	}

	#endregion
}
