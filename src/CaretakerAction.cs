/*
 * A BossAction for the Caretaker boss that also carries a movement-or-action type and a weight.
 */
using System;
using UnityEngine;

[Serializable]
public class CaretakerAction : BossAction 
{
	[SerializeField]
	private BossAction.TYPE type;
	[SerializeField]
	private float weight;

	public BossAction.TYPE Type
	{
		get{ return type; }
	}

	public float Weight
	{
		get{ return weight; }
	}
}
