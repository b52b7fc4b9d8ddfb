/*
 * Builds small circuit boards in a scene through the Bd helpers and checks how current moves
 * through sources, links, gates and outputs as the board ticks. Bd.Board runs a builder lambda and
 * keeps the new Circuit in the static Bd.C. Bd.Ticks reads that field, so it only counts ticks of
 * the board built most recently. Parts are wired forward: each part gets the element it feeds as
 * an OutConnection with an input index. Builders therefore create the downstream part first and
 * hand it to the upstream one. Time advances either by Host.Wait in seconds or by Bd.Ticks in
 * ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Boards built as a scene builds them: parts under a Circuit, fields set by the serializer.</summary>
static class Bd
{
    /// <summary>
    /// Last board built by Board; Ticks reads its TickCount, so a test must build its board before
    /// calling Ticks.
    /// </summary>
    public static Circuit C;

    /// <summary>
    /// The frequency goes into the Circuit's _Frequency field; at 20 the tick test expects 19 or 20
    /// ticks in one second, so it reads as ticks per second.
    /// </summary>
    public static Circuit Board(Action<Transform> build, float frequency = 10f)
    {
        // C is assigned before build runs, so the lambda can parent its parts under C.transform;
        // the tests' lambdas capture parts into locals they read after Board returns.
        Kit.Scene("Board", () => { C = Kit.Go("Board").Add<Circuit>("_Frequency", frequency); build(C.transform); });
        return C;
    }

    /// <summary>
    /// The index picks the target's input; gates take 1 for their second input.
    /// </summary>
    public static OutConnection To(CircuitElement t, int i = 0) { return new OutConnection(t, i); }

    /// <summary>
    /// The mesh object is active only when on is true; Led and Switch each get a pair of these, one
    /// per state.
    /// </summary>
    public static GameObject Mesh(GameObject part, string name, bool on = false)
    {
        var m = Kit.Go(name, part.transform);
        m.SetActive(on);
        return m;
    }

    /// <summary>
    /// f holds alternating field names and values, which are passed on unchanged.
    /// </summary>
    public static T Part<T>(Transform p, params object[] f) where T : Component { return Kit.Part<T>(typeof(T).Name, p, f); }

    public static Led Led(Transform p, params object[] f)
    {
        var g = Kit.Go("Led", p);
        // Off starts active and On inactive, matching an unlit Led; any extra field pairs in f
        // follow the mesh fields.
        return g.Add<Led>(new object[] { "_OnMesh", Mesh(g, "On"), "_OffMesh", Mesh(g, "Off", true) }.Concat(f).ToArray());
    }

    /// <summary>A part's object with the collider that mouse clicks need.</summary>
    public static GameObject Clickable(string name, Transform p)
    {
        var g = Kit.Go(name, p);
        g.AddComponent<BoxCollider>();
        return g;
    }

    public static Switch Switch(Transform p, CircuitElement to, bool on = false)
    {
        var g = Clickable("Switch", p);
        // Both meshes follow on, so the visuals agree with _State from the start: on shows On and
        // hides Off, off does the reverse.
        return g.Add<Switch>("_State", on, "_OnMesh", Mesh(g, "On", on), "_OffMesh", Mesh(g, "Off", !on), "_Outgoing", To(to));
    }

    public static Battery Battery(Transform p, CircuitElement to, int i = 0) { return Part<Battery>(p, "_Outgoing", To(to, i)); }

    /// <summary>
    /// The Pin takes an array of outgoing connections, so one source can feed several parts through
    /// it.
    /// </summary>
    public static Pin Pin(Transform p, params OutConnection[] to) { return Part<Pin>(p, "_Outgoings", to); }

    /// <summary>Runs frames until the board has ticked n more times.</summary>
    public static void Ticks(int n)
    {
        // Stops once TickCount has grown by n, or after 500 frames so that a stopped board cannot
        // hang the loop; the caller's asserts then catch the missing ticks. For example, from
        // TickCount 4 with n 2 it runs frames until TickCount reaches 6.
        for (int t = C.TickCount + n, f = 0; C.TickCount < t && f < 500; f++)
            Host.Frame();
    }
}

public class CircuitTests : WorldTest
{
    [Fact]
    public void BatterySwitchLedLightsOnlyAfterClick()
    {
        Led led = null; Switch sw = null;
        // Built from the Led back to the Battery because each part needs its target: Battery feeds
        // the Switch, which feeds the Led. The switch starts open.
        Bd.Board(b => { led = Bd.Led(b); sw = Bd.Switch(b, led); Bd.Battery(b, sw); });
        Host.Wait(1f);
        Assert.False(led.OutputState);
        Host.Click(sw.gameObject);
        Host.Wait(1f);
        Assert.True(led.OutputState);
    }

    [Fact]
    public void TicksAtFrequencyWithEventsFastForwardAndHeartbeats()
    {
        var log = new List<string>();
        // An empty board at 20 ticks per second, so ticks and events can be counted without any
        // parts.
        var c = Bd.Board(b => { }, 20f);
        c.BeginOfTick += () => log.Add("b");
        c.SignalTriggered += () => log.Add("s");
        c.EndOfTick += () => log.Add("e");
        c.OnActivateHeartbeats += () => log.Add("on");
        c.OnDeactivateHeartbeats += () => log.Add("off");
        Host.Wait(1f);
        // One second at 20 per second allows 19 or 20 ticks, depending on frame timing.
        Assert.InRange(c.TickCount, 19, 20);
        // Each tick fires BeginOfTick, SignalTriggered and EndOfTick, in that order.
        Assert.Equal("bsebse", string.Concat(log.Take(6)));
        int t = c.TickCount;
        c.FastForward = true;
        Host.Wait(1f);
        // Fast forward runs ten times the rate: about 200 ticks in a second instead of 20.
        Assert.InRange(c.TickCount - t, 199, 201);
        t = c.TickCount;
        c.Heartbeats = false;
        // Setting false twice checks that a repeated set raises the deactivate event only once,
        // since the last assert expects a single off.
        c.Heartbeats = false;
        Host.Wait(1f);
        Assert.Equal(t, c.TickCount);
        c.Heartbeats = true;
        // Only the heartbeat entries are longer than one letter, so this drops the per-tick log.
        Assert.Equal(new[] { "off", "on" }, log.Where(s => s.Length > 1));
    }

    [Fact]
    public void ExplosiveBoomLosesAndStopsTheCircuit()
    {
        Explosive bomb = null; Switch sw = null; int lost = 0;
        var c = Bd.Board(b => { bomb = Bd.Part<Explosive>(b); sw = Bd.Switch(b, bomb); Bd.Battery(b, sw); });
        c.LoseCallback += () => lost++;
        // Three ticks without power keep the bomb Idle.
        Bd.Ticks(3);
        Assert.Equal(Explosive.BoomState.Idle, bomb.State);
        Host.Click(sw.gameObject);
        Bd.Ticks(2);
        Assert.Equal(Explosive.BoomState.Boom, bomb.State);
        Assert.Equal(1, lost);
        // The boom calls LoseCallback once and turns heartbeats off, after which the board stops
        // ticking.
        Assert.False(c.Heartbeats);
        int ticks = c.TickCount;
        Host.Wait(1f);
        Assert.Equal(ticks, c.TickCount);
    }

    [Fact]
    public void SourcesAndLinksCarryCurrent()
    {
        Led[] leds = new Led[6]; ControlablePin cp = null; Passive passive = null;
        Bd.Board(b =>
        {
            for (int i = 0; i < leds.Length; i++)
                leds[i] = Bd.Led(b);
            // Three link types each lead to their own Led; the Pin below feeds all three from one
            // Battery.
            var links = new CircuitElement[] { Bd.Part<Trace>(b, "_Outgoing", Bd.To(leds[0])), Bd.Part<Wire>(b, "_Outgoing", Bd.To(leds[1])), Bd.Part<DirectLinkBase>(b, "_Outgoing", Bd.To(leds[2])) };
            Bd.Battery(b, Bd.Pin(b, links.Select(l => Bd.To(l)).ToArray()));
            cp = Bd.Part<ControlablePin>(b, "_Outgoing", Bd.To(leds[3]));
            // leds[4] is expected dark at first and lit one tick after
            // passive.ForceComputeOutputState below.
            passive = Bd.Part<Passive>(b, "_Outgoing", Bd.To(Bd.Part<Inverter>(b, "_Outgoing", Bd.To(leds[4]))));
            // With zero durations the phone lights leds[5] within two ticks; it needs a TextMesh
            // for its display field.
            Bd.Part<CellPhone>(b, "_Duration", 0, "_RingDuration", 0, "_DisplayText", Bd.Part<TextMesh>(b), "_Outgoing", Bd.To(leds[5]));
        });
        Bd.Ticks(2);
        Assert.Equal(new[] { true, true, true, false, false, true }, leds.Select(l => l.OutputState));
        // The ControlablePin starts off, so leds[3] stays dark until this SetState.
        cp.SetState(true);
        passive.ForceComputeOutputState();
        Bd.Ticks(1);
        Assert.True(leds[3].OutputState && leds[4].OutputState);
    }

    [Fact]
    public void PartPassesOnAChangeAndAlwaysOnItsFirstCallInATick()
    {
        Led edge = null, and = null;
        Bd.Board(b =>
        {
            var gate = Bd.Part<AndGate>(b, "_Outgoing", Bd.To(and = Bd.Led(b)));
            var sw = Bd.Switch(b, Bd.Part<EdgeDetector>(b, "_Outgoing", Bd.To(edge = Bd.Led(b))), true);
            // One Pin drives both AndGate inputs and the switch, so the gate's inputs change in
            // the same tick.
            Bd.Battery(b, Bd.Pin(b, Bd.To(gate), Bd.To(gate, 1), Bd.To(sw)));
        });
        Bd.Ticks(1);
        // The first tick brings a rise, so the EdgeDetector lights; on the next tick nothing
        // changes and it goes dark.
        Assert.True(edge.OutputState && and.OutputState);
        Bd.Ticks(1);
        Assert.False(edge.OutputState);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    [InlineData(true, true)]
    public void GatesFollowTheirTruthTables(bool a, bool b)
    {
        ControlablePin pa = null, pb = null; AndGate and = null; OrGate or = null; XORGate xor = null; Inverter inv = null; AndGate forced = null;
        Bd.Board(t =>
        {
            and = Bd.Part<AndGate>(t); or = Bd.Part<OrGate>(t); xor = Bd.Part<XORGate>(t); inv = Bd.Part<Inverter>(t); forced = Bd.Part<AndGate>(t);
            // pa reaches input 0 of all five gates through a Pin. pb reaches input 1 of only AND,
            // OR and XOR. The Inverter has a single input, and forced takes its input 1 from
            // ForceLastInputState.
            pa = Bd.Part<ControlablePin>(t, "_Outgoing", Bd.To(Bd.Pin(t, Bd.To(and), Bd.To(or), Bd.To(xor), Bd.To(inv), Bd.To(forced))));
            pb = Bd.Part<ControlablePin>(t, "_Outgoing", Bd.To(Bd.Pin(t, Bd.To(and, 1), Bd.To(or, 1), Bd.To(xor, 1))));
        });
        // Pinning input 1 of forced to true makes it pass a through, since a && true equals a.
        forced.ForceLastInputState(1, true);
        pa.SetState(a);
        pb.SetState(b);
        // Two ticks let the pins' states pass through the Pins into the gates.
        Bd.Ticks(2);
        Assert.Equal(a && b, and.OutputState);
        Assert.Equal(a || b, or.OutputState);
        Assert.Equal(a ^ b, xor.OutputState);
        Assert.Equal(!a, inv.OutputState);
        Assert.Equal(a, forced.OutputState);
    }
}
