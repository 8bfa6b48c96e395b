/*
 * Pairs a health threshold with a UnityEvent, a repeat flag and a processed flag that the caller
 * sets.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class HealthEvent {
	[SerializeField]
	private float percent;
	
	[SerializeField]
	private bool repeats;
	
	[SerializeField]
	private UnityEvent action;
	private bool processed;
	
	public float Percent {
		get {
			// Stored as a whole percent and returned as a fraction, so 25 gives 0.25.
			return percent / 100f;
		}
	}
	public UnityEvent Action {
		get {
			return action;
		}
	}
	public bool Repeats {
		get {
			return repeats;
		}
	}
	public bool Processed {
		get {
			return processed;
		}
		set {
			processed = value;
		}
	}
}
