/*
 * Tests for the input library against faked Unity and Rewired input. One test has binding
 * expressions read keys, pads and mouse through polled `State`s, another has `NetPlayer`s answer
 * from Rewired players while offline, and a third records a replay and plays it back. Each test
 * starts and ends with fresh registries, because the constructor and `Dispose` both re-run the
 * registries' static initialisers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using draterex;
using draterex.input;
using draterex.input.ast;
using UnityEngine;
using Xunit;
using Button = draterex.input.Button;
using InState = draterex.input.State;

public class InputTests : EngineTest
{
    // The input library's registries and session are process-wide statics: each test starts and ends with empty ones.
    static void ClearRegistries()
    {
        // Invoking each type's static constructor again puts the statics it assigns back to their
        // initial values, so definitions from one test do not leak into the next.
        foreach (Type t in new[] { typeof(Button), typeof(Axis), typeof(Position) }) t.TypeInitializer.Invoke(null, null);
    }

    public InputTests() { ClearRegistries(); }

    public override void Dispose()
    {
        // `MP.reset` runs only once `Player.list` exists, which is the case in the tests that
        // start a game controller.
        if (Player.list != null) MP.reset();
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
            // This binding is malformed on purpose because its `(` is never closed. The test
            // expects its parse error in `Parser.error_text` and expects the axis to read 0.
            Axis.define("bad", "Bad", "g1alx * (left", 0);
            MP.reset();
        }
    }

    [Fact]
    public void BindingExpressionsReadKeysPadsAndMouse()
    {
        new GameObject("Net").AddComponent<BindingController>();
        // Runs one engine frame so the faked input takes effect, then polls a new `State`.
        Func<InState> poll = () => { EngineHost.RunFrame(); InState s = new InState(); s.poll(); return s; };

        Input.SetKey(KeyCode.RightArrow, true);
        Input.SetAxis("L_XAxis_1", 0.75f);
        Input.mousePosition = new Vector3(640, 360, 0);
        InState state = poll();
        Assert.Equal("Expected a `)` to close `g1alx * (@left`", Parser.error_text);
        Assert.False(state.getButton("jump"));
        // With only Right held and the pad at 0.75, `move` = -0+1 = 1, `aim` = 1*0.75, `stick`
        // keeps 0.75 because it is above the 0.2 dead zone, and `most` = max(0.375, 0) = 0.375.
        Assert.Equal(new[] { 1, 0.75, 0.75, 0.375 }, new[] { state.getAxis("move"), state.getAxis("aim"), state.getAxis("stick"), state.getAxis("most") });
        Assert.Equal(640, state.getPosition("cursor"));

        Input.SetKey(KeyCode.LeftArrow, true);
        Input.SetKey(KeyCode.Joystick1Button0, true);
        Input.SetMouseButton(0, true);
        Input.SetAxis("L_XAxis_1", 0.125f);
        state = poll();
        Assert.True(state.getButton("jump"));
        // With both arrows held, `move` = -1+1 = 0. The pad at 0.125 gives `aim` 0.125, `stick` 0
        // because it is inside the dead zone, and `most` 1 from the held mouse button.
        Assert.Equal(new[] { 0, 0.125, 0, 1 }, new[] { state.getAxis("move"), state.getAxis("aim"), state.getAxis("stick"), state.getAxis("most") });

        Input.SetKey(KeyCode.Joystick1Button0, false);
        Input.SetKey(KeyCode.Space, true);
        state = poll();
        // Jump still holds through `space` once the pad button is released, since the binding is
        // an or of the two.
        Assert.True(state.getButton("jump"));
        Assert.Equal(0, state.getAxis("bad"));
    }

    static void StartGameController()
    {
        new GameObject("GameInfoManager").AddComponent<GameInfoManager>();
        new GameObject("NetController").AddComponent<NetControllerImpl>();
        EngineHost.RunFrame();
    }

    [Fact]
    public void NetPlayersAnswerFromRewiredWhenNotOnline()
    {
        StartGameController();
        Rewired.Player second = Rewired.ReInput.players.GetPlayer(1);
        second.SetButton("Jump", true);
        second.SetAxis("Move Horizontal", -0.5f);
        EngineHost.RunFrame();

        NetPlayer player = NetPlayer.Players[1];
        Assert.False(NetPlayer.UseNet);
        // Rewired player 1 is `NetPlayer.Players[1]`. A button reads as down only on the frame it
        // was first seen held.
        Assert.True(player.GetButton("Jump") && player.GetButtonDown("Jump"));
        Assert.Equal(-0.5f, player.GetAxis("Move Horizontal"));
        Assert.False(NetPlayer.Players[0].GetButton("Jump"));
        EngineHost.RunFrame();
        Assert.True(player.GetButton("Jump"));
        Assert.False(player.GetButtonDown("Jump"));

        InState polled = new InState(), other = new InState();
        // `poll`'s second argument picks the player, so index 1 sees the held Jump and index 0
        // does not.
        polled.poll(null, 1);
        other.poll(null, 0);
        Assert.True(polled.getButton("Jump"));
        Assert.Equal(-0.5, polled.getAxis("Move Horizontal"));
        Assert.False(other.getButton("Jump"));
    }

    static List<string> Frame()
    {
        var states = new List<string>();
        // One printed current state per `Player`, in list order, for comparing recorded frames
        // with played ones.
        for (int i = 0; i < Player.list.length; i++) states.Add(((Player)Player.list[i]).current.print());
        return states;
    }

    [Fact]
    public void ReplayPlaysBackTheRecordedStates()
    {
        StartGameController();
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        NetControllerImpl.StartLocal();
        Assert.True(MP.start());
        EngineHost.RunFrame();
        Assert.True(Flow.isActive);
        string path = Path.Combine(SaveDir, "match.replay");
        Assert.True(Replay.record(path));

        var recorded = new List<List<string>>();
        for (int f = 0; f < 4; f++)
        {
            Rewired.ReInput.players.GetPlayer(0).SetButton("Jump", f % 2 == 0);
            Rewired.ReInput.players.GetPlayer(3).SetAxis("Aim Vertical", f * 0.25f);
            EngineHost.RunFrame();
            recorded.Add(Frame());
        }
        Flow.reset();
        Rewired.ReInput.players.GetPlayer(0).SetButton("Jump", false);

        // `Replay.play` answers an empty string when it accepts the loaded buffer.
        Assert.Equal(string.Empty, Replay.play(draterex.Buffer.load(path)));
        // One frame is run before collecting, so that the four collected frames line up with the
        // four recorded.
        EngineHost.RunFrame();
        var played = new List<List<string>>();
        for (int f = 0; f < 4; f++)
        {
            EngineHost.RunFrame();
            played.Add(Frame());
        }
        Assert.Equal(recorded, played);
        // Jump alternates between frames, so equal lists cannot come from four identical states.
        Assert.NotEqual(recorded[0], recorded[1]);
    }
}
