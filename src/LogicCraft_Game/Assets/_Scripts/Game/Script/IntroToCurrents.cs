/*
 * Runs the opening tutorial on current, switches and the buzzer as a sequence of yielded modals
 * and tutorial squares, then makes the player turn the switch on and back off. Trace current is
 * forced visible while the text explains and hidden while the player acts, but only when the
 * global ShowCurrent setting is off. The script always ends in a win, with heartbeats switched off
 * first.
 */
using System;
using System.Collections;
using UnityEngine;

public class IntroToCurrents : GameScriptBehaviour {
    public Circuit Board;

    public Switch Switch;
    public Trace[] Traces;    
    public TutorialSquare BatterySquare;
    public TutorialSquare SwitchSquare;
    public TutorialSquare BuzzerSquare;
    public RectTransform WelcomeMessageMarker;
    public RectTransform BottomMessageMarker;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;
        yield return MainUI.Instance.TutorialBox.ShowModal(WelcomeMessageMarker, "Welcome to the Academy! Let's jump right in and review the basic of electronics!", "Next >>");
        
        // Shown for the explanation only; this and the later toggles are skipped when ShowCurrent
        // is already on.
        if(!MetaGame.Instance.ShowCurrent) {
            Traces.ForEach( t => t.ShowCurrent = true);
        }

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker, "Electrical current flows from circuit to circuit, like water.", "Next >>");
        BatterySquare.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker, "BATTERIES are current sources, they will always supply current to connected components.", "Next >>");
        SwitchSquare.Show();
        // Each square is shown with the message that refers to it and hidden when the next one
        // takes over.
        BatterySquare.Hide();
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker, "SWITCHES can control the flow of current" , "Next >>");
        BuzzerSquare.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker, "This SWITCH is preventing the current from reaching the BUZZER");        
        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMessageMarker, "Try flipping the SWITCH to allow the current to flow to the BUZZER!" ,"Ok");

        if(!MetaGame.Instance.ShowCurrent) {
            Traces.ForEach( t => t.ShowCurrent = false);
        }

        SwitchSquare.Hide();
        BuzzerSquare.Hide();

        // Polled each frame until the player turns the switch on, followed by a half-second pause
        // before current is shown again.
        while(!Switch.State) {
            yield return null;            
        }
        yield return new WaitForSeconds(0.5f);

        if(!MetaGame.Instance.ShowCurrent) {
            Traces.ForEach( t => t.ShowCurrent = true);
        }

        yield return MainUI.Instance.TutorialBox.ShowModal(WelcomeMessageMarker, "Great! The current now flows to the BUZZER, as you can painfully hear!");
        yield return MainUI.Instance.TutorialBox.ShowModal(WelcomeMessageMarker, "Now turn the SWITCH off again so we can continue!", "Ok");

        if(!MetaGame.Instance.ShowCurrent) {
            Traces.ForEach( t => t.ShowCurrent = false);
        }

        // Waits until the switch reads off again, then pauses half a second before heartbeats stop
        // and the win is reported.
        while(Switch.State) {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        Board.Heartbeats = false;
        winLoseCallback(WinLoseState.Win);
    }
}
