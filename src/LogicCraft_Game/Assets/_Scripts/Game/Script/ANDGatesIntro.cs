/*
 * Runs the first logic-gate tutorial as a chain of yielded tutorial modals, then waits for the
 * buzzer to sound, and always ends in a win. Current on the traces is shown only during the
 * hands-on part when the global ShowCurrent setting is off; when that setting is on, the traces
 * are left alone.
 */
using System;
using System.Collections;
using UnityEngine;

public class ANDGatesIntro : GameScriptBehaviour {
    public Circuit Board;

    public Buzzer Buzzer;
    public TutorialSquare ANDBox;

    public RectTransform BottomMarker;
    public RectTransform ANDMarker;    
    public Trace[] Traces;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        // With the global ShowCurrent off, current stays hidden while the gate is explained.
        if(!MetaGame.Instance.ShowCurrent) {
            Traces.ForEach( t => t.ShowCurrent = false);
        }

        Board.Heartbeats = true;
        yield return MainUI.Instance.TutorialBox.ShowModal(ANDMarker,"Alright, let's look at our first Logic Gate!" ,"Next >>");
        ANDBox.Show();

        yield return MainUI.Instance.TutorialBox.ShowModal(ANDMarker,"This red component here is an AND gate.");    
        yield return MainUI.Instance.TutorialBox.ShowModal(ANDMarker ,"The AND gate only lets current flow through if BOTH inputs have current flowing in.");    
        
        if(!MetaGame.Instance.ShowCurrent) {
            Traces.ForEach( t => t.ShowCurrent = true);
        }

        yield return MainUI.Instance.TutorialBox.ShowModal(ANDMarker,"Try for yourself!");       

        // Polled each frame; there is no lose path, so the script waits here until the buzzer
        // output is on.
        while(!Buzzer.OutputState) {
            yield return null;
        }
        yield return new WaitForSeconds(3f);

        if(!MetaGame.Instance.ShowCurrent) {
            Traces.ForEach( t => t.ShowCurrent = false);
        }

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker ,"Great, you're ready to do some work!");        
        winLoseCallback(WinLoseState.Win);
    }
}
