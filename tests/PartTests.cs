/*
 * Checks each circuit part on its own small board. A test builds the parts in a callback, drives
 * them by clicks, pin states, ticks or timed waits, and reads back output states, mesh visibility,
 * animator flags, played clips and the log that every Ev event writes to. Bits packs output states
 * into a string so a row of parts is compared at once, and the timer tests share through fields
 * the board that TimerBoard builds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class PartTests : WorldTest
{
    /// <summary>
    /// Names of fired events in firing order, added by the listeners Ev attaches.
    /// </summary>
    readonly List<string> log = new List<string>();
    UnityEvent Ev(string s) { var e = new UnityEvent(); e.AddListener(() => log.Add(s)); return e; }
    static AudioClip Clip(string n) { return new AudioClip { name = n }; }
    /// <summary>
    /// The tests with timers or a detonation box call this before building their board.
    /// </summary>
    static void Meta() { Host.RegisterScene(MetaGame.SceneName, () => Scenes.MetaGame()); }
    static string Played(Component c) { return string.Join(" ", c.GetComponent<AudioSource>().playedClips.Select(p => p.name)); }
    /// <summary>
    /// Gives one character per part, 1 for an output that is on; parts on, off, on give 101.
    /// </summary>
    static string Bits(params PartBase[] parts) { return string.Concat(parts.Select(p => p.OutputState ? "1" : "0")); }

    /// <summary>
    /// The rotary In switch takes power on input 1, and Out routes its input to l[2] at position 0
    /// and to l[3] at position 1. Before any click the bits read 0010. Clicking all three gives
    /// 1101, and turning the switch and In back gives 0001, with one event per flip in the log.
    /// </summary>
    [Fact]
    public void SwitchesActOnClick()
    {
        Led[] l = new Led[4]; Switch sw = null; RotarySwitchIn ri = null; RotarySwitchOut ro = null; GameObject[] mi = null;
        Bd.Board(b =>
        {
            for (int i = 0; i < 4; i++) l[i] = Bd.Led(b);
            var g = Bd.Clickable("Switch", b);
            sw = g.Add<Switch>("_OnMesh", Bd.Mesh(g, "On"), "_OffMesh", Bd.Mesh(g, "Off", true), "_SwitchedOnEvent", Ev("on"), "_SwitchedOffEvent", Ev("off"), "_Outgoing", Bd.To(l[0]));
            g = Bd.Clickable("In", b);
            ri = g.Add<RotarySwitchIn>("_StateMeshes", mi = new[] { Bd.Mesh(g, "0", true), Bd.Mesh(g, "1") }, "_FlippedEvent", Ev("in"), "_Outgoing", Bd.To(l[1]));
            g = Bd.Clickable("Out", b);
            ro = g.Add<RotarySwitchOut>("_StateMeshes", new[] { Bd.Mesh(g, "0", true), Bd.Mesh(g, "1") }, "_FlippedEvent", Ev("out"), "_Outgoings", new[] { Bd.To(l[2]), Bd.To(l[3]) });
            Bd.Battery(b, Bd.Pin(b, Bd.To(sw), Bd.To(ri, 1), Bd.To(ro)));
        });
        Bd.Ticks(2);
        Assert.Equal("0010", Bits(l));
        foreach (var p in new Component[] { sw, ri, ro }) Host.Click(p.gameObject);
        Bd.Ticks(2);
        Assert.Equal("1101", Bits(l));
        Assert.True(sw.transform.Find("On").gameObject.activeSelf && !sw.transform.Find("Off").gameObject.activeSelf && mi[1].activeSelf && !mi[0].activeSelf);
        Host.Click(sw.gameObject);
        Host.Click(ri.gameObject);
        Bd.Ticks(2);
        Assert.Equal("0001", Bits(l));
        Assert.True(mi[0].activeSelf && !sw.transform.Find("On").gameObject.activeSelf);
        Assert.Equal("on in out off in", string.Join(" ", log));
    }

    /// <summary>
    /// A click presses for one tick only: after the next tick the LED is lit while the Off mesh
    /// still shows, and a tick later it goes dark. PushDown holds the press until Release. Cutting
    /// power meanwhile shows the NoPower mesh, and Release returns to the Off mesh without another
    /// tick.
    /// </summary>
    [Fact]
    public void PushButtonHoldsAPressToTheEndOfTheTick()
    {
        Led led = null; PushButton pb = null; Switch power = null; GameObject[] m = null;
        Bd.Board(b =>
        {
            led = Bd.Led(b);
            var g = Bd.Clickable("Button", b);
            m = new[] { Bd.Mesh(g, "On"), Bd.Mesh(g, "NoPower"), Bd.Mesh(g, "Off", true) };
            pb = g.Add<PushButton>("_OnMesh", m[0], "_OnNoPowerMesh", m[1], "_OffMesh", m[2], "_SwitchedOnEvent", Ev("down"), "_SwitchedOffEvent", Ev("up"), "_Outgoing", Bd.To(led));
            Bd.Battery(b, power = Bd.Switch(b, pb, true));
        });
        Bd.Ticks(2);
        Host.Click(pb.gameObject);
        Bd.Ticks(1);
        Assert.True(led.OutputState && m[2].activeSelf);
        Bd.Ticks(1);
        Assert.False(led.OutputState);
        pb.PushDown();
        Bd.Ticks(2);
        Assert.True(led.OutputState && m[0].activeSelf && !m[2].activeSelf);
        Host.Click(power.gameObject);
        Bd.Ticks(1);
        Assert.True(!led.OutputState && m[1].activeSelf && !m[0].activeSelf);
        pb.Release();
        Assert.True(m[2].activeSelf && !m[1].activeSelf);
        Assert.Equal("down up down up", string.Join(" ", log));
    }

    Timer[] timers; Switch power; Led led;

    /// <summary>
    /// Two timers, 3 s in long format and 5 s in short format, take power on input 0 through the
    /// switch and crystal pulses on input 1; only the first drives an LED. The switch starts off
    /// and is turned on after two ticks, followed by one more tick.
    /// </summary>
    void TimerBoard()
    {
        Meta();
        Bd.Board(b =>
        {
            Timer T(int duration, bool shortDisplay)
            {
                var g = Kit.Go("Timer", b);
                g.AddComponent<Animator>();
                g.AddComponent<AudioSource>();
                return g.Add<Timer>("_Duration", duration, "_ShortBeepDuration", 1, "_ShortDisplay", shortDisplay, "_TimerText", Bd.Part<TextMesh>(g.transform),
                    "_InitializationSound", Clip("init"), "_BeepSounds", new[] { Clip("beep") }, "_ContinuousBeepSound", Clip("alarm"), "_StoppedRunningEvent", Ev("stopped"));
            }
            timers = new[] { T(3, false), T(5, true) };
            Host.Set(timers[0], "_Outgoing", Bd.To(led = Bd.Led(b)));
            var crystal = Bd.Part<Crystal>(b, "_Outgoing", Bd.To(Bd.Pin(b, Bd.To(timers[0], 1), Bd.To(timers[1], 1))));
            power = Bd.Switch(b, Bd.Pin(b, Bd.To(timers[0]), Bd.To(timers[1])));
            Bd.Battery(b, Bd.Pin(b, Bd.To(power), Bd.To(crystal)));
        });
        Bd.Ticks(2);
        Host.Click(power.gameObject);
        Bd.Ticks(1);
    }

    string Text(int i) { return timers[i].GetComponentInChildren<TextMesh>().text; }

    [Fact]
    public void TimerCountsClockPulsesWhilePoweredAndFinishesOn()
    {
        TimerBoard();
        Assert.Equal("00:03 05", Text(0) + " " + Text(1));
        // Ten ticks take each display down by one, and twenty more bring the 3 s timer to 00:00
        // with its LED lit, Finished set and the alarm still playing; finishing fires no stopped
        // event.
        Bd.Ticks(10);
        Assert.Equal("00:02 04", Text(0) + " " + Text(1));
        Assert.Equal(2, Timer.MinTimerTime);
        Assert.True(timers[0].IsRunning && timers[0].GetComponent<Animator>().GetBool("On"));
        Bd.Ticks(20);
        Assert.True(led.OutputState && timers[0].GetComponent<Animator>().GetBool("Finished") && timers[0].GetComponent<AudioSource>().isPlaying);
        Assert.Equal("00:00", Text(0));
        Assert.Equal("init beep beep beep beep beep beep alarm", Played(timers[0]));
        Assert.Empty(log);
    }

    /// <summary>
    /// Cutting power after ten ticks stops the first timer with its display held at 00:02 and fires
    /// stopped once per timer; power back on restarts it at the full 00:03.
    /// </summary>
    [Fact]
    public void TimerLosingPowerMidCountTurnsOffAndStartsAgain()
    {
        TimerBoard();
        Bd.Ticks(10);
        Host.Click(power.gameObject);
        Bd.Ticks(1);
        Assert.False(timers[0].IsRunning || timers[0].GetComponent<Animator>().GetBool("On"));
        Host.Wait(1f);
        Assert.Equal("00:02 stopped stopped", Text(0) + " " + string.Join(" ", log));
        Host.Click(power.gameObject);
        Bd.Ticks(1);
        Assert.Equal("00:03", Text(0));
    }

    [Fact]
    public void CrystalPulsesFromItsOffsetAndEdgeDetectorOnRisingEdges()
    {
        Crystal cr = null; EdgeDetector ed = null; Switch sw = null; var seen = "";
        var c = Bd.Board(b =>
        {
            cr = Bd.Part<Crystal>(b, "_Divider", 4, "_Offset", 1);
            ed = Bd.Part<EdgeDetector>(b);
            Bd.Battery(b, sw = Bd.Switch(b, Bd.Pin(b, Bd.To(cr), Bd.To(ed)), true));
        });
        // Each end of tick appends the crystal bit, then the edge-detector bit. Ticks 1 to 9 are
        // powered, 10 and 11 are not, and 12 to 15 are again. The edge detector is 1 only on ticks
        // 1 and 12, just after power arrives, and the crystal, with divider 4 and offset 1, is 1
        // on ticks 4, 8 and 14.
        c.EndOfTick += () => seen += Bits(cr, ed);
        Bd.Ticks(9);
        Host.Click(sw.gameObject);
        Bd.Ticks(2);
        Host.Click(sw.gameObject);
        Bd.Ticks(4);
        Assert.Equal("01 00 00 10 00 00 00 10 00 00 00 01 00 10 00", string.Join(" ", Enumerable.Range(0, 15).Select(i => seen.Substring(2 * i, 2))));
    }

    [Fact]
    public void LatchAndELatchHoldTheirState()
    {
        var p = new ControlablePin[4]; Latch latch = null; ELatch el = null;
        Bd.Board(b =>
        {
            latch = Bd.Part<Latch>(b);
            var g = Kit.Go("ELatch", b);
            el = g.Add<ELatch>("_OnMesh", Bd.Mesh(g, "On"), "_OffMesh", Bd.Mesh(g, "Off", true), "_SwitchedOnEvent", Ev("set"), "_SwitchedOffEvent", Ev("reset"));
            // Pin 0 drives latch input 0 and ELatch input 2, pin 1 drives latch 1 and ELatch 0,
            // pin 2 drives only latch 2, and pin 3 drives only ELatch 1.
            var to = new[] { new[] { Bd.To(latch), Bd.To(el, 2) }, new[] { Bd.To(latch, 1), Bd.To(el) }, new[] { Bd.To(latch, 2) }, new[] { Bd.To(el, 1) } };
            for (int i = 0; i < 4; i++) p[i] = Bd.Part<ControlablePin>(b, "_Outgoing", Bd.To(Bd.Pin(b, to[i])));
        });
        // Each row sets the four pins, runs one tick and expects the latch bit, then the ELatch
        // bit. Pins 1010 give 11 on rows 3 and 4 but 00 on row 6, so the outputs depend on earlier
        // rows, not just on the pins.
        foreach (var (pins, latched) in new[] { ("1100", "00"), ("1110", "01"), ("1010", "11"), ("1010", "11"), ("0010", "01"), ("1010", "00"), ("1001", "01"), ("1000", "00") })
        {
            for (int i = 0; i < 4; i++) p[i].SetState(pins[i] == '1');
            Bd.Ticks(1);
            Assert.Equal(latched, Bits(latch, el));
        }
        // ELatch fires set once and reset once over the whole table and ends on its Off mesh.
        Assert.Equal("set reset", string.Join(" ", log));
        Assert.True(el.transform.Find("Off").gameObject.activeSelf);
    }

    /// <summary>
    /// Two accumulators of two bars each gain a bar every two powered ticks and lose one every
    /// three unpowered ticks, matching the fill divider 2 and drain divider 3. The first one's LED
    /// is on with one bar lit, the second one's only once both are. The log's four gains and four
    /// losses are two bars up and down in each.
    /// </summary>
    [Fact]
    public void AccumulatorFillsAndDrainsAtItsDividers()
    {
        Switch sw = null; var acc = new Accumulator[2]; var leds = new Led[2]; Material lit = new Material(Shader.Find("S"));
        Bd.Board(b =>
        {
            for (int i = 0; i < 2; i++)
            {
                var g = Kit.Go("Accumulator", b);
                var bars = Kit.Go("Bars", g.transform);
                Kit.Go("Bar", bars.transform).AddComponent<MeshRenderer>();
                acc[i] = g.Add<Accumulator>("_TotalBarCount", 2, "_TotalBarHeight", 0.02f, "_BarsSpacing", 0.002f, "_FillDivider", 2, "_DrainDivider", 3, "_BarsRoot", bars.transform,
                    "_OnWhenFull", i == 1, "_LitBarMaterial", lit, "_UnlitBarMaterial", new Material(Shader.Find("S")), "_Gained1BarEvent", Ev("+"), "_Lost1BarEvent", Ev("-"), "_Outgoing", Bd.To(leds[i] = Bd.Led(b)));
            }
            Bd.Battery(b, sw = Bd.Switch(b, Bd.Pin(b, Bd.To(acc[0]), Bd.To(acc[1]))));
        });
        // Counts the first accumulator's bar renderers whose material is lit, compared by
        // reference.
        int Lit() { return acc[0].transform.Find("Bars").GetComponentsInChildren<MeshRenderer>().Count(r => r.sharedMaterial == lit); }
        Bd.Ticks(2);
        Host.Click(sw.gameObject);
        Bd.Ticks(3);
        Assert.Equal("1 10", Lit() + " " + Bits(leds));
        var bar = acc[0].transform.Find("Bars").GetChild(1);
        Assert.Equal(0.0055f, bar.localPosition.y, 5);
        Assert.Equal(0.008f, bar.localScale.y, 5);
        Bd.Ticks(2);
        Assert.Equal("2 11", Lit() + " " + Bits(leds));
        Host.Click(sw.gameObject);
        Bd.Ticks(2);
        Assert.Equal(2, Lit());
        Bd.Ticks(1);
        Assert.Equal(1, Lit());
        Bd.Ticks(4);
        Assert.Equal("0 00", Lit() + " " + Bits(leds));
        Assert.Equal("+ + + + - - - -", string.Join(" ", log));
    }

    [Fact]
    public void LedBuzzerAndTraceShowCurrent()
    {
        Switch sw = null; Led led = null; Buzzer bz = null; Trace tr = null; GameObject cur = null;
        var c = Bd.Board(b =>
        {
            led = Bd.Led(b, "_RisingEdgeEvent", Ev("led+"), "_FallingEdgeEvent", Ev("led-"));
            var g = Kit.Go("Buzzer", b);
            bz = g.Add<Buzzer>("_BuzzerAnimator", g.AddComponent<Animator>(), "_RisingEdgeEvent", Ev("buzz+"), "_FallingEdgeEvent", Ev("buzz-"));
            g = Kit.Go("Trace", b);
            cur = Kit.Go("CurrentMesh", g.transform);
            cur.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("S"));
            tr = g.Add<Trace>("_Outgoing", Bd.To(Bd.Pin(b, Bd.To(led), Bd.To(bz))));
            Bd.Battery(b, sw = Bd.Switch(b, tr));
        });
        // With ShowCurrent on, the current mesh is expected only while power flows, with its
        // texture offset moved below zero.
        tr.ShowCurrent = true;
        Bd.Ticks(2);
        Assert.False(led.OutputState || cur.activeSelf);
        Host.Click(sw.gameObject);
        Bd.Ticks(2);
        Assert.True(led.transform.Find("On").gameObject.activeSelf && !led.transform.Find("Off").gameObject.activeSelf && bz.GetComponent<Animator>().GetBool("Buzz"));
        Assert.True(cur.activeSelf && cur.GetComponent<MeshRenderer>().material.mainTextureOffset.y < 0f);
        // Stopping heartbeats is expected to clear the buzzer's Buzz flag and fire its
        // falling-edge event, which is why buzz- appears twice in the log.
        c.Heartbeats = false;
        Assert.False(bz.GetComponent<Animator>().GetBool("Buzz"));
        c.Heartbeats = true;
        Host.Click(sw.gameObject);
        Bd.Ticks(2);
        Assert.False(led.transform.Find("On").gameObject.activeSelf || cur.activeSelf);
        Assert.Equal("led+ buzz+ buzz- led- buzz-", string.Join(" ", log));
    }

    /// <summary>
    /// The detonator's power LED follows the on switch and its detonate LED the fire switch.
    /// Cutting power while armed is a win. Firing is a loss with the detonator's sound and output
    /// on, and turning fire off again stops the sound and output while Detonated stays true.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DetonatorSparksWhenPoweredAndItsPinIsOn(bool cutPower)
    {
        Switch on = null, fire = null; Detonator det = null; WinLoseState? result = null; Led o = null;
        Bd.Board(b =>
        {
            Led p = Bd.Led(b), d = Bd.Led(b);
            o = Bd.Led(b);
            Bd.Battery(b, Bd.Pin(b, Bd.To(on = Bd.Switch(b, p)), Bd.To(fire = Bd.Switch(b, d))));
            var g = Kit.Go("Detonator", b);
            g.AddComponent<AudioSource>().clip = Clip("fizzle");
            det = g.Add<Detonator>("_PowerLed", p, "_DetonateLed", d, "_Dud", true, "_Outgoing", Bd.To(o));
        });
        Host.Frame();
        det.WaitUntilDisarmedOrDetonated(r => result = r);
        Host.Click(on.gameObject);
        Bd.Ticks(2);
        Assert.True(det.Powered && result == null);
        Host.Click(cutPower ? on.gameObject : fire.gameObject);
        Bd.Ticks(2);
        Assert.Equal(cutPower ? WinLoseState.Win : WinLoseState.Lose, result);
        Assert.Equal(!cutPower, det.Detonated && det.GetComponent<AudioSource>().isPlaying && o.OutputState);
        Host.Click(fire.gameObject);
        Bd.Ticks(2);
        Assert.Equal(!cutPower, det.Detonated && !det.GetComponent<AudioSource>().isPlaying && !o.OutputState);
    }

    /// <summary>
    /// act sets the pins behind the two disarm LEDs and the detonate LED, and only 1 turns a pin
    /// on. 11. lights both disarm LEDs and wins, while 111 also lights detonate and ends as a loss.
    /// cut sets no pin, since c, u and t are not 1, but clicks the power switch off. ... lets the 3
    /// s timer run out, which adds a second Beep.
    /// </summary>
    [Theory]
    [InlineData("11.", DetonationBox.State.Disarmed, WinLoseState.Win, "PowerUp Beep DisarmBeep")]
    [InlineData("111", DetonationBox.State.Detonated, WinLoseState.Lose, "PowerUp Beep")]
    [InlineData("cut", DetonationBox.State.Off, WinLoseState.Win, "PowerUp Beep TurnOffBeeps")]
    [InlineData("...", DetonationBox.State.Detonated, WinLoseState.Lose, "PowerUp Beep Beep")]
    public void DetonationBoxEndsByItsLedsPowerOrTime(string act, DetonationBox.State end, WinLoseState result, string sounds)
    {
        var p = new ControlablePin[3]; Switch sw = null; DetonationBox box = null; WinLoseState? got = null; Led o = null;
        Meta();
        Bd.Board(b =>
        {
            var leds = new[] { Bd.Led(b), Bd.Led(b), Bd.Led(b), Bd.Led(b) };
            o = Bd.Led(b);
            for (int i = 0; i < 3; i++) p[i] = Bd.Part<ControlablePin>(b, "_Outgoing", Bd.To(leds[i + 1]));
            Bd.Battery(b, sw = Bd.Switch(b, leds[0], true));
            var g = Kit.Go("DetonationBox", b);
            g.AddComponent<Animator>();
            g.AddComponent<AudioSource>();
            box = g.Add<DetonationBox>("_Duration", 3, "_PowerLed", leds[0], "_DisarmLeds", new[] { leds[1], leds[2] }, "_DetonateLed", leds[3], "_Timer", Bd.Part<TextMesh>(g.transform),
                "_PowerUp", Clip("PowerUp"), "_Beep", Clip("Beep"), "_DisarmBeep", Clip("DisarmBeep"), "_TurnOffBeeps", Clip("TurnOffBeeps"), "_Outgoing", Bd.To(o));
        });
        Host.Frame();
        box.WaitUntilDisarmedOrDetonated(r => got = r);
        Host.Wait(1.5f);
        var anim = box.GetComponent<Animator>();
        // At 1.5 s the box is counting down and shows 00:02 of its 3 s.
        Assert.Equal("CountingDown 00:02", box.CurrentState + " " + box.GetComponentInChildren<TextMesh>().text);
        Assert.True(anim.GetBool("Power") && anim.GetBool("Armed"));
        for (int i = 0; i < 3; i++) p[i].SetState(act[i] == '1');
        if (act == "cut") Host.Click(sw.gameObject);
        Host.Wait(3f);
        Assert.Equal(end, box.CurrentState);
        Assert.Equal(result, got);
        Assert.Equal(end == DetonationBox.State.Detonated, anim.GetBool("Power") && anim.GetBool("Armed") && o.OutputState);
        Assert.Equal(sounds, Played(box));
    }

    /// <summary>
    /// glitch hangs off an XOR whose two inputs share one pin and is expected to stay Idle, while
    /// steady, wired straight to the pin, booms once over three ticks. With _StopHeartbeatsOnLose
    /// cleared, the board is expected to keep its heartbeats after the boom.
    /// </summary>
    [Fact]
    public void ExplosiveBoomsOnceWhenItsInputIsOnAtTheEndOfATick()
    {
        Explosive glitch = null, steady = null;
        var c = Bd.Board(b =>
        {
            glitch = Bd.Part<Explosive>(b);
            steady = Bd.Part<Explosive>(b);
            var xor = Bd.Part<XORGate>(b, "_Outgoing", Bd.To(glitch));
            Bd.Battery(b, Bd.Pin(b, Bd.To(xor), Bd.To(xor, 1), Bd.To(steady)));
            Host.Set(Bd.C, "_StopHeartbeatsOnLose", false);
        });
        steady.ExplodedEvent.AddListener(() => log.Add("boom"));
        Bd.Ticks(3);
        Assert.Equal(Explosive.BoomState.Idle, glitch.State);
        Assert.Equal(Explosive.BoomState.Boom, steady.State);
        Assert.True(c.Heartbeats);
        Assert.Equal("boom", string.Join(" ", log));
    }

    /// <summary>
    /// With 1 s durations, the phone shows Incoming Call with its output off at 1.5 s and Connected
    /// with it on at 2.5 s. The connection-error coroutine then shows Device Error within 0.6 s
    /// with the output off, and 2 s later shows Device Lost, having beeped twice.
    /// </summary>
    [Fact]
    public void CellPhoneRingsConnectsAndLosesItsDevice()
    {
        CellPhone phone = null; TextMesh text = null; Led led = null;
        Bd.Board(b =>
        {
            var g = Kit.Go("CellPhone", b);
            g.AddComponent<AudioSource>();
            phone = g.Add<CellPhone>("_Duration", 1, "_RingDuration", 1, "_DisplayText", text = Bd.Part<TextMesh>(g.transform), "_Beep", Clip("beep"), "_Outgoing", Bd.To(led = Bd.Led(b)));
        });
        Host.Wait(1.5f);
        Assert.Equal("Incoming Call", text.text);
        Assert.False(led.OutputState);
        Host.Wait(1f);
        Assert.Equal("Connected", text.text);
        Assert.True(led.OutputState);
        phone.StartCoroutine(phone.SetConnectionError());
        Host.Wait(0.6f);
        Assert.Equal("Device Error...", text.text);
        Assert.False(led.OutputState);
        Host.Wait(2f);
        Assert.Equal("Device Lost... beep beep", text.text + " " + Played(phone));
    }

    /// <summary>
    /// Both UI segments are clicked in turn. A cuttable wire expects one cut event and one snip,
    /// the output off and both segments transparent. A wire that is not cuttable stays whole and
    /// opaque with an empty log and no clip, so the joined string is a single space.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void WireUiSegmentsCutOnlyACuttableWireOnce(bool cutable)
    {
        Wire wire = null; Led led = null; var seg = new Image[2];
        Bd.Board(b =>
        {
            var g = Kit.Go("Wire", b);
            g.AddComponent<AudioSource>();
            for (int i = 0; i < 2; i++) seg[i] = new GameObject("Segment", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Image>();
            foreach (var s in seg) s.transform.SetParent(g.transform, false);
            wire = g.Add<Wire>("_Cutable", cutable, "_CuttingSounds", new[] { Clip("snip") }, "_CutEvent", Ev("cut"), "_Outgoing", Bd.To(led = Bd.Led(b)));
            Bd.Battery(b, wire);
        });
        Bd.Ticks(2);
        Host.Click(seg[0].gameObject);
        Bd.Ticks(2);
        Host.Click(seg[1].gameObject);
        Bd.Ticks(2);
        Assert.Equal(!cutable, led.OutputState);
        Assert.Equal(cutable, wire.IsCut);
        Assert.True(seg.All(s => s.color.a == (cutable ? 0f : 1f)));
        Assert.Equal(cutable ? "cut snip" : " ", string.Join(" ", log) + " " + Played(wire));
    }
}
