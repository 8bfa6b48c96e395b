/*
 * State that, on entry, asks the leader's manager to remove this leader's shared data from its
 * path leaders; "Reset" is its only transition key.
 */
using UnityEngine;
using System.Collections.Generic;

public class Despawn : State
{
    private LeaderSharedData sharedData;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();
        transitions.Add("Reset");
        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();

        sharedData = base.GetComponent<LeaderSharedData>(); 
    }

    public override void DoEnable()
    {
        sharedData.Manager.RemovePathLeader(sharedData);
    }
}
