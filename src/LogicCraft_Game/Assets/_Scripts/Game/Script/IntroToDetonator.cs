/*
 * Introduces the detonator: with current shown on every trace regardless of ShowCurrent, three
 * modals explain it, then the script waits for the detonator to fire and reports a win anyway.
 */
using System;
using System.Collections;
using UnityEngine;

public class IntroToDetonator : GameScriptBehaviour {
    public Circuit Board;

    public Detonator Detonator;
    public Trace[] Traces;
    public TutorialSquare Square;

    public RectTransform Marker;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;
        Traces.ForEach(t => t.ShowCurrent = true);
        Square.Show();

        yield return MainUI.Instance.TutorialBox.ShowModal(Marker ,"This is a simple DETONATOR!" ,"Next >>");
        yield return MainUI.Instance.TutorialBox.ShowModal(Marker, "When powered, it will send a spark down the line as soon as the detonate pin is activated.", "Next >>");        
        yield return MainUI.Instance.TutorialBox.ShowModal(Marker, "Let's wait for the TIMER to finish!", "Next >>"); 
        
        // The square is shown only during the three explanation modals.
        Square.Hide();

        // Detonation is the expected end here, not a failure: once it happens, a half-second pause
        // and one more modal come before Win.
        while(!Detonator.Detonated) {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        yield return MainUI.Instance.TutorialBox.ShowModal(Marker, "If this was a real bomb, we'd be dead. Let's try to avoid that!", "Ok");
        winLoseCallback(WinLoseState.Win);
    }
}
