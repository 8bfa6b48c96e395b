/*
 * Runs the StateMachine with two logging states. On the first frame the starting state is enabled
 * and then acted on, and an unknown message changes nothing. A listed transition key switches
 * states by the next frame, disabling the old state and then enabling and acting the new one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StateMachineTests : EngineTest
{
    class Idle : State
    {
        public List<string> log = new List<string>();
        public override List<string> SetupTransitionKeys() { return new List<string> { "Go" }; }
        public override void DoEnable() { log.Add("Idle.Enable"); }
        public override void DoAction() { log.Add("Idle.Action"); }
        public override void DoDisable() { log.Add("Idle.Disable"); }
    }

    /// <summary>
    /// Run has no DoDisable override, so its log only ever holds Enable and Action entries.
    /// </summary>
    class Run : State
    {
        public List<string> log = new List<string>();
        public override List<string> SetupTransitionKeys() { return new List<string> { "Stop" }; }
        public override void DoEnable() { log.Add("Run.Enable"); }
        public override void DoAction() { log.Add("Run.Action"); }
    }

    [Fact]
    public void StartEnablesFirstStateUpdateActsAndMessagesSwitch()
    {
        GameObject go = new GameObject("Machine");
        go.SetActive(false);
        StateMachine machine = go.AddComponent<StateMachine>();
        Idle idle = go.AddComponent<Idle>();
        Run run = go.AddComponent<Run>();
        Transitions(idle, "Go", "Run");
        Transitions(run, "Stop", "Idle");
        // Idle is passed as the starting state, followed by the full list of idle and run.
        StateList(machine, idle, idle, run);
        go.SetActive(true);

        // The object was activated just before this frame, so this first frame both enables Idle
        // and acts on it.
        EngineHost.RunFrame();
        Assert.Equal(new[] { "Idle.Enable", "Idle.Action" }, idle.log);

        machine.ReceiveMessage("Unknown");
        Assert.Same(idle, machine.CurrentState);

        machine.ReceiveMessage("Go");
        EngineHost.RunFrame();
        Assert.Same(run, machine.CurrentState);
        Assert.Equal("Run", machine.CurrentStateName);
        Assert.Equal("Idle.Disable", idle.log[idle.log.Count - 1]);
        Assert.Equal(new[] { "Run.Enable", "Run.Action" }, run.log);
    }
}
