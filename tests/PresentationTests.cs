/*
 * These tests build scenes with Kit.Scene, feed input through Host calls, move time on with
 * Host.Wait or the Frame helper, and then assert on the state of the components under test. Each
 * test is one scenario with a fixed timeline, so the waits and the order of calls are part of what
 * is checked. Board sets up a small shared circuit that both P4 tests drive by clicking its two
 * switches.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// The presentation jobs (P1-P5): camera, cursors, UI and scene pieces, WaitForCircuitElementsOn, editor calls.
public class PresentationTests : WorldTest
{
    /// <summary>
    /// Creates a UI object that carries a RectTransform. Passing false to SetParent keeps the local
    /// values unchanged, and a null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The MainCamera tag is what Camera.main looks up, and P3 relies on it for WorldToScreenPoint.
    /// </summary>
    static Transform MainCamera(Transform parent)
    {
        var cam = Kit.Go("Camera", parent).Add<Camera>();
        cam.gameObject.tag = "MainCamera";
        return cam.transform;
    }

    /// <summary>
    /// Runs the input and then exactly one Host.Frame, so the components see the input within that
    /// single frame.
    /// </summary>
    static void Frame(Action input) { input(); Host.Frame(); }

    [Fact]
    public void P1_CameraFollowsMouseAndWheelWithinLimits()
    {
        CameraManager rig = null; Transform cam = null;
        Kit.Scene("S", () =>
        {
            // The tilt curve is a straight line from (0,0) to (1,1), so it passes values through
            // unchanged.
            rig = Kit.Go("Rig").Add<CameraManager>("TiltCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            rig.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
            cam = MainCamera(rig.transform);
            cam.localPosition = new Vector3(0f, 0f, -1f);
        });
        // The mouse moves outside Frame, so the first Frame below sees both the mouse position and
        // the scroll.
        Host.MoveMouse(new Vector3(1280f, 0f, 0f));
        Frame(() => Host.Scroll(1f));
        // With the mouse at the right edge, the rig turns from its starting yaw of 30 to a pitch
        // of -10 and a yaw of 20.
        Assert.True(rig.transform.rotation == Quaternion.Euler(-10f, 20f, 0f));
        Assert.Equal(-0.9f, cam.localPosition.z, 4);
        // One scroll step moved z from -1 to -0.9, but a scroll of 10 stops at -0.8 and a scroll
        // of -100 stops at -2, so zoom stays within [-2, -0.8].
        Frame(() => Host.Scroll(10f));
        Assert.Equal(-0.8f, cam.localPosition.z, 4);
        Frame(() => Host.Scroll(-100f));
        Assert.Equal(-2f, cam.localPosition.z, 4);
        // With mouse control off, the rotation returns to identity and scrolling no longer changes
        // z.
        Host.Set(rig, "_MouseControl", false);
        Frame(() => Host.Scroll(5f));
        Assert.True(rig.transform.rotation == Quaternion.identity);
        Assert.Equal(-2f, cam.localPosition.z, 4);
    }

    [Fact]
    public void P1_TurnOffAnimatorHandsOverToCameraTiltWhichBlendsIn()
    {
        CameraTilt tilt = null;
        Kit.Scene("S", () =>
        {
            var go = Kit.Go("Camera");
            go.transform.localEulerAngles = new Vector3(20f, 0f, 0f);
            go.Add<Animator>();
            tilt = go.Add<CameraTilt>("_StartBlendDuration", 1f);
            tilt.enabled = false;
            go.Add<TurnOffAnimator>();
        });
        var t = tilt.transform;
        // CameraTilt is still disabled here, so the corner mouse position has no effect for the
        // first 0.5 s.
        Host.MoveMouse(new Vector3(1280f, 720f, 0f));
        Host.Wait(0.5f);
        Assert.True(t.localRotation == Quaternion.Euler(20f, 0f, 0f));
        t.GetComponent<TurnOffAnimator>().TurnOff();
        Assert.False(t.GetComponent<Animator>().enabled);
        // Halfway through the 1 s blend, the rotation is about halfway from (20, 0) to the target
        // (30, -10). DeltaAngle turns a reading of 355 into -5.
        Host.Wait(0.5f);
        Assert.InRange(t.localEulerAngles.x, 24f, 26f);
        Assert.InRange(Mathf.DeltaAngle(0f, t.localEulerAngles.y), -6f, -4f);
        Host.Wait(1f);
        Assert.True(t.localRotation == Quaternion.Euler(30f, -10f, 0f));
        // Once the blend is over, moving the mouse to the screen centre brings the rotation back
        // to (20, 0) within one frame.
        Frame(() => Host.MoveMouse(new Vector3(640f, 360f, 0f)));
        Assert.True(t.localRotation == Quaternion.Euler(20f, 0f, 0f));
    }

    [Fact]
    public void P2_AnimatedCursorAnimatesWhileHovered()
    {
        var tex = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
        GameObject go = null;
        Kit.Scene("S", () => go = Kit.Go("Wire").Add<AnimatedCursor>("_Cursors", tex, "_AnimSpeed", 1f).gameObject);
        Host.Wait(0.5f);
        Assert.Null(Cursor.current);
        // The cursor is null before hover and shows tex[0] on hover. It reads tex[1] at 0.6 s and
        // tex[0] again at 1.1 s, and it is cleared after the pointer leaves.
        Frame(() => Host.Hover(go));
        Assert.Same(tex[0], Cursor.current);
        Host.Wait(0.6f);
        Assert.Same(tex[1], Cursor.current);
        Host.Wait(0.5f);
        Assert.Same(tex[0], Cursor.current);
        Host.Leave(go);
        Host.Wait(0.6f);
        Assert.Null(Cursor.current);
    }

    [Fact]
    public void P2_CuttersCursorCountsNestedHovers()
    {
        Scenes.Register();
        Host.OpenScene(MetaGame.SceneName);
        Host.Wait(0.5f);
        var a = Kit.Go("A").Add<LiveWire>().gameObject;
        var b = Kit.Go("B").Add<LiveWire>().gameObject;
        // Both wires are hovered in the same frame. Leaving only one keeps the Cutters cursor, so
        // the cursor follows a count of hovers rather than a single flag.
        Frame(() => { Host.Hover(a); Host.Hover(b); });
        Frame(() => Host.Leave(a));
        Assert.StartsWith("Cutters", Cursor.current.name);
        Frame(() => Host.Leave(b));
        Assert.Null(Cursor.current);
    }

    [Fact]
    public void P3_UiPiecesAnswerHoverAndPress()
    {
        var clips = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
        Button button = null; RectTransform label = null; Transform target = null; LevelSelectImage level = null; Animator[] anims = null;
        Kit.Scene("S", () =>
        {
            MainCamera(null);
            button = Ui("Button").Add<Button>();
            button.gameObject.Add<AudioSource>();
            button.gameObject.Add<ButtonSounds>("OnHoverSound", clips[0], "OffHoverSound", clips[1], "ClickSound", clips[2]);
            target = Kit.Go("Target").transform;
            var canvas = Ui("Canvas");
            canvas.transform.position = new Vector3(640f, 360f, 0f);
            label = (RectTransform)Ui("Label", canvas.transform).Add<FollowTransform>("_Target", target, "_Canvas", canvas.transform).transform;
            anims = new[] { Kit.Go("Defuse").Add<Animator>(), Kit.Go("Highlight").Add<Animator>() };
            level = Ui("Level").Add<LevelSelectImage>("_DefuseButtonAnimator", anims[0], "_HighlightImageAnimator", anims[1], "OnHoverSound", clips[0]);
            level.gameObject.Add<AudioSource>();
        });
        // The second pass has the button non-interactable, and only three clips are expected
        // overall, so that pass plays nothing. The order is hover, off-hover, click.
        foreach (var interactable in new[] { true, false })
        {
            button.interactable = interactable;
            Frame(() => { Host.Hover(button.gameObject); Host.Leave(button.gameObject); Host.Click(button.gameObject); });
        }
        Assert.Equal(new[] { clips[0], clips[1], clips[2] }, button.GetComponent<AudioSource>().playedClips);

        // Hovering the level image sets Visible on both animators and plays its hover sound once.
        // Leaving clears both flags.
        Frame(() => Host.Hover(level.gameObject));
        Assert.True(anims[0].GetBool("Visible") && anims[1].GetBool("Visible"));
        Assert.Equal(new[] { clips[0] }, level.GetComponent<AudioSource>().playedClips);
        Frame(() => Host.Leave(level.gameObject));
        Assert.False(anims[0].GetBool("Visible") || anims[1].GetBool("Visible"));

        // The canvas sits at (640, 360), so the label's anchored position is the target's screen
        // point minus that offset. A screen point (x, y) becomes (x-640, y-360).
        foreach (var p in new[] { new Vector3(1f, 2f, 10f), new Vector3(-3f, 0.5f, 8f) })
        {
            Frame(() => target.position = p);
            var screen = Camera.main.WorldToScreenPoint(p);
            Assert.True(label.anchoredPosition == new Vector2(screen.x - 640f, screen.y - 360f));
        }
    }

    [Fact]
    public void P3_ScreensShowAndHide()
    {
        var go = Ui("Screen");
        var a = go.Add<Animator>();
        var sound = go.Add<AudioSource>();
        sound.clip = new AudioClip();
        var text = Ui("Text").Add<Text>();
        // All the screens share one Animator and its Visible bool, so each Show or Hide is checked
        // right after the call.
        void ShowHide(Action show, Action hide)
        {
            show();
            Assert.True(a.GetBool("Visible"));
            hide();
            Assert.False(a.GetBool("Visible"));
        }
        var menu = go.Add<LevelMenu>(); var pause = go.Add<PauseMenu>(); var ready = go.Add<ReadyScreen>(); var square = go.Add<TutorialSquare>();
        ShowHide(menu.Show, menu.Hide); ShowHide(pause.Show, pause.Hide); ShowHide(ready.Show, ready.Hide); ShowHide(square.Show, square.Hide);
        var win = go.Add<WinScreen>("_CongratulationTextField", text); ShowHide(() => win.Show("Well done"), win.Hide);
        Assert.Equal("Well done", text.text);
        var lose = go.Add<LoseScreen>("_SorryTextField", text); ShowHide(() => lose.Show("Boom"), lose.Hide);
        Assert.Equal("Boom", text.text);
        Assert.True(sound.isPlaying);
        // FadeOut leaves Visible true with Fade set, even after Hide, and the Show that follows
        // clears Fade.
        lose.FadeOut();
        Assert.True(a.GetBool("Visible") && a.GetBool("Fade"));
        lose.Show("Again");
        Assert.False(a.GetBool("Fade"));
    }

    [Fact]
    public void P3_SceneComponentsDoTheirPart()
    {
        Animator boom = null; GameObject spark = null, music = null; Transform board = null;
        Kit.Scene("Level", () =>
        {
            boom = Kit.Go("Boom").Add<Animator>();
            boom.gameObject.Add<BoomImage>();
            Kit.Go("Light").Add<AmbientIntensityController>("DesiredAmbientIntensity", 0.3f);
            spark = Kit.Go("Spark").Add<AutoDestroy>("LifeSpan", 0.5f).gameObject;
            board = Kit.Go("Board").Add<DisableOnLoad>().transform;
            Kit.Go("A", board); Kit.Go("B", board);
            music = Kit.Go("Music").Add<KeepMusic>().gameObject;
        });
        // DisableOnLoad has already deactivated the board's children by the time the scene load
        // returns.
        Assert.False(board.GetChild(0).gameObject.activeSelf || board.GetChild(1).gameObject.activeSelf);
        // At 0.4 s the Boom trigger has been set once, the ambient intensity has been applied, and
        // the 0.5 s spark still exists. By 0.6 s the spark is destroyed, which Unity's == reports
        // as null.
        Host.Wait(0.4f);
        Assert.Equal(1, boom.TriggerSetCount("Boom"));
        Assert.Equal(0.3f, RenderSettings.ambientIntensity);
        Assert.True(spark != null);
        Host.Wait(0.2f);
        Assert.True(spark == null);
        // Loading the next scene destroys the level's objects, but the KeepMusic object survives.
        Kit.Scene("Next", () => { });
        Assert.True(boom == null && music != null);
    }

    /// <summary>
    /// Each battery feeds its own switch, switch a feeds the Led and switch b feeds the Pin, and
    /// the watcher waits on both. The returned closure reads the count of event firings.
    /// </summary>
    static (GameObject a, GameObject b, Func<int> fired) Board(bool pulseIsOk)
    {
        Switch a = null, b = null; int fired = 0;
        var ev = new UnityEvent();
        ev.AddListener(() => fired++);
        Kit.Scene("Board", () =>
        {
            var board = Kit.Go("Board").Add<Circuit>().transform;
            var led = Kit.Part<Led>("Led", board, "_OnMesh", Kit.Go("On"), "_OffMesh", Kit.Go("Off"));
            var pin = Kit.Part<Pin>("Pin", board, "_Outgoings", new OutConnection[0]);
            Switch Sw(CircuitElement to)
            {
                var sw = Kit.Part<Switch>("Switch", board, "_OnMesh", Kit.Go("On"), "_OffMesh", Kit.Go("Off"), "_Outgoing", new OutConnection(to, 0));
                // The battery is created after the switch because its connection points to that
                // switch.
                Kit.Part<Battery>("Battery", board, "_Outgoing", new OutConnection(sw, 0));
                return sw;
            }
            a = Sw(led);
            b = Sw(pin);
            Kit.Go("Wait").Add<WaitForCircuitElementsOn>("_CircuitElements", new CircuitElement[] { led, pin }, "_Delay", 1f, "_PulseIsOk", pulseIsOk, "_AllElementsOnEvent", ev);
        });
        // The scene settles for 0.5 s, so tests start with both switches off.
        Host.Wait(0.5f);
        return (a.gameObject, b.gameObject, () => fired);
    }

    static void Click(GameObject go, float wait) { Host.Click(go); Host.Wait(wait); }

    [Fact]
    public void P4_FiresOnceWhenAllElementsStayOnForTheDelay()
    {
        var (a, b, fired) = Board(false);
        // Timeline: a goes on at 0 s and b at 0.5 s, a goes off at 1.0 s and back on at 1.3 s. At
        // 2.1 s both have been on for only 0.8 s, which is less than the 1 s delay, so nothing has
        // fired yet.
        Click(a, 0.5f);
        Click(b, 0.5f);
        Click(a, 0.3f);
        Click(a, 0.8f);
        Assert.Equal(0, fired());
        // At 2.6 s both have been on for 1.3 s, so the event fires. Two more seconds add no second
        // firing.
        Host.Wait(0.5f);
        Assert.Equal(1, fired());
        Host.Wait(2f);
        Assert.Equal(1, fired());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void P4_APulseCountsOnlyWhenPulseIsOk(bool pulseIsOk)
    {
        var (a, b, fired) = Board(pulseIsOk);
        Click(a, 0.5f);
        // The Led is on for 0.5 s and then off before b turns on, so it counts only as a pulse. It
        // is accepted only when pulseIsOk is true.
        Host.Click(a);
        Click(b, 2f);
        Assert.Equal(pulseIsOk ? 1 : 0, fired());
    }

    [Fact]
    public void P5_EditorCallsReachValidateAndContextMenu()
    {
        Transform board = null; TextMesh text = null; Component[] parts = null; Image[] images = null; NinePatch nine = null;
        var sprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        var tex = new Texture2D(4, 4); var tint = new Color(1f, 0f, 0f, 1f);
        var on = new[] { true, false, false, true, false, true, false, true, false, false, true };
        var m = new GameObject[on.Length];
        Kit.Scene("S", () =>
        {
            board = Kit.Go("Board").Add<Circuit>("_Heartbeats", false).transform;
            // Each mesh starts in the opposite state to its expected value, so only Validate can
            // bring m into line with on.
            for (int i = 0; i < m.Length; i++) { m[i] = Kit.Go("M" + i); m[i].SetActive(!on[i]); }
            var hidden = Kit.Part<Switch>("Hidden", null, "_OnMesh", m[2], "_OffMesh", m[3]);
            hidden.gameObject.SetActive(false);
            text = Kit.Go("Text").AddComponent<TextMesh>();
            images = Array.ConvertAll(sprites, _ => Ui("Image").Add<Image>());
            parts = new Component[]
            {
                Kit.Part<Switch>("Switch", null, "_OnMesh", m[0], "_OffMesh", m[1], "_State", true), hidden,
                Kit.Part<PushButton>("Push", board, "_OnMesh", m[4], "_OffMesh", m[5], "_OnNoPowerMesh", m[6]),
                Kit.Part<RotarySwitchIn>("RotIn", board, "_StateMeshes", new[] { m[7], m[8] }, "_SelectedInput", 0),
                Kit.Part<RotarySwitchOut>("RotOut", board, "_StateMeshes", new[] { m[9], m[10] }, "_SelectedOutput", 1, "_Outgoings", new OutConnection[0]),
                Kit.Part<Timer>("Timer", board, "_TimerText", text, "_Duration", 75),
                Kit.Part<Accumulator>("Acc", board, "_TotalBarCount", 0),
                Ui("NewGame").Add<MainMenuButton>("IconShadow", images[0], "Icon", images[1], "TextShadow", images[2], "Text", images[3],
                    "IconShadowSprite", sprites[0], "IconSprite", sprites[1], "TextShadowSprite", sprites[2], "TextSprite", sprites[3]),
            };
            nine = Kit.Go("Panel").Add<NinePatch>("_texture", tex, "_material", new Material((Shader)null), "_color", tint);
        });
        Host.Wait(0.1f);
        // Running for 0.1 s changed nothing, which shows the updates below come from Validate
        // alone.
        Assert.True(parts[0].transform.parent == null && !m[0].activeSelf && text.text == "" && images[0].sprite == null);
        foreach (var c in parts)
            Host.Validate(c.gameObject);
        // Validate moved the unparented Switch under the board, but the inactive switch stayed at
        // the root.
        Assert.Same(board, parts[0].transform.parent);
        Assert.Null(parts[1].transform.parent);
        // Expected mesh states: Switch State true gives m0 on and m1 off. The hidden switch gives
        // m2 off and m3 on. The push button shows only its off mesh m5. Rotary in, with input 0,
        // shows m7. Rotary out, with output 1, shows m10.
        Assert.Equal(on, Array.ConvertAll(m, g => g.activeSelf));
        // A duration of 75 s is shown as 01:15.
        Assert.Equal("01:15", text.text);
        // Validate raised the bar count from 0 to 1.
        Assert.Equal(1, typeof(Accumulator).GetField("_TotalBarCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(parts[6]));
        Assert.Equal(sprites, Array.ConvertAll(images, i => i.sprite));

        Assert.Null(nine.GetComponent<MeshFilter>());
        Host.ContextMenu(nine, "Regenerate Mesh");
        // Regenerate Mesh creates the mesh components, and nine patches of four vertices give 36
        // vertices.
        Assert.Equal(36, nine.GetComponent<MeshFilter>().mesh.vertices.Length);
        var mat = nine.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Same(tex, mat.mainTexture);
        Assert.Equal(tint, mat.color);
    }
}
