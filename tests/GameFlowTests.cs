/*
 * Plays the example MetaGame scene through menus, levels and dialogs with simulated clicks, keys
 * and waits, then checks panel visibility, music, scene names and saved progress. Every test but
 * F14 starts with Start, which may seed the saved furthest level in PlayerPrefs, registers the
 * scenes and opens MetaGame. The helpers then find objects by hierarchy path, so those paths must
 * match the scene's object names. A panel counts as shown when its Animator's Visible bool is
 * true, whether or not the object is active. The wait after each action gives animations and scene
 * loads time to finish before the asserts read state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game-flow jobs (F1-F17), played from the example's MetaGame scene as a player would.
public class GameFlowTests : WorldTest
{
    /// <summary>
    /// Menu is a prefix for main menu buttons; Ok is the tutorial box button that answers ready
    /// messages and steps through tutorials.
    /// </summary>
    const string Menu = "MainUI/MainMenu/Menu/", Ok = "MainUI/TutorialBox/Ok";

    static void Start(int furthest = 0)
    {
        // A furthest of 0 writes nothing, so any progress already in the prefs stays.
        if (furthest > 0)
            PlayerPrefs.SetInt("Furthest Level Index", furthest);
        Scenes.RegisterAll();
        Host.OpenScene(MetaGame.SceneName);
        Host.Wait(1f);
    }

    static GameObject O(string path) { return Host.Find(path); }
    static T C<T>(string path) { return O(path).GetComponent<T>(); }
    static void Click(string path, float wait = 0.5f) { Click(O(path), wait); }
    static void Click(GameObject go, float wait = 0.5f) { Host.Click(go); Host.Wait(wait); }
    static void Key(KeyCode key, float wait = 0.1f) { Host.PressKey(key); Host.Wait(wait); }
    /// <summary>
    /// Reads the Animator's Visible parameter, so an object whose Animator has it false counts as
    /// hidden even while active.
    /// </summary>
    static bool Shown(string path) { return C<Animator>(path).GetBool("Visible"); }
    static string Text(string path) { return C<Text>(path).text; }
    /// <summary>
    /// Takes the last loaded scene, which is the level only when it loaded after MetaGame; with
    /// just MetaGame loaded it returns MetaGame, as F3's end-of-demo case expects.
    /// </summary>
    static string Level { get { return SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name; } }
    static AudioSource Music { get { return C<AudioSource>("Music"); } }
    static Circuit Board { get { return C<Circuit>("Board"); } }
    static MetaGame Meta { get { return MetaGame.Instance; } }
    /// <summary>
    /// Same key that Start seeds; it holds the furthest level index.
    /// </summary>
    static int Saved { get { return PlayerPrefs.GetInt("Furthest Level Index"); } }

    /// <summary>From the main menu: Continue, then answers the ready message.</summary>
    static void Continue()
    {
        // Continue loads the level during the 2 s wait; Ok then answers the ready message and
        // starts it.
        Click(Menu + "Continue", 2f);
        Click(Ok, 1f);
    }

    static void Cut()
    {
        // Clicks the middle LiveWire found; a scene with none would throw on the index here.
        var segments = Object.FindObjectsOfType<LiveWire>();
        Click(segments[segments.Length / 2].gameObject, 2f);
    }

    [Theory]
    [InlineData(0, "New Game", false)]
    [InlineData(2, "Continue", true)]
    public void F1_StartShowsTheMainMenuByProgress(int furthest, string art, bool canContinue)
    {
        Start(furthest);
        Assert.True(Shown("MainUI/MainMenu") && Shown("MainUI/MainMenu/Menu"));
        Assert.Equal("MainMenuMusic", Music.clip.name);
        Assert.True(Music.isPlaying);
        // The NewGame button's art follows progress: New Game art with nothing saved, Continue art
        // once a furthest level is saved.
        Assert.Equal(art, C<Image>(Menu + "NewGame").sprite.name);
        Assert.Equal(canContinue, C<Button>(Menu + "Continue").IsInteractable());
    }

    [Fact]
    public void F2_NewGameClearsAttemptsAndPlaysTheFirstLevel()
    {
        Start(2);
        Continue();
        // Continuing with furthest 2 plays level index 2 and counts one attempt there.
        Assert.Equal(1, Meta.GetLevel(2).Attempts);
        Click("MainUI/LevelMenu/Pause");
        Click("MainUI/PauseMenu/MainMenu", 2f);
        Click(Menu + "NewGame", 2f);
        Assert.Equal("IntroToCurrents", Level);
        // NewGame clears the attempts on level 2 and counts one on level 0, the level it opens.
        Assert.Equal(0, Meta.GetLevel(2).Attempts);
        Assert.Equal(1, Meta.GetLevel(0).Attempts);
    }

    [Theory]
    [InlineData(3, "ClockBomb", false)]
    [InlineData(4, "MetaGame", true)]
    public void F3_ContinuePlaysTheFurthestLevelOrTheEndOfTheDemo(int furthest, string level, bool endOfDemo)
    {
        Start(furthest);
        Click(Menu + "Continue", 2f);
        // Furthest 4 is past the four listed levels, so Continue stays in MetaGame and shows the
        // end-of-demo panel.
        Assert.Equal(level, Level);
        Assert.Equal(endOfDemo, Shown("MainUI/EndOfDemo"));
    }

    [Fact]
    public void F4_LevelSelectionPagesAndPlays()
    {
        Start(1);
        Click(Menu + "LevelSelect", 1f);
        var grid = O("MainUI/LevelSelectMenu/Grid").transform;
        // Lists each grid button as name:label and reads the current children on every call, so it
        // follows page changes.
        string Buttons() { return string.Join(",", Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i)).Select(b => b.Find("Name").GetComponent<Text>().text + ":" + b.Find("Play/Label").GetComponent<Text>().text)); }
        // With furthest 1 the first page holds three levels: the passed one says Replay, the
        // furthest says Defuse, and later ones have an empty label.
        Assert.Equal("IntroToCurrents:Replay,BasicDetonatorBoardScript:Defuse,FirstBombWithAndGates:", Buttons());
        Assert.False(C<Button>("MainUI/LevelSelectMenu/Previous").interactable);
        Click("MainUI/LevelSelectMenu/Next");
        // The second page holds only the fourth level, and Next is disabled on the last page.
        Assert.Equal("ClockBomb:", Buttons());
        Assert.False(C<Button>("MainUI/LevelSelectMenu/Next").interactable);
        Click("MainUI/LevelSelectMenu/Previous");
        Assert.Equal(3, grid.childCount);
        // Child 1 on the first page is the second level, BasicDetonatorBoardScript.
        Click(grid.GetChild(1).Find("Play").gameObject, 2f);
        Assert.Equal("BasicDetonatorBoardScript", Level);
        Assert.False(Shown("MainUI/LevelSelectMenu"));
    }

    [Fact]
    public void F5_PlayingALevelAsksReadyThenRunsItsScript()
    {
        Start();
        Click(Menu + "NewGame", 2f);
        // Before Ok the ready screen and the tutorial box are up and heartbeats are off, so the
        // level does not tick yet.
        Assert.True(Shown("MainUI/ReadyScreen") && Shown("MainUI/TutorialBox"));
        Assert.False(Shown("MainUI/MainMenu") || Shown("MainUI/Fader"));
        Assert.Equal("Defuse the bomb.", Text("MainUI/TutorialBox/Text"));
        Assert.Equal("Ready!", Text(Ok + "/Label"));
        Assert.False(Board.Heartbeats);
        Click(Ok, 1f);
        // Ok starts the level: heartbeats on, the level menu shown, the level's music playing and
        // one attempt counted.
        Assert.True(Shown("MainUI/LevelMenu") && Board.Heartbeats);
        Assert.False(Shown("MainUI/ReadyScreen"));
        Assert.Equal("IntroToCurrentsTrack", Music.clip.name);
        Assert.True(O("Board/Trace1/CurrentMesh").activeSelf);
        Assert.Equal(1, Meta.CurrentLevel.Attempts);
    }

    [Fact]
    public void F6_WinSavesProgressAndShowsTheWinScreen()
    {
        Start(1);
        Continue();
        // Furthest 1 continues into BasicDetonatorBoardScript, where GreenSwitch wins.
        Click("Board/GreenSwitch", 2f);
        // Winning level 1 saves 2, the next level's index.
        Assert.Equal(2, Saved);
        Assert.True(Shown("MainUI/WinScreen"));
        Assert.False(Shown("MainUI/LevelMenu"));
        Assert.Equal("Congratulations, you defused the bomb!", Text("MainUI/WinScreen/Message"));
        Assert.Equal("WinMusic", Music.clip.name);
    }

    [Fact]
    public void F6_WinningAReplayedLevelKeepsTheFurthestLevel()
    {
        Start(3);
        Click(Menu + "LevelSelect", 1f);
        // Replays level 1 from the grid while level 3 is the furthest.
        Click(O("MainUI/LevelSelectMenu/Grid").transform.GetChild(1).Find("Play").gameObject, 2f);
        Click(Ok, 1f);
        Click("Board/GreenSwitch", 2f);
        Assert.True(Shown("MainUI/WinScreen"));
        // Winning an earlier level keeps saved progress at 3 rather than setting it to 2.
        Assert.Equal(3, Saved);
        Assert.Equal(3, Meta.FurthestLevelIndex);
    }

    [Fact]
    public void F6_LossShowsTheDefeatThenCurrentAndFades()
    {
        Start(1);
        Continue();
        // F8 hides the current first, so the last assert can see the lose screen turn it back on.
        Key(KeyCode.F8);
        Assert.False(O("Board/Trace/CurrentMesh").activeSelf);
        // The RedSwitch loses; the 0.6 s wait ends before the lose screen starts to fade.
        Click("Board/RedSwitch", 0.6f);
        Assert.True(Shown("MainUI/LoseScreen"));
        // Fade is still false right after losing and is true 1.5 s later.
        Assert.False(C<Animator>("MainUI/LoseScreen").GetBool("Fade"));
        Assert.Equal("Sorry, you did not defuse the bomb...", Text("MainUI/LoseScreen/Message"));
        Assert.True(C<AudioSource>("MainUI/LoseScreen").isPlaying);
        // Losing switches back to menu music and leaves saved progress at 1.
        Assert.Equal("MainMenuMusic", Music.clip.name);
        Assert.Equal(1, Saved);
        Host.Wait(1.5f);
        Assert.True(C<Animator>("MainUI/LoseScreen").GetBool("Fade"));
        Assert.True(C<Trace>("Board/Trace").ShowCurrent);
    }

    [Fact]
    public void F7_ReplayThenNextLevelToTheEndOfTheDemo()
    {
        Start(3);
        Continue();
        // ClockBomb, at furthest 3, is won by cutting a wire.
        Cut();
        Click("MainUI/WinScreen/Replay", 2f);
        // Replay reloads the level: a second attempt, the wire whole again and the win screen
        // hidden.
        Assert.Equal(2, Meta.CurrentLevel.Attempts);
        Assert.False(C<Wire>("Board/RedWire").IsCut);
        Assert.False(Shown("MainUI/WinScreen"));
        Click(Ok, 1f);
        Cut();
        // NextLevel after the last level shows end of demo with only MetaGame loaded and saves 4.
        Click("MainUI/WinScreen/NextLevel", 2f);
        Assert.True(Shown("MainUI/EndOfDemo"));
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.Equal(4, Saved);
    }

    [Fact]
    public void F8_PauseStopsEveryCircuitAndResumeRestartsIt()
    {
        Start(1);
        Continue();
        // Escape during a level opens the pause menu.
        Key(KeyCode.Escape, 1f);
        Assert.True(Shown("MainUI/PauseMenu") && Meta.IsPaused);
        int seconds = C<DetonationBox>("Board/DetonationBox").Seconds;
        Host.Wait(2f);
        // The detonation countdown does not move while paused.
        Assert.Equal(seconds, C<DetonationBox>("Board/DetonationBox").Seconds);
        Click("MainUI/PauseMenu/Resume", 2f);
        Assert.False(Shown("MainUI/PauseMenu") || Meta.IsPaused);
        Assert.True(Board.Heartbeats);
        // After Resume the countdown has gone down again.
        Assert.True(C<DetonationBox>("Board/DetonationBox").Seconds < seconds);
        Click("MainUI/LevelMenu/Pause");
        Assert.False(Board.Heartbeats);
        // Escape while paused resumes, just as the Resume button does.
        Key(KeyCode.Escape, 0.5f);
        Assert.True(Board.Heartbeats);
    }

    [Fact]
    public void F9_BackToTheMainMenuOrLevelSelection()
    {
        Start(1);
        Continue();
        Click("MainUI/LevelMenu/Pause");
        Click("MainUI/PauseMenu/LevelSelect", 1f);
        Assert.True(Shown("MainUI/LevelSelectMenu"));
        Assert.False(Shown("MainUI/PauseMenu"));
        Click("MainUI/LevelSelectMenu/MainMenu", 2f);
        Assert.True(Shown("MainUI/MainMenu") && Shown("MainUI/Background"));
        Assert.False(Shown("MainUI/LevelSelectMenu") || Shown("MainUI/LevelMenu"));
        // Going back to the main menu unloads the level scene, and its Board with it.
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.Null(O("Board"));
    }

    [Fact]
    public void F10_QuitAsksFirst()
    {
        Start();
        // Escape on the main menu asks before quitting.
        Key(KeyCode.Escape);
        Assert.True(Shown("MainUI/MessageBox"));
        Assert.Equal("Quit Game?", Text("MainUI/MessageBox/Text"));
        Assert.Equal("WarningIcon", C<Image>("MainUI/MessageBox/Icon").sprite.name);
        Assert.Equal("Quit", Text("MainUI/MessageBox/Ok/Label"));
        Click("MainUI/MessageBox/Cancel");
        // Cancel hides the box without any quit request; Exit then shows the same box, and Ok
        // requests the quit.
        Assert.False(Shown("MainUI/MessageBox") || Host.QuitRequested);
        Click(Menu + "Exit");
        Click("MainUI/MessageBox/Ok");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void F11_OptionsAndCreditsAreNotImplementedLinksOpenAPage()
    {
        Start();
        foreach (var button in new[] { "Options", "Credits" })
        {
            Click(Menu + button);
            Assert.Equal("Sorry, this hasn't been implemented yet.", Text("MainUI/MessageBox/Text"));
            Assert.Equal("ErrorIcon", C<Image>("MainUI/MessageBox/Icon").sprite.name);
            Click("MainUI/MessageBox/Ok");
            Assert.False(Shown("MainUI/MessageBox"));
        }
        Click(Menu + "Greenlight");
        Click("MainUI/EndOfDemo/Website/Visit");
        // Greenlight and the end-of-demo Visit button open the same page, so it is counted twice.
        Assert.Equal(2, Host.OpenedUrls.Count(u => u == "http://game.example/"));
    }

    [Fact]
    public void F12_FastForwardRunsTenTimesAsFast()
    {
        Start(1);
        Continue();
        var box = C<DetonationBox>("Board/DetonationBox");
        // The short wait makes the counts start right after the toggle.
        Click("MainUI/LevelMenu/FastForward", 0.02f);
        int seconds = box.Seconds;
        int ticks = Board.TickCount;
        Host.Wait(1f);
        Assert.True(Board.FastForward);
        // In fast forward the countdown drops about 10 seconds and the board ticks about 100 times
        // in one real second; at normal speed the countdown falls 1 to 2 seconds.
        Assert.InRange(seconds - box.Seconds, 9, 11);
        Assert.InRange(Board.TickCount - ticks, 99, 101);
        Click("MainUI/LevelMenu/FastForward", 0.02f);
        seconds = box.Seconds;
        Host.Wait(1f);
        Assert.False(Board.FastForward);
        Assert.InRange(seconds - box.Seconds, 1, 2);
    }

    [Fact]
    public void F13_Keys()
    {
        Start(2);
        // Alpha2 hides the main menu and Alpha1 brings it back.
        Key(KeyCode.Alpha2, 1f);
        Assert.False(Shown("MainUI/MainMenu"));
        Key(KeyCode.Alpha1, 1f);
        Assert.True(Shown("MainUI/MainMenu"));
        Key(KeyCode.F9);
        Key(KeyCode.F10);
        Key(KeyCode.F11);
        var rig = C<Animator>("CameraRig");
        // F9, F10 and F11 each set their camera pan trigger once, as counted by TriggerSetCount.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "Pan1", "Pan2", "Pan3" }.Select(rig.TriggerSetCount));
        Key(KeyCode.F12);
        // Capture mode makes Continue skip the tutorial box, and the board starts ticking at once.
        Assert.True(Meta.CaptureMode);
        Click(Menu + "Continue", 2f);
        Assert.False(Shown("MainUI/TutorialBox"));
        Assert.True(Board.Heartbeats);
        Key(KeyCode.F8);
        Assert.False(Meta.ShowCurrent || C<Trace>("Board/Trace").ShowCurrent);
        // F3 and F2 load the levels at indices 3 and 2 directly.
        Key(KeyCode.F3, 2f);
        Assert.Equal("ClockBomb", Level);
        Key(KeyCode.F2, 2f);
        Assert.Equal("FirstBombWithAndGates", Level);
    }

    [Fact]
    public void F14_ALevelOpenedDirectlyLoadsMetaGameAndRunsItsScript()
    {
        Scenes.RegisterAll();
        Host.OpenScene("ClockBomb");
        Host.Wait(1f);
        // A level opened on its own brings MetaGame in after it, turns on testing mode, skips the
        // menus and starts the board.
        Assert.Equal(new[] { "ClockBomb", "MetaGame" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
        Assert.True(Meta.IsTesting);
        Assert.False(Shown("MainUI/MainMenu") || Shown("MainUI/Background"));
        Assert.True(Board.Heartbeats);
        Cut();
        // Cut's 2 s wait is enough for the win screen to show.
        Assert.True(Shown("MainUI/WinScreen"));
    }

    [Fact]
    public void F15_RegistrationForm()
    {
        Start();
        const string form = "Registration/EnrollmentForm/";
        // Male and Female exclude each other, so turning one on turns the other off.
        Click(form + "Male", 0.1f);
        Assert.False(C<Toggle>(form + "Female").isOn);
        Click(form + "Female", 0.1f);
        Assert.False(C<Toggle>(form + "Male").isOn);
        Click(form + "Male", 0.1f);
        C<InputField>(form + "FirstName").text = "Ada";
        C<InputField>(form + "LastName").text = "Byron";
        C<InputField>(form + "NextOfKin").text = "Anne";
        // Clicking the filled form shows the sign button and disables the form's collider.
        Click("Registration/EnrollmentForm", 0.1f);
        Assert.True(O(form + "SignAndTurnIn").activeSelf);
        Assert.False(C<BoxCollider>("Registration/EnrollmentForm").enabled);
        int signed = 0;
        // Replaces OnFormSigned so the test can count the call.
        C<Registration>("Registration").OnFormSigned = () => signed++;
        Click(form + "SignAndTurnIn", 0.1f);
        Assert.Equal(1, signed);
        // Signing copies the three fields and the chosen gender into MetaGame.
        Assert.Equal(("Ada", "Byron", "Anne", MetaGame.Gender.Male), (Meta.PlayerFirstName, Meta.PlayerLastName, Meta.PlayerNextOfKin, Meta.PlayerGender));
        Assert.False(O(form + "SignAndTurnIn").activeSelf);
        // After signing the button hides and the form's collider is enabled again.
        Assert.True(C<BoxCollider>("Registration/EnrollmentForm").enabled);
    }

    [Fact]
    public void F16_DialogBoxSaysForItsWordsOrUntilSkipped()
    {
        Start();
        var lady = MainUI.Instance.HRLady;
        // Location Right moves the box under DialogRight.
        lady.Say("one two three four five six seven eight nine ten", true, null, MainUI.DialogBoxLocation.Right);
        Assert.Same(O("MainUI/DialogRight").transform, lady.transform.parent);
        Host.Wait(0.3f);
        Assert.Equal(1f, lady.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("one two three four five six seven eight nine ten", Text("MainUI/DialogRight/HRLady/Text"));
        // This ten-word line is still shown at 3.9 s and gone by 4.6 s.
        Host.Wait(3.6f);
        Assert.True(lady.gameObject.activeSelf);
        Host.Wait(0.7f);
        Assert.False(lady.gameObject.activeSelf);
        // With false as the second argument the box is still up after 2.5 s; Space then starts the
        // close, which ends within a second.
        lady.Say("Hi.", false);
        Host.Wait(2.5f);
        Key(KeyCode.Space);
        Assert.True(lady.gameObject.activeSelf);
        Host.Wait(1f);
        Assert.False(lady.gameObject.activeSelf);
        lady.Say("Hi.");
        Host.Wait(0.5f);
        // With no location given the box sits under DialogLeft; Skip closes it within 0.3 s.
        Click("MainUI/DialogLeft/HRLady/Skip", 0.3f);
        Assert.False(lady.gameObject.activeSelf);
        lady.Say("Hi.");
        Host.Wait(0.5f);
        // Space skips as well.
        Key(KeyCode.Space, 0.3f);
        Assert.False(lady.gameObject.activeSelf);
        bool close = false;
        // With a close predicate, Space does not close the box; it closes within 0.3 s once the
        // predicate returns true, well before the 10 s.
        lady.Say("Hi.", false, 10f, MainUI.DialogBoxLocation.Center, () => close);
        Host.Wait(1f);
        Key(KeyCode.Space, 0.3f);
        Assert.True(lady.gameObject.activeSelf);
        close = true;
        Host.Wait(0.3f);
        Assert.False(lady.gameObject.activeSelf);
    }

    [Fact]
    public void F17_TutorialBoxesAtTheirMarkersThenMessageBoxActionsAfterClosing()
    {
        Start();
        Click(Menu + "NewGame", 2f);
        Click(Ok, 1f);
        // The tutorial box moves to the welcome marker's position.
        Assert.Equal(O("LevelUI/WelcomeMarker").transform.position, O("MainUI/TutorialBox").transform.position);
        Assert.Equal(new Color(0f, 0f, 0f, 0.5f), C<Image>("MainUI/TutorialBox/Shadow").color);
        // Five Oks step through the messages until the buzzer and switch highlight squares show.
        for (int i = 0; i < 5; i++)
            Click(Ok);
        Assert.True(Shown("LevelUI/BuzzerSquare") && Shown("LevelUI/SwitchSquare"));
        Click(Ok);
        Click("Board/Switch", 1f);
        Assert.Equal("Great! The current now flows to the BUZZER, as you can painfully hear!", Text("MainUI/TutorialBox/Text"));
        Click(Ok);
        Click(Ok);
        // The second switch click ends the tutorial level and goes straight to the next one with
        // no win screen, leaving saved progress at 1.
        Click("Board/Switch", 1.5f);
        Assert.Equal("BasicDetonatorBoardScript", Level);
        Assert.False(Shown("MainUI/WinScreen"));
        Assert.Equal(1, Saved);

        string done = null;
        // Cancel runs the no action and Ok the yes action.
        MainUI.Instance.MessageBox.ShowModal(MessageBox.MessageType.Info, "Sure?", "Yes", () => done = "yes", "No", () => done = "no");
        Assert.Equal("InfoIcon", C<Image>("MainUI/MessageBox/Icon").sprite.name);
        Assert.Equal(("Yes", "No"), (Text("MainUI/MessageBox/Ok/Label"), Text("MainUI/MessageBox/Cancel/Label")));
        Host.Click(O("MainUI/MessageBox/Cancel"));
        // At 0.06 s the box is hidden but the action has not run yet; it runs by 0.16 s, so
        // actions fire only after closing.
        Host.Wait(0.06f);
        Assert.False(Shown("MainUI/MessageBox"));
        Assert.Null(done);
        Host.Wait(0.1f);
        Assert.Equal("no", done);
    }
}
