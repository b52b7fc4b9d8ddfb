/*
 * Base class for level scripts. Serialized fields supply overridable settings for the ready,
 * victory and defeat screens, and default ready and post-level sequences run as coroutines.
 * RunReadyScript shows the ready screen with a message, or only clears the background. Subclasses
 * implement RunScript and report through the win/lose callback, then RunPostScript plays the win
 * or loss sequence. Both sequences drive the MainUI and MetaGame singletons.
 */
using System.Collections;
using UnityEngine;
using System;

public abstract class GameScriptBehaviour : MonoBehaviour, IGameScript {
    [SerializeField] private bool _DisplayReadyScreen = true;
    [SerializeField] private string _ReadyMessage;
    [SerializeField] private bool _DisplayWinScreen;
    [SerializeField] private string _VictoryMessage;
    [SerializeField] private string _DefeatMessage;
    [SerializeField] private bool _KeepMusicFromPreviousLevel;
    [SerializeField] private AudioClip _LevelTrack;

    public virtual bool DisplayReadyScreen { get { return _DisplayReadyScreen; } }
    public virtual string ReadyMessage { get { return _ReadyMessage; } }
    public virtual bool DisplayWinScreen { get { return _DisplayWinScreen; } }
    public virtual string VictoryMessage { get { return _VictoryMessage; } set { _VictoryMessage = value; } }
    public virtual string DefeatMessage { get { return _DefeatMessage; } set { _DefeatMessage = value; } }
    public virtual bool KeepMusicFromPreviousLevel { get { return _KeepMusicFromPreviousLevel; } }
    public virtual AudioClip LevelTrack { get { return _LevelTrack; } }
    
    public virtual Coroutine RunReadyScript() {
        return StartCoroutine(ReadyScriptCr(ReadyMessage));
    }

    public IEnumerator ReadyScriptCr(string message) {
        if (DisplayReadyScreen) {
            MainUI.Instance.ShowReadyScreen();
            yield return new WaitForSeconds(0.25f); // Give the game screen a second to fade in before registering the click
            // The ready screen is shown before the background disappears and is hidden only after
            // the message coroutine has finished.
            yield return MainUI.Instance.CurrentBackgroundDisappear();
            // A null or empty message falls back to a fixed default; the victory and defeat
            // messages below work the same way.
            if (message == null || message.Length == 0) message = "Defuse the bomb.";
            yield return MainUI.Instance.ShowReadyMessage(message);
            MainUI.Instance.HideReadyScreen();
        } else {
            yield return MainUI.Instance.CurrentBackgroundDisappear();
        }
    }

    public abstract Coroutine RunScript(Action<WinLoseState> winLoseCallback);

    public virtual Coroutine RunPostScript(bool victory) {
        return StartCoroutine(PostScriptCr(victory));
    }

    public IEnumerator PostScriptCr(bool victory) {
        if (victory) {
            if (DisplayWinScreen) {
                MetaGame.Instance.SwitchToWinMusic();
                yield return new WaitForSeconds(1.0f); // So the disappearing backgrounds can be seen
                MainUI.Instance.LevelMenuDisappear();
                string message = VictoryMessage;
                if (message == null || message.Length == 0) message = "Congratulations, you defused the bomb!";
                MainUI.Instance.ShowWinScreen(message);
            } else MetaGame.Instance.PlayNextLevel();
        } else {
            MetaGame.Instance.SwitchToLossMusic();
            MainUI.Instance.LevelMenuDisappear();
            string message = DefeatMessage;
            if (message == null || message.Length == 0) message = "Sorry, you did not defuse the bomb...";
            MainUI.Instance.ShowLoseScreen(message);
            yield return new WaitForSeconds(1.5f);
            // When MetaGame's ShowCurrent is false, turns ShowCurrent on for every active Trace in
            // the scene before the lose screen fades.
            if (!MetaGame.Instance.ShowCurrent) UnityEngine.Object.FindObjectsOfType<Trace>().ForEach(t => t.ShowCurrent = true);
            MainUI.Instance.FadeOutLostScreen();
        }
    }
}
