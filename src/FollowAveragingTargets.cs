/*
 * Camera state that moves toward the mean position of a set of targets. On first enable the set
 * holds every player, plus the backpack when the level is in IdleLevel and the backpack is neither
 * held nor dying. Each action averages the targets and pulls that point back toward the camera
 * anchor when it strays past AnchorLimitX or AnchorLimitY. It then adds the offset, clamps to the
 * bounds, snaps to pixels and smooth-damps there, rounding to hundredths. Other code can add,
 * remove or clear targets, and the camera holds still while there is no anchor.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowAveragingTargets : State
{
	/// <summary>
	/// Filled only once; later enables keep it, so after that it changes only through AddTarget,
	/// RemoveTarget and ResetTargetsList.
	/// </summary>
	private HashSet<GameObject> targets;

	private CameraSharedData cameraSharedData;

	private Transform cameraTransform;

	private Vector2 velocity = Vector3.zero;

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

		if (targets == null)
		{
			targets = new HashSet<GameObject>();
            foreach (PlayerDescription i_desc in GameInfoManager.Instance.AllPlayerDescriptions)
            {
                targets.Add(i_desc.Player);
            }

			if (HiveManager.Instance.Backpack != null)
			{
				System.Type currentType = HiveManager.Instance.LevelStateMachine.CurrentState.GetType();
				if (currentType == typeof(IdleLevel))
				{
					if (HiveManager.Instance.Backpack.IsHeld == false && HiveManager.Instance.Backpack.IsInDeath == false)
					{
						targets.Add(HiveManager.Instance.Backpack.gameObject);
					}
				}
			}
		}
	}

	#endregion

	public override void DoAction()
	{
		if (cameraSharedData.Anchor == null)
		{
			// With no anchor the camera stays put, even when there are targets.
			return;
		}

		Vector2 target = Vector2.zero;
		bool aggregateTarget = false;
		if (targets.Count > 0)
        {
			aggregateTarget = true;

            foreach (GameObject i_target in targets)
				{
                    target += (Vector2)i_target.transform.position;
                }
            //this is really just the average but if we wanted to make it a weighted average then we would use a dictionary with a float value
            target /= (float)Mathf.Clamp(targets.Count, 1, 6);
		}
        else
        {
            target = cameraSharedData.Anchor.transform.position;
        }

		float x = cameraTransform.position.x;
		if (cameraSharedData.LockX == false)
		{
			x = target.x + cameraSharedData.Offset.x;

			if (aggregateTarget)
			{
				float distance = target.x - cameraSharedData.Anchor.transform.position.x;
				// A mean that is AnchorLimitX or more from the anchor gets pulled back to exactly
				// AnchorLimitX. Example: limit 5 and distance 8 give a difference of 8 × (1 − 5/8)
				// = 3, so the point moves 3 toward the anchor and ends 5 away.
				if (distance >= cameraSharedData.AnchorLimitX || distance <= -cameraSharedData.AnchorLimitX)
				{
					Vector2 difference = Vector2.right * distance;
					difference *= 1 - (cameraSharedData.AnchorLimitX / Mathf.Abs(distance));
					target -= difference;
				}

				x = target.x + cameraSharedData.Offset.x;
			}
		}
		x = Mathf.Clamp(x, cameraSharedData.Bounds.xMax + cameraSharedData.Offset.x, cameraSharedData.Bounds.xMin - cameraSharedData.Offset.x);

		float y = cameraTransform.position.y;
		if (cameraSharedData.LockY == false)
		{
			y = target.y + cameraSharedData.Offset.y;

			if (aggregateTarget)
			{
				float distance = target.y - cameraSharedData.Anchor.transform.position.y;
				if (distance >= cameraSharedData.AnchorLimitY || distance <= -cameraSharedData.AnchorLimitY)
				{
					Vector2 difference = Vector2.up * distance;
					difference *= 1 - (cameraSharedData.AnchorLimitY / Mathf.Abs(distance));
					target -= difference;
				}

				y = target.y + cameraSharedData.Offset.y;
			}
		}
		y = Mathf.Clamp(y, cameraSharedData.Bounds.yMax + cameraSharedData.Offset.y, cameraSharedData.Bounds.yMin - cameraSharedData.Offset.y);

		Vector2 newPosition = new Vector2(CameraUtilities.RoundToNearestPixel(x), CameraUtilities.RoundToNearestPixel(y));

		// velocity persists across frames so that SmoothDamp can ease in and out, with SmoothRate
		// as the smoothing time.
		Vector2 finalPosition = Vector2.SmoothDamp(cameraTransform.position, newPosition, ref velocity, cameraSharedData.SmoothRate, float.MaxValue, NetTime.deltaTime);
		// Rounds to two decimals; for example, 3.14159 becomes 3.14.
		finalPosition.x = Mathf.Round(finalPosition.x * 100) / 100;
		finalPosition.y = Mathf.Round(finalPosition.y * 100) / 100;
		cameraTransform.position = finalPosition;
	}

	/// <summary>
	/// If this runs before the first DoEnable, the set created here stops DoEnable from adding the
	/// players and the backpack.
	/// </summary>
	public void AddTarget(GameObject aGameObject)
	{
		if (targets == null)
		{
			targets = new HashSet<GameObject>();
		}
		targets.Add(aGameObject);
	}

	public void RemoveTarget(GameObject aGameObject)
	{
		if (targets != null)
		{
			targets.Remove(aGameObject);
		}
	}

	/// <summary>
	/// An emptied set is never refilled by DoEnable, so DoAction then follows the anchor alone.
	/// </summary>
	public void ResetTargetsList()
	{
		if (targets != null)
		{
			targets.Clear();
		}
	}
}
