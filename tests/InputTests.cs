using System;
using draterex;
using draterex.input;
using draterex.input.ast;
using UnityEngine;
using Xunit;
using Button = draterex.input.Button;
using InState = draterex.input.State;

public class InputTests : EngineTest
{
    // The input registries are process-wide statics: each test starts and ends with empty ones.
    static void ClearRegistries()
    {
        foreach (Type t in new[] { typeof(Button), typeof(Axis), typeof(Position) }) t.TypeInitializer.Invoke(null, null);
    }

    public InputTests() { ClearRegistries(); }

    public override void Dispose()
    {
        if (Flow.isActive) Flow.reset();
        Replay.reset();
        NetPlayer.UseNet = false;
        ClearRegistries();
        base.Dispose();
    }

    // Sets its bindings up as the game's controller does, once the input library is initialised.
    class BindingController : NetController
    {
        public override void Setup()
        {
            Button.define("jump", "Jump", "space || g1b1");
            Axis.define("move", "Move", "-left+right", 0);
            Axis.define("aim", "Aim", "if(shift,0.5,1)*g1alx", 0);
            Axis.define("stick", "Stick", "dz(gx,0.2)", 0);
            Axis.define("most", "Most", "max(g1alx/2, mouse1)", 0);
            Position.define("cursor", 0, 2000, "Cursor", "mx", 1);
            Axis.define("bad", "Bad", "g1alx * (left", 0);
            MP.reset();
        }
    }

    [Fact]
    public void BindingExpressionsReadKeysPadsAndMouse()
    {
        new GameObject("Net").AddComponent<BindingController>();
        Func<InState> poll = () => { EngineHost.RunFrame(); InState s = new InState(); s.poll(); return s; };

        Input.SetKey(KeyCode.RightArrow, true);
        Input.SetAxis("L_XAxis_1", 0.75f);
        Input.mousePosition = new Vector3(640, 360, 0);
        InState state = poll();
        Assert.Equal("Expected a `)` to close `g1alx * (@left`", Parser.error_text);
        Assert.False(state.getButton("jump"));
        Assert.Equal(new[] { 1, 0.75, 0.75, 0.375 }, new[] { state.getAxis("move"), state.getAxis("aim"), state.getAxis("stick"), state.getAxis("most") });
        Assert.Equal(640, state.getPosition("cursor"));

        Input.SetKey(KeyCode.LeftArrow, true);
        Input.SetKey(KeyCode.Joystick1Button0, true);
        Input.SetMouseButton(0, true);
        Input.SetAxis("L_XAxis_1", 0.125f);
        state = poll();
        Assert.True(state.getButton("jump"));
        Assert.Equal(new[] { 0, 0.125, 0, 1 }, new[] { state.getAxis("move"), state.getAxis("aim"), state.getAxis("stick"), state.getAxis("most") });

        Input.SetKey(KeyCode.Joystick1Button0, false);
        Input.SetKey(KeyCode.Space, true);
        state = poll();
        Assert.True(state.getButton("jump"));
        Assert.Equal(0, state.getAxis("bad"));
    }
}
