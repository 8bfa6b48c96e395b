using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This handler holds and acts on animation events that originate from a Spine animation. Use this
/// to allow different animations on a single object to have different events.
/// </summary>
public class ChildAnimationHandler : MonoBehaviour
{
    [System.Serializable]
    /// <summary>
    /// Simple data class for mapping a serialized key to a unity event. Used by the main handler
    /// above to find and action the Spine animation event being triggered.
    /// </summary>
	public class TriggerableEvent
	{
		[SerializeField] private string key;
		[SerializeField] private UnityEvent action;
		public string Key { get { return key; } }
		public UnityEvent Action { get { return action; } }
	}

	[SerializeField] private TriggerableEvent[] events;

    /// <summary>
    /// Attempts to find the appropriate unity event for the passed Spine animation event key.
    /// </summary>
    /// <param name="aKey">The Spine animation event currently being triggered</param>
	public void TriggerAnimationEvent(string aKey)
	{
        // Gives the first entry whose key matches. Duplicate keys after it are never invoked.
        TriggerableEvent triggerableEvent = System.Array.Find(events, e => e.Key == aKey);
        if(triggerableEvent != null) {
            triggerableEvent.Action.Invoke();
        } else {
            Debug.LogWarning("[ChildAnimatorHandler] No triggerable event found for key: " + aKey);
        }
	}
}
