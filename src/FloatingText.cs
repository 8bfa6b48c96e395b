/*
 * Drifts a pooled text object toward a target point each frame by smooth damping, keeping the
 * velocity in a field between frames.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : PooledTimedDestroy
{
    [SerializeField]
    private Text textField;
    public Text TextField { get { return textField; } }

    [SerializeField]
    [Tooltip("Higher the smoother/slower")]
    private float smoothRate = 0;

    private Vector2 velocity = Vector2.zero;

    public void Activate()
    {
        // The default target is half a unit above the current position.
        Activate(smoothRate, transform.position + (Vector3.up / 2));
    }

    public void Activate(float aRate, Vector2 aTargetPosition)
    {
        StartCoroutine(ProcessActivation(aRate, aTargetPosition));
    }


    IEnumerator ProcessActivation(float aRate, Vector2 aTargetPosition)
    {
        while (true)
        {
            // Assigning the Vector2 result sets z to 0, and the loop never ends by itself, so
            // movement continues until the coroutine is stopped.
            transform.position = Vector2.SmoothDamp(transform.position, aTargetPosition, ref velocity, aRate, float.MaxValue, NetTime.deltaTime);

            yield return null;
        }
    }
}
