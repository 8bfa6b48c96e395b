/*
 * Shakes the transform it sits on by jittering position and rotation around a base pose captured
 * when the shake starts, with magnitude decaying as the remaining time runs out. Axes not locked
 * in CameraSharedData take their base from the current position each frame, so following still
 * moves the camera during a shake. Only one shake coroutine is kept, and stopping it restores the
 * captured pose.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Controls camera shake animations <br />
/// Specifically responsible for shaking the camera
/// </summary>
public class Shake : MonoBehaviour
{
    [SerializeField]
    private float duration;
    [SerializeField]
    private float magnitude;

	[SerializeField, Tooltip("Multiplier that modifies the camera's position when shaking [across all shakes]")]
	private float positionMultiplier = 1.5f;

	[SerializeField, Tooltip("Multiplier that modifies the camera's rotation when shaking [across all shakes]")]
	private float rotationMultiplier = 0.1f;

    private Quaternion originalRotation;
    private CameraSharedData cameraSharedData;
    private Vector3 originalPosition;
	private Coroutine shakeCoroutine;
    
    void Start()
    {
        cameraSharedData = GetComponent<CameraSharedData>();
    }

	private IEnumerator ProcessShake(float aActualDuration, float aActualMagnitude, bool aIndefiniteShake)
	{           
		// Counts down from the duration; an indefinite shake never decreases it and runs until
		// StopShake.
		float lElapsedTime = aActualDuration;
		originalPosition = transform.position;
		originalRotation = transform.rotation;
		
		do
		{
			lElapsedTime -= aIndefiniteShake? 0.0f : NetTime.deltaTime;

			if (!cameraSharedData.LockX)
			{
				originalPosition.x = this.transform.position.x;
			}
			if (!cameraSharedData.LockY)
			{
				originalPosition.y = this.transform.position.y;
			}
			Vector3 shakePosition = originalPosition + NetRandom.insideUnitSphere * aActualMagnitude * positionMultiplier;
			shakePosition.z = 0;
			transform.position = shakePosition;
			transform.rotation = new Quaternion(
				originalRotation.x + NetRandom.Range(-aActualMagnitude, aActualMagnitude) * rotationMultiplier,
				originalRotation.y + NetRandom.Range(-aActualMagnitude, aActualMagnitude) * rotationMultiplier,
				originalRotation.z + NetRandom.Range(-aActualMagnitude, aActualMagnitude) * rotationMultiplier,
				originalRotation.w + NetRandom.Range(-aActualMagnitude, aActualMagnitude) * rotationMultiplier);
			// Magnitude is scaled by the remaining fraction every frame, so decay compounds. With
			// duration 1, magnitude 1 and 0.5 s frames: the first frame shakes at 1 then drops to
			// 0.5, the second shakes at 0.5, remaining time hits 0 and the loop ends.
			aActualMagnitude = Mathf.Clamp(aActualMagnitude * (lElapsedTime / aActualDuration), 0, float.MaxValue);

			yield return null;
		} while (lElapsedTime > 0);
		transform.position = originalPosition;
		transform.rotation = originalRotation;
		shakeCoroutine = null;
	}

	public void StartShake(float aScale, bool aIndefiniteShake = false)
	{
        float aActualMagnitude = magnitude * aScale;
		float aActualDuration = duration * aScale;
		// Stopping first restores the previous pose, so the new shake captures the resting pose
		// rather than a shaken one.
		StopShake();
		shakeCoroutine = StartCoroutine(ProcessShake(aActualDuration, aActualMagnitude, aIndefiniteShake));
	}

	public void StartShake(float aMagnitude, float aDurationModifer, float aActualDuration, bool aIndefiniteShake = false)
	{
		float actualMagnitude = aMagnitude;
		float actualDuration = aActualDuration + aDurationModifer;
		StopShake ();
		shakeCoroutine = StartCoroutine( ProcessShake( actualDuration, actualMagnitude, aIndefiniteShake));
	}

	public void StopShake()
	{
		if (shakeCoroutine != null)
		{
			StopCoroutine(shakeCoroutine);
			transform.position = originalPosition;
			transform.rotation = originalRotation;
			shakeCoroutine = null;
		}
	}
}
