/*
 * Plays the mech show and hide animations through Animator triggers, with coroutines that wait on
 * base layer state, and an animation event that calls the action stored by ShowMech.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AlienAttackScreenMech : MonoBehaviour
{
	private Animator animator;

	private Action stompAction;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public IEnumerator ShowMech(Action a)
	{
		string stateName = "AutoCalc - MechFinish";
		stompAction = a;
		animator.SetTrigger("Show Mech");
		// Finishes once base layer 0 reaches the finish state.
		while (!animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
		{
			yield return null;
		}
	}

	public IEnumerator HideMech()
	{
		string stateName = "AutoCalc - MechFinish";
		animator.SetTrigger("Hide Mech");
		// Waits until layer 0 leaves the finish state, then one extra frame.
		while (animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
		{
			yield return null;
		}
		yield return null;
	}

	public void OnMechStompAnimationEvent()
	{
		stompAction();
	}
}
