/*
 * Central holder for the game's UI: it references the menus, screens and dialogs and offers show
 * and hide calls for them. Most transitions are coroutines that set an Animator's Visible flag,
 * then wait a fixed time. The public wrappers return the started Coroutine, so callers can yield
 * on it while the transition plays. The main menu is revealed in stages and picks New Game or
 * Continue art from the furthest level reached. Dialog boxes are placed by reparenting them under
 * anchor transforms, and ready messages and tutorials go to the tutorial box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI : MonoBehaviourSingleton<MainUI> {
    /// <summary>
    /// Anchor spots for dialog boxes; SetRectTransformToLocation maps each value to one of the
    /// three location transforms below.
    /// </summary>
    public enum DialogBoxLocation {
        Left,
        Right,
        Center
    }

    [Header("Main Menu Animators")]
    [SerializeField]
    private Animator _MainMenuAnimator;
    [SerializeField]
    private Animator _FaderAnimator;
    [SerializeField]
    private Animator _BackgroundAnimator;
    [SerializeField]
    private Animator _MainLogoAnimator;
    [SerializeField]
    private Animator _GradientAnimator;
    [SerializeField]
    private Animator _MenuGroupAnimator;
    [SerializeField]
    private Animator _CopyrightAnimator;
    [SerializeField]
    private Animator _EndOfDemoAnimator;
    [Header("Main Menu Buttons")]
    [SerializeField]
    private Animator _NewGameAnimator;
    [SerializeField]
    private Animator _ContinueAnimator;
    [SerializeField]
    private Animator _ExitAnimator;
    [SerializeField]
    private Animator _OptionsAnimator;
    [SerializeField]
    private Animator _CreditsAnimator;
    [Header("Level Select Buttons")]
    [SerializeField]
    private RectTransform _LevelSelectButtonsRoot;
    [Header("Dialogs")]
    [SerializeField]
    private DialogBox _HRLadyDialogBox;
    [SerializeField]
    private DialogBox _TeacherDialogBox;
    [SerializeField]
    private DialogBox _FBIGuyDialogBox;
    [SerializeField]
    private RectTransform _LeftDialogBoxLoc;
    [SerializeField]
    private RectTransform _RightDialogBoxLoc;
    [SerializeField]
    private RectTransform _CenterDialogBoxLoc;
    [Header("Message Boxes")]
    [SerializeField]
    private MessageBox _MessageBox;
    [SerializeField]
    private TutorialBox _TutorialBox;
    [Header("Win/Lose Screen")]
    [SerializeField]
    private WinScreen _WinScreen;
    [SerializeField]
    private LoseScreen _LoseScreen;
    [Header("Ready Screen")]
    [SerializeField]
    private ReadyScreen _ReadyScreen;
    [Header("Pause Menu")]
    [SerializeField]
    private PauseMenu _PauseMenu;
    [Header("Level Selection Menu")]
    [SerializeField]
    private LevelSelectMenu _LevelSelectMenu;
    [Header("Level Menu")]
    [SerializeField]
    private LevelMenu _LevelMenu;

    /// <summary>
    /// New Game button images; MainMenuAppearCr swaps their sprites between the New Game and
    /// Continue pairs below.
    /// </summary>
    [SerializeField]
    private Image _NewGameShadowImage;
    [SerializeField]
    private Image _NewGameImage;
    /// <summary>
    /// Marker the tutorial box is pointed at by ShowReadyMessage.
    /// </summary>
    [SerializeField]
    private RectTransform _ReadyMessageBox;
    [SerializeField]
    private Sprite _NewGameShadowSprite;
    [SerializeField]
    private Sprite _NewGameSprite;
    [SerializeField]
    private Sprite _ContinueShadowSprite;
    [SerializeField]
    private Sprite _ContinueSprite;

    public DialogBox HRLady { get { return _HRLadyDialogBox; } }
    public DialogBox Teacher { get { return _TeacherDialogBox; } }
    public DialogBox FBIGuyDialogBox { get { return _FBIGuyDialogBox; } }
    public MessageBox MessageBox { get { return _MessageBox; } }
    public TutorialBox TutorialBox { get { return _TutorialBox; } }
    /// <summary>
    /// Reports the last requested state, not the animation's progress. It is true from the start of
    /// MainMenuAppear until the last step of MainMenuDisappear, 0.75 s after that call.
    /// </summary>
    public bool MainMenuActive { get { return _MainMenuAnimator.GetBool("Visible"); } }

    void Start() {
    }

    void Update() {
        // Keys 1 and 2 bring the main menu in and out on any frame this object updates.
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            MainMenuAppear();
        } else if (Input.GetKeyDown(KeyCode.Alpha2)) {
            MainMenuDisappear();
        }
    }

    /// <summary>
    /// Each wrapper starts its coroutine on this MonoBehaviour and returns it. A caller can yield
    /// return the result to wait out that step's fixed delay.
    /// </summary>
    public Coroutine MainMenuAppear() {
        return StartCoroutine(MainMenuAppearCr());
    }

    public Coroutine MainMenuDisappear() {
        return StartCoroutine(MainMenuDisappearCr());
    }

    public Coroutine PauseMenuAppear() {
        return StartCoroutine(PauseMenuAppearCr());
    }

    public Coroutine PauseMenuDisappear() {
        return StartCoroutine(PauseMenuDisappearCr());
    }

    public Coroutine LevelSelectMenuAppear() {
        return StartCoroutine(LevelSelectMenuAppearCr());
    }

    public Coroutine LevelSelectMenuDisappear() {
        return StartCoroutine(LevelSelectMenuDisappearCr());
    }

    public Coroutine LevelMenuAppear() {
        return StartCoroutine(LevelMenuAppearCr());
    }

    public Coroutine LevelMenuDisappear() {
        return StartCoroutine(LevelMenuDisappearCr());
    }

    public Coroutine BackgroundAppear() {
        return StartCoroutine(MainMenuBackgroundAppearCr());
    }

    public Coroutine BackgroundDisappear() {
        return StartCoroutine(MainMenuBackgroundDisappearCr());
    }

    public Coroutine FaderAppear() {
        return StartCoroutine(FaderAppearCr());
    }

    public Coroutine FaderDisappear() {
        return StartCoroutine(FaderDisappearCr());
    }

    public Coroutine EndOfDemoAppear() {
        return StartCoroutine(EndOfDemoAppearCr());
    }

    public Coroutine EndOfDemoDisappear() {
        return StartCoroutine(EndOfDemoDisappearCr());
    }

    public Coroutine CurrentBackgroundDisappear() {
        return StartCoroutine(CurrentBackgroundDisappearCr());
    }

    /// <summary>
    /// The ready, win and lose screens switch directly, with no wait coroutine to yield on.
    /// </summary>
    public void ShowReadyScreen() {
        _ReadyScreen.Show();
    }

    public void HideReadyScreen() {
        _ReadyScreen.Hide();
    }

    public void ShowWinScreen(string congratulationMessage) {
        _WinScreen.Show(congratulationMessage);
    }

    public void HideWinScreen() {
        _WinScreen.Hide();
    }

    public void ShowLoseScreen(string sorryMessage) {
        _LoseScreen.Show(sorryMessage);
    }

    public void HideLoseScreen() {
        _LoseScreen.Hide();
    }

    public void FadeOutLostScreen() {
        _LoseScreen.FadeOut();
    }

    /// <summary>
    /// Returns a Coroutine that lasts 0.5 s while the New Game animator's second layer is weighted
    /// in.
    /// </summary>
    public Coroutine AcknowledgeNewGame() {
        return StartCoroutine(AcknowledgeNewGameCr());
    }

    private IEnumerator MainMenuAppearCr() {
        _MainMenuAnimator.SetBool("Visible", true);
        _MainLogoAnimator.SetBool("Visible", true);
        yield return new WaitForSeconds(0.25f);

        _GradientAnimator.SetBool("Visible", true);
        _CopyrightAnimator.SetBool("Visible", true);
        yield return new WaitForSeconds(0.4f);

        // A furthest level index of 0 shows New Game art and disables Continue; any other value
        // shows Continue art and enables it. The sprites are set before the button group becomes
        // visible.
        if (MetaGame.Instance.FurthestLevelIndex == 0) {
            _NewGameShadowImage.sprite = _NewGameShadowSprite;
            _NewGameImage.sprite = _NewGameSprite;
            _ContinueAnimator.GetComponent<Button>().interactable = false;
        } else {
            _NewGameShadowImage.sprite = _ContinueShadowSprite;
            _NewGameImage.sprite = _ContinueSprite;
            _ContinueAnimator.GetComponent<Button>().interactable = true;
        }

        _MenuGroupAnimator.SetBool("Visible", true);
    }

    private IEnumerator MainMenuDisappearCr() {
        _MenuGroupAnimator.SetBool("Visible", false);
        _CopyrightAnimator.SetBool("Visible", false);
        yield return new WaitForSeconds(0.25f);

        _GradientAnimator.SetBool("Visible", false);
        yield return new WaitForSeconds(0.25f);

        _MainLogoAnimator.SetBool("Visible", false);
        yield return new WaitForSeconds(0.25f);

        _MainMenuAnimator.SetBool("Visible", false);
    }

    /// <summary>
    /// The wait only holds a yielding caller for 0.5 s; it does not track when the pause animation
    /// actually ends.
    /// </summary>
    private IEnumerator PauseMenuAppearCr() {
        _PauseMenu.Show();
        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator PauseMenuDisappearCr() {
        _PauseMenu.Hide();
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator LevelMenuAppearCr() {
        _LevelMenu.Show();
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator LevelMenuDisappearCr() {
        _LevelMenu.Hide();
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator FaderAppearCr() {
        _FaderAnimator.SetBool("Visible", true);
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator FaderDisappearCr() {
        _FaderAnimator.SetBool("Visible", false);
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator EndOfDemoAppearCr() {
        _EndOfDemoAnimator.SetBool("Visible", true);
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator EndOfDemoDisappearCr() {
        _EndOfDemoAnimator.SetBool("Visible", false);
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator MainMenuBackgroundDisappearCr() {
        _BackgroundAnimator.SetBool("Visible", false);
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator MainMenuBackgroundAppearCr() {
        _BackgroundAnimator.SetBool("Visible", true);
        yield return new WaitForSeconds(0.25f);
    }

    /// <summary>
    /// Clears the fader and the background in the same frame, where FaderDisappear and
    /// BackgroundDisappear each clear only one.
    /// </summary>
    private IEnumerator CurrentBackgroundDisappearCr() {
        _FaderAnimator.SetBool("Visible", false);
        _BackgroundAnimator.SetBool("Visible", false);
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator AcknowledgeNewGameCr() {
        // Gives animator layer 1 full weight for 0.5 s, then zero, so that layer's animation shows
        // only briefly.
        _NewGameAnimator.SetLayerWeight(1, 1.0f);
        yield return new WaitForSeconds(0.5f);
        _NewGameAnimator.SetLayerWeight(1, 0.0f);
    }

    private IEnumerator LevelSelectMenuAppearCr() {
        _LevelSelectMenu.Show();
        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator LevelSelectMenuDisappearCr() {
        _LevelSelectMenu.Hide();
        yield return new WaitForSeconds(0.25f);
    }

    /// <summary>
    /// Passing false to SetParent keeps the box's local position and size, so it lands relative to
    /// the chosen anchor. Any value outside the three cases leaves the parent unchanged.
    /// </summary>
    public void SetRectTransformToLocation(RectTransform dialogBox, DialogBoxLocation loc) {
        switch (loc) {
            case DialogBoxLocation.Left: dialogBox.SetParent(_LeftDialogBoxLoc, false); break;
            case DialogBoxLocation.Right: dialogBox.SetParent(_RightDialogBoxLoc, false); break;
            case DialogBoxLocation.Center: dialogBox.SetParent(_CenterDialogBoxLoc, false); break;
        }
    }

    public Coroutine ShowReadyMessage(string text) {
        // Reuses the tutorial box's modal flow, aimed at the ready message marker, with a fixed
        // Ready! button label.
        return TutorialBox.ShowModal(_ReadyMessageBox, text, "Ready!");
    }

    /// <summary>
    /// By default the button reads Next &gt;&gt;, with no callback and no colour override. All
    /// arguments pass straight to TutorialBox.ShowModal, and its Coroutine is returned.
    /// </summary>
    public Coroutine ShowTutorial(RectTransform marker, string text, string okText = "Next >>", Action okAction = null, Color? colorOverride = null) {
        return TutorialBox.ShowModal(marker, text, okText, okAction, colorOverride);
    }
}
