// The game's scenes, built in code as Unity would load them: MetaGame (build index 0) and the level scenes after it.
// Fields are set as the scene serializer sets them; buttons carry their persistent listeners; missing art is blank.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The scenes in build order after MetaGame. Main accepts these names, and the MetaGame build
    /// receives them.
    /// </summary>
    public static readonly (string name, Action build)[] Levels =
    {
        ("IntroToCurrents", IntroToCurrents), ("BasicDetonatorBoardScript", BasicDetonatorBoardScript),
        ("FirstBombWithAndGates", FirstBombWithAndGates), ("ClockBomb", ClockBomb),
    };

    /// <summary>Registers every scene in build order: MetaGame at index 0, then the levels.</summary>
    public static void RegisterAll() { Register(Levels); }

    /// <summary>Registers MetaGame (index 0) and the given levels after it, in order; LevelsBuildInfo names them.</summary>
    public static void Register(params (string name, Action build)[] levels)
    {
        // The names are taken before registration so that MetaGame's builder gets the same order.
        // MetaGame is registered first and therefore takes index 0, and level i follows at index i
        // + 1.
        var names = levels.Select(l => l.name).ToArray();
        Host.RegisterScene(global::MetaGame.SceneName, () => MetaGame(names));
        foreach (var level in levels)
            Host.RegisterScene(level.name, level.build);
    }

    #region Building blocks

    static GameObject Go(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // worldPositionStays is false, so the local position, rotation and scale set later are
        // relative to the parent. With no parent the object stays a scene root.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // RectTransform is placed first in the component list. Look and Shown treat objects with a
        // RectTransform as UI.
        return Go(name, parent, components.Prepend(typeof(RectTransform)).ToArray());
    }

    /// <summary>Sets serialized fields, given as name/value pairs.</summary>
    static T F<T>(T c, params object[] fields)
    {
        // The arguments alternate name, value, name, value. The component is returned so that
        // calls can be chained or nested; for example, F(selectMenu, "_Grid", layout) sets _Grid
        // to layout.
        for (int i = 0; i < fields.Length; i += 2)
            Host.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component { return F(go.AddComponent<T>(), fields); }

    static Text Txt(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick, string label = null, bool animated = false)
    {
        // An animated button gets an Animator, but because it also has a Button, Look and Shown do
        // not treat it as a panel.
        var go = Ui(name, parent, typeof(Image), typeof(Button));
        if (animated)
            go.AddComponent<Animator>();
        var b = go.GetComponent<Button>();
        // A null onClick leaves the button with no listener.
        if (onClick != null)
            b.onClick.AddListener(onClick);
        if (label != null)
            Txt("Label", go.transform, label);
        return b;
    }

    /// <summary>A UI panel shown and hidden by its animator's "Visible" bool.</summary>
    static GameObject Screen(string name, Transform parent, params Type[] components)
    {
        // The Animator makes the object a panel for Look and Shown, and its "Visible" bool decides
        // whether the panel and everything under it is shown.
        return Ui(name, parent, components.Prepend(typeof(Animator)).ToArray());
    }

    /// <summary>
    /// The default name is empty, which Describe skips, so an unnamed sprite prints nothing.
    /// </summary>
    static Sprite Art(string name = "") { return new Sprite { name = name }; }

    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

    #endregion

    #region MetaGame

    /// <summary>Builds the MetaGame scene's objects; the levels are the scenes registered after it, in this order.</summary>
    public static void MetaGame(params string[] levels)
    {
        // The MetaGame component's methods are the persistent click listeners of most menu buttons
        // below.
        var meta = Go("MetaGame", null).AddComponent<global::MetaGame>();
        var ui = Ui("MainUI", null).AddComponent<MainUI>();
        var u = ui.transform;

        // Background is the only panel whose "Visible" is set here.
        Screen("Background", u).GetComponent<Animator>().SetBool("Visible", true);
        var fader = Screen("Fader", u);

        var menu = Screen("MainMenu", u);
        var logo = Screen("Logo", menu.transform);
        var gradient = Screen("Gradient", menu.transform);
        var copyright = Screen("Copyright", menu.transform);
        Txt("Text", copyright.transform, "(c) Bomb Defusal Academy");
        var group = Screen("Menu", menu.transform);
        var g = group.transform;
        // NewGame has no label; its look comes from the images and sprites handed to MainUI below.
        var newGame = Btn("NewGame", g, meta.StartNewGame, null, true);
        var newGameShadow = Ui("Shadow", newGame.transform, typeof(Image));
        var cont = Btn("Continue", g, meta.Continue, "Continue", true);
        // LevelSelect and Greenlight are not animated, and they are the only main-menu buttons
        // whose animators MainUI does not receive.
        Btn("LevelSelect", g, meta.GoToLevelSelection, "Level Select");
        var options = Btn("Options", g, meta.StartNotImplemented, "Options", true);
        var credits = Btn("Credits", g, meta.StartNotImplemented, "Credits", true);
        Btn("Greenlight", g, meta.VoteOnGreenlight, "Vote on Greenlight");
        var exit = Btn("Exit", g, meta.StartQuitGame, "Exit", true);

        var select = Screen("LevelSelectMenu", u, typeof(LevelSelectMenu));
        var grid = Ui("Grid", select.transform, typeof(GridLayoutGroup));
        ((RectTransform)grid.transform).sizeDelta = new Vector2(200f, 600f);
        var layout = grid.GetComponent<GridLayoutGroup>();
        layout.cellSize = new Vector2(150f, 150f);
        layout.spacing = new Vector2(10f, 10f);
        var selectMenu = select.GetComponent<LevelSelectMenu>();
        var prev = Btn("Previous", select.transform, selectMenu.PrevPage, "<<");
        var next = Btn("Next", select.transform, selectMenu.NextPage, ">>");
        Btn("MainMenu", select.transform, meta.GoToMainMenu, "Main Menu");
        // The button prefab is built under its own inactive holder by LevelButton.
        F(selectMenu, "_Grid", layout, "_LevelButtonPrefab", LevelButton(), "_PreviousPageButton", prev, "_NextPageButton", next);
        // The page-turn animations rebuild the buttons at their middle, as their clips' events do.
        Action turn = () => { selectMenu.ClearLevelButtons(); selectMenu.CreateLevelButtons(); };
        select.GetComponent<Animator>().AddAnimationEvent("NextPage", turn);
        select.GetComponent<Animator>().AddAnimationEvent("PrevPage", turn);

        var levelMenu = Screen("LevelMenu", u, typeof(LevelMenu));
        Btn("Pause", levelMenu.transform, meta.PauseGame, "Pause");
        Btn("FastForward", levelMenu.transform, meta.FastForward, "Fast Forward");

        var pause = Screen("PauseMenu", u, typeof(PauseMenu));
        Txt("Title", pause.transform, "Paused");
        Btn("Resume", pause.transform, meta.UnpauseGame, "Resume");
        Btn("Replay", pause.transform, meta.ReplayLevel, "Replay");
        Btn("LevelSelect", pause.transform, meta.GoToLevelSelection, "Level Select");
        Btn("MainMenu", pause.transform, meta.GoToMainMenu, "Main Menu");

        var ready = Screen("ReadyScreen", u, typeof(ReadyScreen));
        // An empty UI object that serves only as the ready message's position.
        var readyMarker = Ui("ReadyMessageBox", ready.transform);

        var win = Screen("WinScreen", u, typeof(WinScreen));
        F(win.GetComponent<WinScreen>(), "_CongratulationTextField", Txt("Message", win.transform));
        Btn("NextLevel", win.transform, meta.PlayNextLevel, "Next Level");
        Btn("Replay", win.transform, meta.ReplayLevel, "Replay");
        Btn("MainMenu", win.transform, meta.GoToMainMenu, "Main Menu");

        // The lose screen has its own AudioSource loaded with the sting clip.
        var lose = Screen("LoseScreen", u, typeof(LoseScreen), typeof(AudioSource));
        lose.GetComponent<AudioSource>().clip = Clip("LoseSting");
        F(lose.GetComponent<LoseScreen>(), "_SorryTextField", Txt("Message", lose.transform));
        Btn("Replay", lose.transform, meta.ReplayLevel, "Replay");
        Btn("LevelSelect", lose.transform, meta.GoToLevelSelection, "Level Select");
        Btn("MainMenu", lose.transform, meta.GoToMainMenu, "Main Menu");

        var endOfDemo = Screen("EndOfDemo", u);
        Txt("Text", endOfDemo.transform, "End of the demo. Thanks for playing!");
        var site = Ui("Website", endOfDemo.transform, typeof(OpenBrowser)).GetComponent<OpenBrowser>();
        // The lambda captures the OpenBrowser component, so the click calls it with the fixed
        // page.
        Btn("Visit", site.transform, () => site.OpenBrowserPage("http://game.example/"), "Visit our website");
        Btn("MainMenu", endOfDemo.transform, meta.GoToMainMenu, "Main Menu");

        // Three empty anchors for dialog positions; all three dialog boxes are built under the
        // center one.
        var left = Ui("DialogLeft", u);
        var right = Ui("DialogRight", u);
        var center = Ui("DialogCenter", u);
        DialogBox Dialog(string name)
        {
            // Each dialog box has a CanvasGroup, so Look prints its alpha. Its Skip button has no
            // listener of its own, and its text objects are handed to the DialogBox.
            var go = Ui(name, center.transform, typeof(DialogBox), typeof(CanvasGroup));
            var skip = Btn("Skip", go.transform, null);
            F(go.GetComponent<DialogBox>(), "_Text", Txt("Text", go.transform), "_SkipButton", skip, "_SkipText", Txt("SkipText", skip.transform, "Skip >>"));
            // The box is deactivated after its fields are set, so Look skips it until it is turned
            // on.
            go.SetActive(false);
            return go.GetComponent<DialogBox>();
        }

        var box = Screen("MessageBox", u, typeof(MessageBox));
        // Ok and Cancel get no listeners here; their "Label" texts are passed as the MessageBox's
        // text fields.
        var ok = Btn("Ok", box.transform, null);
        var cancel = Btn("Cancel", box.transform, null);
        F(box.GetComponent<MessageBox>(), "_OkButton", ok, "_CancelButton", cancel,
            "_IconField", Ui("Icon", box.transform, typeof(Image)).GetComponent<Image>(), "_TextField", Txt("Text", box.transform),
            "_OkTextField", Txt("Label", ok.transform), "_CancelTextField", Txt("Label", cancel.transform),
            "_InfoSprite", Art("InfoIcon"), "_WarningSprite", Art("WarningIcon"), "_ErrorSprite", Art("ErrorIcon"));

        var tutorial = Screen("TutorialBox", u, typeof(TutorialBox));
        var tutorialOk = Btn("Ok", tutorial.transform, null);
        F(tutorial.GetComponent<TutorialBox>(), "_OkButton", tutorialOk, "_TextField", Txt("Text", tutorial.transform),
            "_OkTextField", Txt("Label", tutorialOk.transform), "_Shadow", Ui("Shadow", tutorial.transform, typeof(Image)).GetComponent<Image>(),
            "_DefaultShadowColor", new Color(0f, 0f, 0f, 0.5f));

        // MainUI receives the animators, boxes and screens built above. Background is fetched by
        // name because no variable holds it.
        F(ui, "_MainMenuAnimator", menu.GetComponent<Animator>(), "_FaderAnimator", fader.GetComponent<Animator>(),
            "_BackgroundAnimator", u.Find("Background").GetComponent<Animator>(), "_MainLogoAnimator", logo.GetComponent<Animator>(),
            "_GradientAnimator", gradient.GetComponent<Animator>(), "_MenuGroupAnimator", group.GetComponent<Animator>(),
            "_CopyrightAnimator", copyright.GetComponent<Animator>(), "_EndOfDemoAnimator", endOfDemo.GetComponent<Animator>(),
            "_NewGameAnimator", newGame.GetComponent<Animator>(), "_ContinueAnimator", cont.GetComponent<Animator>(),
            "_ExitAnimator", exit.GetComponent<Animator>(), "_OptionsAnimator", options.GetComponent<Animator>(),
            "_CreditsAnimator", credits.GetComponent<Animator>(), "_LevelSelectButtonsRoot", grid.transform,
            "_HRLadyDialogBox", Dialog("HRLady"), "_TeacherDialogBox", Dialog("Teacher"), "_FBIGuyDialogBox", Dialog("FBIGuy"),
            "_LeftDialogBoxLoc", left.transform, "_RightDialogBoxLoc", right.transform, "_CenterDialogBoxLoc", center.transform,
            "_MessageBox", box.GetComponent<MessageBox>(), "_TutorialBox", tutorial.GetComponent<TutorialBox>(),
            "_WinScreen", win.GetComponent<WinScreen>(), "_LoseScreen", lose.GetComponent<LoseScreen>(),
            "_ReadyScreen", ready.GetComponent<ReadyScreen>(), "_PauseMenu", pause.GetComponent<PauseMenu>(),
            "_LevelSelectMenu", selectMenu, "_LevelMenu", levelMenu.GetComponent<LevelMenu>(),
            "_NewGameShadowImage", newGameShadow.GetComponent<Image>(), "_NewGameImage", newGame.GetComponent<Image>(),
            "_ReadyMessageBox", readyMarker.transform, "_NewGameShadowSprite", Art("NewGameShadow"), "_NewGameSprite", Art("New Game"),
            "_ContinueShadowSprite", Art("ContinueShadow"), "_ContinueSprite", Art("Continue"));

        var rig = Go("CameraRig", null, typeof(Animator));
        // The tilt curve rises linearly from 0 at time 0 to 1 at time 1.
        var manager = Add<CameraManager>(Go("CameraManager", rig.transform), "TiltCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
        var camera = Go("MainCamera", manager.transform, typeof(Camera));
        // The tag lets Camera.main find this camera; the camera sits one unit behind its manager.
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0f, 0f, -1f);

        var music = Go("Music", null, typeof(AudioSource)).GetComponent<AudioSource>();
        var breathing = Go("Breathing", null, typeof(AudioSource)).GetComponent<AudioSource>();

        var reg = Ui("Registration", null, typeof(Registration)).GetComponent<Registration>();
        var form = Ui("EnrollmentForm", reg.transform, typeof(Image), typeof(Button), typeof(BoxCollider));
        // A click on the form calls EnterEditForm; the form also has a BoxCollider.
        form.GetComponent<Button>().onClick.AddListener(reg.EnterEditForm);
        InputField Field(string name) { return Ui(name, form.transform, typeof(InputField)).GetComponent<InputField>(); }
        var female = Ui("Female", form.transform, typeof(Toggle)).GetComponent<Toggle>();
        // Female starts switched on and Male off; the sign button starts inactive, so Look does
        // not show it.
        female.isOn = true;
        var sign = Btn("SignAndTurnIn", form.transform, null, "Sign and turn in");
        sign.gameObject.SetActive(false);
        F(reg, "_FirstNameField", Field("FirstName"), "_LastNameField", Field("LastName"), "_NextOfKinField", Field("NextOfKin"),
            "_MaleToggle", Ui("Male", form.transform, typeof(Toggle)).GetComponent<Toggle>(), "_FemaleToggle", female,
            "_EnrollmentForm", form, "_SignAndTurnInButton", sign);

        var info = ScriptableObject.CreateInstance<LevelsBuildInfo>();
        // Level i gets build index i + 1, matching the order in which Register adds the scenes;
        // ClockBomb, fourth in Levels, gets index 4. Each board sprite is named after its scene.
        info.Levels = levels.Select((name, i) => new LevelsBuildInfo.Level { SceneName = name, SceneBuildIndex = i + 1, BoardSprite = Art(name) }).ToArray();
        F(meta, "_MainCamera", camera.GetComponent<Camera>(), "_MainUI", ui, "_CameraManagerAnimRoot", rig.GetComponent<Animator>(),
            "_MasterMixer", new AudioMixer(), "_DefaultSnapshot", new AudioMixerSnapshot { name = "Default" },
            "_MusicMutedSnapshot", new AudioMixerSnapshot { name = "MusicMuted" }, "_InGameSnapshot", new AudioMixerSnapshot { name = "InGame" },
            "_MusicSoundSource", music, "_BreathingSoundSource", breathing, "_MainMenuMusic", Clip("MainMenuMusic"), "_WinMusic", Clip("WinMusic"),
            "_CuttersCursors", new[] { new Texture2D(64, 64) { name = "Cutters1" }, new Texture2D(64, 64) { name = "Cutters2" } },
            "_LevelsBuildInfoAsset", info);
    }

    /// <summary>The level button prefab: an asset, kept under an inactive holder so that only its copies take part.</summary>
    static GameObject LevelButton()
    {
        var holder = Go("Prefabs", null);
        // Deactivated before the button is built, so the whole prefab is inactive in the hierarchy
        // from the start.
        holder.SetActive(false);
        var go = Ui("LevelButton", holder.transform, typeof(Image), typeof(Animator), typeof(AudioSource), typeof(LevelSelectImage));
        // The Play button's label is empty, so Describe adds no label text for it.
        var play = Btn("Play", go.transform, null, "", true);
        F(go.GetComponent<LevelSelectImage>(), "_DefuseButtonAnimator", play.GetComponent<Animator>(),
            "_HighlightImageAnimator", Screen("Highlight", go.transform, typeof(Image)).GetComponent<Animator>(),
            "OnHoverSound", Clip("Hover"), "_LevelNameField", Txt("Name", go.transform), "_PlayButton", play,
            "_PlayButtonText", play.transform.Find("Label").GetComponent<Text>());
        return go;
    }

    #endregion

    #region Levels

    static Circuit Board()
    {
        // Heartbeats start off, so Look reports the board as stopped until the level script
        // changes it.
        return F(Go("Board", null).AddComponent<Circuit>(), "_Heartbeats", false);
    }

    static GameObject Part(string name, Transform parent, float x, float y, params Type[] components)
    {
        var go = Go(name, parent, components);
        // Set after parenting, so x and y are relative to the parent, such as a box or a
        // detonator.
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A part showing one of two meshes (LEDs, switches).</summary>
    static T TwoMeshes<T>(string name, Transform board, float x, float y) where T : Component
    {
        var go = Part(name, board, x, y);
        var on = Go("On", go.transform);
        // The part starts showing its Off mesh, with On hidden.
        on.SetActive(false);
        return Add<T>(go, "_OnMesh", on, "_OffMesh", Go("Off", go.transform));
    }

    static void Link(CircuitElement from, CircuitElement to, int connector = 0)
    {
        // Each call sets the part's single _Outgoing connection; connector selects the input on
        // the target, such as input 0 or 1 of the AND gate.
        Host.Set(from, "_Outgoing", new OutConnection(to, connector));
    }

    static Pin Fan(string name, Transform board, float x, float y, params CircuitElement[] targets)
    {
        // One outgoing connection for each target, all to connector 0, in the order given.
        return Add<Pin>(Part(name, board, x, y), "_Outgoings", targets.Select(t => new OutConnection(t, 0)).ToArray());
    }

    static Trace Trace(string name, Transform board, CircuitElement to)
    {
        var trace = Part(name, board, 0f, 0f).AddComponent<Trace>();
        // The child's name must be SegmentsBuilder.CurrentMeshName, because Look's trace state
        // finds the child by that name.
        Go(SegmentsBuilder.CurrentMeshName, trace.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Mat("Current");
        Link(trace, to);
        return trace;
    }

    static T Script<T>(string readyMessage, bool winScreen, params object[] fields) where T : GameScriptBehaviour
    {
        var go = Go("Script", null);
        // The script object is tagged "GameScript". Its track clip is named after the script type,
        // so ClockBomb gets "ClockBombTrack".
        go.tag = "GameScript";
        return F(Add<T>(go, fields), "_ReadyMessage", readyMessage, "_DisplayWinScreen", winScreen, "_LevelTrack", Clip(typeof(T).Name + "Track"));
    }

    /// <summary>Tutorial: battery, switch and buzzer, with tutorial squares and message markers.</summary>
    public static void IntroToCurrents()
    {
        // Current runs battery → Trace1 → switch → Trace2 → buzzer, and both traces are handed to
        // the script in that order.
        var board = Board();
        var b = board.transform;
        var buzzer = Add<Buzzer>(Part("Buzzer", b, 0.2f, 0f, typeof(Animator)));
        F(buzzer, "_BuzzerAnimator", buzzer.GetComponent<Animator>());
        var sw = TwoMeshes<Switch>("Switch", b, 0f, 0f);
        var traces = new[] { Trace("Trace1", b, sw), Trace("Trace2", b, buzzer) };
        Link(sw, traces[1]);
        Link(Part("Battery", b, -0.2f, 0f).AddComponent<Battery>(), traces[0]);
        var ui = Ui("LevelUI", null).transform;
        TutorialSquare Square(string name) { return Screen(name, ui, typeof(TutorialSquare)).GetComponent<TutorialSquare>(); }
        Script<global::IntroToCurrents>("", false, "Board", board, "Switch", sw, "Traces", traces,
            "BatterySquare", Square("BatterySquare"), "SwitchSquare", Square("SwitchSquare"), "BuzzerSquare", Square("BuzzerSquare"),
            "WelcomeMessageMarker", Marker("WelcomeMarker", ui, 200f), "BottomMessageMarker", Marker("BottomMarker", ui, -250f));
    }

    static Transform Marker(string name, Transform parent, float y)
    {
        var marker = Ui(name, parent).transform;
        // Local y relative to the level UI: 200 for the welcome marker above, -250 for the bottom
        // marker below.
        marker.localPosition = new Vector3(0f, y, 0f);
        return marker;
    }

    /// <summary>A detonation box powered by a battery: its disarm LED lit through the given parts, its detonate LED by a red switch.</summary>
    static DetonationBox DetonationBoxBoard(Circuit board, int duration, Func<Transform, CircuitElement, CircuitElement[]> disarmInputs)
    {
        // The battery feeds one trace into a pin that fans out to the power LED, the red switch
        // and the disarm inputs.
        var b = board.transform;
        var box = Part("DetonationBox", b, 0f, 0.15f, typeof(Animator), typeof(AudioSource));
        var timer = Go("Display", box.transform, typeof(TextMesh)).GetComponent<TextMesh>();
        Led power = TwoMeshes<Led>("PowerLed", box.transform, -0.05f, 0f), disarm = TwoMeshes<Led>("DisarmLed", box.transform, 0f, 0f),
            detonate = TwoMeshes<Led>("DetonateLed", box.transform, 0.05f, 0f);
        var red = TwoMeshes<Switch>("RedSwitch", b, 0.1f, -0.1f);
        Link(red, detonate);
        // Each Prepend puts its part in front, so the order is power LED, red switch, then the
        // inputs; for the basic board that is [PowerLed, RedSwitch, GreenSwitch].
        var pin = Fan("Pin", b, -0.1f, -0.1f, disarmInputs(b, disarm).Prepend(red).Prepend(power).ToArray());
        Link(Part("Battery", b, -0.2f, -0.1f).AddComponent<Battery>(), Trace("Trace", b, pin));
        // The box has a single disarm LED.
        return Add<DetonationBox>(box, "_Duration", duration, "_PowerLed", power, "_DisarmLeds", new[] { disarm }, "_DetonateLed", detonate, "_Timer", timer,
            "_PowerUp", Clip("PowerUp"), "_Beep", Clip("Beep"), "_DisarmBeep", Clip("DisarmBeep"), "_TurnOffBeeps", Clip("TurnOffBeeps"));
    }

    /// <summary>A detonation box: the green switch disarms it, the red one sets it off, else it goes off at zero.</summary>
    public static void BasicDetonatorBoardScript()
    {
        var board = Board();
        // A 20-second box; the green switch alone feeds the disarm LED.
        var box = DetonationBoxBoard(board, 20, (b, disarm) =>
        {
            var green = TwoMeshes<Switch>("GreenSwitch", b, 0f, -0.1f);
            Link(green, disarm);
            return new CircuitElement[] { green };
        });
        Script<global::BasicDetonatorBoardScript>("Disarm the box before its timer runs out.", true, "Board", board, "DetonationBox", box);
    }

    /// <summary>A detonation box disarmed by an AND gate: both switches on.</summary>
    public static void FirstBombWithAndGates()
    {
        var board = Board();
        // A 30-second box: Switch1 drives the AND gate's input 0 and Switch2 its input 1, the gate
        // drives the disarm LED, and the pin feeds both switches.
        var box = DetonationBoxBoard(board, 30, (b, disarm) =>
        {
            var gate = Add<AndGate>(Part("AndGate", b, 0f, -0.05f));
            Link(gate, disarm);
            var s1 = TwoMeshes<Switch>("Switch1", b, -0.05f, -0.1f);
            var s2 = TwoMeshes<Switch>("Switch2", b, 0.05f, -0.1f);
            Link(s1, gate, 0);
            Link(s2, gate, 1);
            return new CircuitElement[] { s1, s2 };
        });
        Script<global::FirstBombWithAndGates>("", true, "Board", board, "Detonator", box);
    }

    /// <summary>A clock bomb: a timer counting a crystal's pulses sets off the detonator unless its power, through the red wire, is cut.</summary>
    public static void ClockBomb()
    {
        // Battery → PowerPin → the power LED and the red wire; wire → TimerPin → the timer and the
        // crystal; crystal → the timer's input 1; timer → the detonate LED. Cutting the wire
        // therefore removes power from both the timer and the crystal.
        var board = Board();
        var b = board.transform;
        var detonator = Part("Detonator", b, 0.2f, 0.1f, typeof(AudioSource));
        Led power = TwoMeshes<Led>("PowerLed", detonator.transform, -0.03f, 0f), detonate = TwoMeshes<Led>("DetonateLed", detonator.transform, 0.03f, 0f);
        var timerGo = Part("Timer", b, 0.1f, -0.1f, typeof(Animator), typeof(AudioSource));
        var display = Go("Display", timerGo.transform, typeof(TextMesh)).GetComponent<TextMesh>();
        display.text = "00:15"; // as the editor's OnValidate left it
        var timer = Add<Timer>(timerGo, "_Duration", 15, "_TimerText", display,
            "_InitializationSound", Clip("TimerInit"), "_BeepSounds", new[] { Clip("TimerBeep") }, "_ContinuousBeepSound", Clip("TimerAlarm"));
        Link(timer, detonate);
        var crystal = Add<Crystal>(Part("Crystal", b, 0.05f, -0.15f));
        Link(crystal, timer, 1);
        var fuse = Fan("TimerPin", b, 0.1f, 0f, timer, crystal);
        // _CutEvent is given an empty UnityEvent.
        var wire = Add<Wire>(Part("RedWire", b, 0f, 0f, typeof(AudioSource)), "_Cutable", true, "_CuttingSounds", new[] { Clip("Snip") }, "_CutEvent", new UnityEvent());
        Link(wire, fuse);
        var routing = Go("RoutingPoints", wire.transform);
        // The single routing point sits 0.05 above the wire.
        Go("Point", routing.transform).transform.localPosition = new Vector3(0f, 0.05f, 0f);
        var material = Mat("RedWire");
        var segments = Add<SegmentsBuilder>(wire.gameObject, "_RoutingPointsRoot", routing.transform, "_TraceMaterial", material,
            "_WireParameters", new WireGenerationParameters { InnerMaterial = Mat("Copper") });
        Link(Part("Battery", b, -0.2f, 0f).AddComponent<Battery>(), Fan("PowerPin", b, -0.1f, 0f, power, wire));
        // Runs after the routing point and the materials are in place, since the segments are
        // built from them.
        segments.UpdateSegments(true); // baked by the editor
        Script<global::ClockBomb>("Cut the right wire before the timer runs out.", true, "Board", board, "Detonator",
            Add<Detonator>(detonator, "_PowerLed", power, "_DetonateLed", detonate), "RedWire", wire);
    }

    #endregion
}
