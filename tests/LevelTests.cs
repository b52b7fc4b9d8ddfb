/*
 * Plays whole level scripts on one generic board. Board, run as the "Level" scene that Start
 * registers and opens, builds every named part into p, adds the level script and fills its public
 * fields from p. Run then turns a token string into tutorial answers, dialog skips and part
 * clicks, and Play reads the outcome through Result after a fixed wait. The dictionary p, the said
 * list and the board and script fields belong to one test instance, so Start must come before Run,
 * Result or any lookup in p.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : WorldTest
{
    /// <summary>
    /// Maps part names to components; the Wire, Wire1, Wire2 and Wire3 keys alias the coloured
    /// wires, so one component can sit under two names.
    /// </summary>
    readonly Dictionary<string, Component> p = new Dictionary<string, Component>();
    /// <summary>
    /// Text of each tutorial box Run answers, in order; tests check only the last one.
    /// </summary>
    readonly List<string> said = new List<string>();
    Circuit board;
    Component script;

    // One board holding every part the level scripts name; the script's public fields are filled from it by name, else by type.
    void Board(Type s)
    {
        // The board starts with heartbeats off; OpenBoardsTick expects them on once the level has
        // started.
        board = Kit.Go("Board").Add<Circuit>("_Heartbeats", false);
        // Looks the target up in p, so every part must exist before anything is wired to it; that
        // is why LEDs and sinks are made first below.
        OutConnection O(string n, int i = 0) => new OutConnection((CircuitElement)p[n], i);
        // Makes a child of the board with an Animator and AudioSource and adds T with the given
        // fields. It then walks T's class chain to MonoBehaviour and fills each still-null private
        // serialized field: GameObject gets a new child, GameObject[] two children named 0 and 1,
        // AudioClip or AudioClip[] a fresh clip, TextMesh an added component, and anything else
        // null. The part is stored in p under n, replacing an earlier part of that name.
        T P<T>(string n, params object[] f) where T : Component
        {
            var go = Kit.Go(n, board.transform);
            go.AddComponent<Animator>();
            go.AddComponent<AudioSource>();
            var c = go.Add<T>(f);
            for (var t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var x in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.IsDefined(typeof(SerializeField)) && x.GetValue(c) == null) // meshes, sounds and displays left blank
                        Host.Set(c, x.Name, x.FieldType == typeof(GameObject) ? Kit.Go(x.Name, go.transform)
                            : x.FieldType == typeof(GameObject[]) ? new[] { Kit.Go("0", go.transform), Kit.Go("1", go.transform) }
                            : x.FieldType == typeof(AudioClip[]) ? new[] { new AudioClip() } : x.FieldType == typeof(AudioClip) ? new AudioClip()
                            : x.FieldType == typeof(TextMesh) ? go.AddComponent<TextMesh>() : null);
            return (T)(p[n] = c);
        }
        void S(string n, string to, int i = 0, bool on = false) => P<Switch>(n, "_State", on, "_Outgoing", to == null ? default : O(to, i));
        // The wire is cuttable and gets a child Cut holding a Button; Run clicks the first Button
        // under a part, so wires are cut through that child.
        void W(string n, string to, int i = 0) => new GameObject("Cut", typeof(RectTransform), typeof(Image), typeof(Button)).transform.SetParent(P<Wire>(n, "_Cutable", true, "_Outgoing", O(to, i)).transform);
        foreach (var n in new[] { "BP", "BD", "BX", "DP", "DX", "Led", "G", "U" })
            P<Led>(n);
        P<DetonationBox>("DetonationBox", "_Duration", 20, "_PowerLed", p["BP"], "_DisarmLeds", new[] { p["BD"] }, "_DetonateLed", p["BX"]);
        P<Detonator>("Detonator", "_PowerLed", p["DP"], "_DetonateLed", p["DX"]);
        P<Timer>("Timer", "_Duration", 20);
        // ClockBomb8: the timer's power and clock come through gates whose unconnected inputs only its forcing sets.
        bool cb8 = s == typeof(ClockBomb8);
        // For ClockBomb8, AndGate drives the timer's input 1 and OrGate its input 0; otherwise
        // both gates lead nowhere and P feeds the timer directly.
        P<AndGate>("AndGate", "_Outgoing", cb8 ? O("Timer", 1) : default);
        P<OrGate>("OrGate", "_Outgoing", cb8 ? O("Timer") : default);
        P<XORGate>("XORGate", "_Outgoing", O("AndGate"));
        // Led lit when OutSwitch is at 0, InSwitch1 at 1 and InSwitch2 at 0.
        P<RotarySwitchIn>("InSwitch2", "_Outgoing", O("Led"));
        P<RotarySwitchIn>("InSwitch1", "_Outgoing", O("InSwitch2"));
        P<RotarySwitchOut>("OutSwitch", "_Outgoings", new[] { O("InSwitch1", 1), default });
        // XOR inverters: cutting the red wire lights DisarmPin, the yellow one DetonatePin.
        P<Pin>("DisarmPin", "_Outgoings", new OutConnection[0]);
        P<Pin>("DetonatePin", "_Outgoings", new OutConnection[0]);
        P<XORGate>("Xd", "_Outgoing", O("DisarmPin"));
        P<XORGate>("Xt", "_Outgoing", O("DetonatePin"));
        P<ControlablePin>("DisarmedPin");
        P<ControlablePin>("ArmedPin");
        W("RedWire", "Xd", 1); W("YellowWire", "Xt", 1); W("GreenWire", "G"); W("BlueWire", "U");
        P<Buzzer>("Buzzer");
        P<AndGate>("A2", "_Outgoing", O("Buzzer"));
        // Trigger's current reaches the box's and the detonator's detonate LEDs, so one Trigger
        // token serves both kinds of level.
        P<Pin>("T", "_Outgoings", new[] { O("BX"), O("DX") });
        S("Sw1", "A2"); S("Sw2", "A2", 1); S("Sw3", "XORGate"); S("Sw4", "OrGate", 1); S("Switch", null); S("TheSwitch", null, 0, true);
        S("Power", "BP", 0, true); S("Disarm", "BD"); S("Trigger", "T");
        // Battery -> Trace -> P, which powers the switches, wires, detonator and timer.
        P<Pin>("P", "_Outgoings", new[] { "Power", "Disarm", "Trigger", "DP", "Xd", "Xt", "RedWire", "YellowWire", "GreenWire", "BlueWire", "Sw1", "Sw2", "Sw3", "Sw4",
            "Switch", "TheSwitch", "OutSwitch" }.Select(n => O(n)).Concat(cb8 ? new OutConnection[0] : new[] { O("Timer"), O("Timer", 1) }).ToArray());
        P<Trace>("Trace", "_Outgoing", O("P"));
        P<Battery>("Battery", "_Outgoing", O("Trace"));
        foreach (var (a, n) in new[] { ("Wire", "RedWire"), ("Wire1", "GreenWire"), ("Wire2", "BlueWire"), ("Wire3", "YellowWire") })
            p[a] = p[n];
        var go = Kit.Go("Script");
        // The script object has the GameScript tag and an AudioSource, whose played clips the
        // CutWireXORBomb check reads.
        go.tag = "GameScript";
        go.AddComponent<AudioSource>();
        script = go.AddComponent(s);
        // Resolves a field value in this order: the board for a Circuit; the part of that name in
        // p if its type fits; every distinct part of the element type for an array, or the first
        // match for a single field; otherwise a one-element array built by recursion, a new
        // AudioClip, or a new child of the script object with RectTransform and Animator, giving
        // its RectTransform or an added component of type t. Example: a Wire field named Wire1
        // gets the green wire by name, while a Led[] field gets all eight LEDs.
        object Fill(Type t, string n)
        {
            if (t == typeof(Circuit))
                return board;
            if (p.TryGetValue(n, out var c) && t.IsInstanceOfType(c))
                return c;
            var all = p.Values.Distinct().Where(t.IsArray ? t.GetElementType().IsInstanceOfType : t.IsInstanceOfType).ToArray();
            if (all.Length > 0)
                return t.IsArray ? all : all[0];
            if (t.IsArray)
                return new[] { Fill(t.GetElementType(), n) };
            if (t == typeof(AudioClip))
                return new AudioClip();
            var made = new GameObject(n, typeof(RectTransform), typeof(Animator));
            made.transform.SetParent(go.transform);
            return t == typeof(RectTransform) ? made.transform : made.AddComponent(t);
        }
        foreach (var f in s.GetFields())
            Host.Set(script, f.Name, Fill(f.FieldType, f.Name));
    }

    /// <summary>
    /// With testing false the meta-game scene opens instead and the caller starts the level from
    /// the main menu; the half-second wait lets the scene run before any check.
    /// </summary>
    void Start(Type s, bool testing = true)
    {
        Scenes.Register(("Level", () => Board(s)));
        Host.OpenScene(testing ? "Level" : MetaGame.SceneName);
        Host.Wait(0.5f);
    }

    /// <summary>
    /// Advances at most 1500 frames until done holds, then asserts it, so a condition that never
    /// comes fails the test rather than hanging it.
    /// </summary>
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 1500 && !done(); i++)
            Host.Frame();
        Assert.True(done());
    }

    // "okN" answers N tutorial boxes, "sayN" skips N dialog lines, a part's name waits, sees the script still waiting, then clicks the part.
    void Run(string tokens, float pause)
    {
        var box = MainUI.Instance.TutorialBox;
        foreach (var t in tokens.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // Trailing digits are a count: ok11 gives word ok and n 11, and a bare ok gives n 1. A
            // part name such as Sw2 also splits, into Sw and 2, but neither loop runs for it and
            // the lookup below uses the whole token.
            var word = t.TrimEnd("0123456789".ToCharArray());
            int n = word == t ? 1 : int.Parse(t.Substring(word.Length));
            for (int i = 0; i < n && word == "ok"; i++)
            {
                Until(() => box.GetComponent<Animator>().GetBool("Visible"));
                said.Add(box.transform.Find("Text").GetComponent<Text>().text);
                Host.Click(box.transform.Find("Ok").gameObject);
                Host.Wait(0.05f);
            }
            for (int i = 0; i < n && word == "say"; i++)
            {
                var d = MainUI.Instance.FBIGuyDialogBox;
                Until(() => d.gameObject.activeSelf && d.GetComponent<CanvasGroup>().alpha >= 1f);
                Host.Click(d.transform.Find("Skip").gameObject);
                Host.Wait(0.3f);
            }
            // Before each part click the test waits pause, then requires that no tutorial box is
            // showing and that the level has not ended, so the script is shown to be still waiting
            // on the player.
            if (p.TryGetValue(t, out var c))
            {
                Host.Wait(pause);
                Assert.False(box.GetComponent<Animator>().GetBool("Visible"));
                Assert.Equal("", Result());
                var cut = c.GetComponentInChildren<Button>();
                Host.Click(cut != null ? cut.gameObject : c.gameObject);
            }
        }
    }

    /// <summary>
    /// A win is any FurthestLevelIndex above 0 and is checked before the lose screen; if neither
    /// holds, the result is an empty string.
    /// </summary>
    static string Result() => MetaGame.Instance.FurthestLevelIndex > 0 ? "win" : UnityEngine.Object.FindObjectOfType<LoseScreen>().GetComponent<Animator>().GetBool("Visible") ? "lose" : "";

    static string LoseText => Host.Find("MainUI/LoseScreen/Message").GetComponent<Text>().text;

    void Play(Type s, string tokens, string result, float pause)
    {
        Start(s);
        Run(tokens, pause);
        Host.Wait(5f);
        Assert.Equal(result, Result());
    }

    /// <summary>
    /// Pairs each of the 16 scripts with Disarm expecting a win and with Trigger expecting a loss,
    /// and adds SuitcaseBomb with Power expecting a win: 33 cases.
    /// </summary>
    public static IEnumerable<object[]> L1 = new[] { typeof(BasicDetonatorBoardScript), typeof(FirstBombWithAndGates), typeof(SecondBombWithAndGates),
        typeof(SecondXORBoard), typeof(ThirdXORBoard), typeof(FourthXORBoard), typeof(FifthXORBoard), typeof(SixthXORBoard), typeof(SevenXORBoard),
        typeof(EigthXORBoard), typeof(SuitcaseBomb), typeof(XORCutWire), typeof(ClkAndDetonationBox), typeof(ClkAndDetonator2), typeof(FourthAndOrBoard),
        typeof(FifthAndOrBoard) }.SelectMany(t => new[] { new object[] { t, "Disarm", "win" }, new object[] { t, "Trigger", "lose" } })
        .Append(new object[] { typeof(SuitcaseBomb), "Power", "win" });

    [Theory, MemberData(nameof(L1))]
    public void DetonationBoxLevelsEndWithTheBox(Type s, string tokens, string result)
    {
        Play(s, tokens, result, 0.5f);
        if (result == "lose")
            Assert.Equal("Sorry, you did not defuse the bomb...", LoseText);
    }

    [Theory]
    [InlineData(typeof(ClockBomb), "RedWire", "win")]
    [InlineData(typeof(ClockBomb), "BlueWire Trigger", "lose")]
    [InlineData(typeof(ClockBomb2), "", "win")]
    [InlineData(typeof(ClockBomb2), "Trigger", "lose")]
    [InlineData(typeof(ClockBomb7), "", "win")]
    [InlineData(typeof(ClockBomb7), "Trigger", "lose")]
    [InlineData(typeof(ClockBomb8), "", "win")]
    [InlineData(typeof(ClockBomb8), "Trigger", "lose")]
    [InlineData(typeof(ClockBomb3), "InSwitch1", "win")]
    [InlineData(typeof(ClockBomb3), "OutSwitch InSwitch1 InSwitch2 OutSwitch Trigger", "lose")]
    [InlineData(typeof(ClockBomb4), "GreenWire OutSwitch BlueWire", "win")]
    [InlineData(typeof(ClockBomb4), "BlueWire OutSwitch OutSwitch GreenWire YellowWire OutSwitch Trigger", "lose")]
    [InlineData(typeof(ClockBomb5), "Sw2 Sw3 Sw4", "win")]
    [InlineData(typeof(ClockBomb5), "Sw2 Sw3 Sw1 Sw4 Sw3 Sw1 Sw2 Sw3 Trigger", "lose")]
    [InlineData(typeof(ClockBomb6), "Wire2 Wire1", "win")]
    [InlineData(typeof(ClockBomb6), "Wire1 Wire3 Wire2 Trigger", "lose")]
    public void ClockBombsEndByTheirRule(Type s, string tokens, string result) => Play(s, tokens, result, 0.3f);

    /// <summary>
    /// The two-second pause means each part click comes only after idling, so a script that moved
    /// on by itself fails Run's checks; says is an optional prefix of the last tutorial text.
    /// </summary>
    [Theory]
    [InlineData(typeof(IntroToCurrents), "ok6 Switch ok2 Switch")]
    [InlineData(typeof(IntroToDetonator), "ok3 Trigger ok")]
    [InlineData(typeof(IntroToDetonatorBox), "ok10 Disarm ok", "Fantastic!")]
    [InlineData(typeof(ANDGatesIntro), "ok4 Sw1 Sw2 ok")]
    [InlineData(typeof(RotarySwitchIntro), "ok4 InSwitch1 ok")]
    [InlineData(typeof(WiresIntro), "ok4 RedWire GreenWire YellowWire BlueWire ok")]
    [InlineData(typeof(XORAsInverter), "ok4 TheSwitch ok2")]
    [InlineData(typeof(CutWireXORBomb), "RedWire say3 RedWire")]
    [InlineData(typeof(CutWireXORBomb), "say3 YellowWire", null, "lose")]
    public void TutorialsWaitForThePlayer(Type s, string tokens, string says = null, string result = "win")
    {
        Play(s, tokens, result, 2f);
        if (says != null)
            Assert.StartsWith(says, said.Last());
        // Only the first CutWireXORBomb case ends on RedWire. It expects DisarmedPin on, ArmedPin
        // off and a clip played by the script, while the YellowWire case expects the reverse and
        // no clip.
        bool disarmed = tokens.EndsWith("RedWire");
        if (s == typeof(CutWireXORBomb))
            Assert.Equal(new[] { disarmed, !disarmed, disarmed }, new[] { ((ControlablePin)p["DisarmedPin"]).OutputState, ((ControlablePin)p["ArmedPin"]).OutputState,
                script.GetComponent<AudioSource>().playedClips.Count > 0 });
    }

    /// <summary>
    /// Plays the level from the main menu three times. Letting the box time out and pressing
    /// Trigger each expect their own lose message, and Disarm expects a Good Job! box; after each
    /// Replay the eleven tutorial boxes are answered again.
    /// </summary>
    [Fact]
    public void IntroToDetonatorBoxSpeaksByAttempts()
    {
        Start(typeof(IntroToDetonatorBox), false);
        Host.Click(Host.Find("MainUI/MainMenu/Menu/NewGame"));
        Run("ok11", 0f);
        Host.Wait(20f);
        Assert.Equal("Sorry, the timer expired... and you are dead!", LoseText);
        Host.Click(Host.Find("MainUI/LoseScreen/Replay"));
        Run("ok11 Trigger", 0.5f);
        Host.Wait(1f);
        Assert.Equal("Sorry, I think you might have missed a Switch...", LoseText);
        Host.Click(Host.Find("MainUI/LoseScreen/Replay"));
        Run("ok11 Disarm ok", 0.5f);
        Assert.StartsWith("Good Job!", said.Last());
    }

    /// <summary>
    /// After F12, no tutorial box is answered, yet Run still requires none to be showing when
    /// Disarm is clicked, and the level must be won.
    /// </summary>
    [Fact]
    public void IntroToDetonatorBoxInCaptureModeWaitsForThePins()
    {
        Start(typeof(IntroToDetonatorBox), false);
        Host.PressKey(KeyCode.F12);
        Host.Click(Host.Find("MainUI/MainMenu/Menu/NewGame"));
        Host.Wait(1f);
        Run("Disarm", 3f);
        Host.Wait(2f);
        Assert.Equal("win", Result());
    }

    /// <summary>
    /// These boards are built with heartbeats off, so the check asserts that starting the level
    /// turned them on and that at least one tick ran.
    /// </summary>
    [Theory, InlineData(typeof(EdgeBomb1)), InlineData(typeof(EdgeBomb2)), InlineData(typeof(EdgeBomb3)), InlineData(typeof(IntroToEdgeDetector))]
    public void OpenBoardsTick(Type s)
    {
        Start(s);
        Assert.True(board.Heartbeats && board.TickCount > 0);
    }
}
