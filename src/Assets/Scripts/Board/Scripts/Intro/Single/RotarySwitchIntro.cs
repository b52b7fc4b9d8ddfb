/*
 * Runs the rotary switch tutorial as a coroutine. It starts the circuit ticking and hides trace
 * current unless the player's ShowCurrent setting is on. It then steps through modal messages
 * while the switches are highlighted, and shows current only while the player experiments. The
 * script checks each frame and waits until the LED's output turns on, then praises the player and
 * reports a win. In capture mode no modal runs and no result is ever reported.
 */
using System.Collections;

using UnityEngine;

public class RotarySwitchIntro : GameScriptBehaviour
{
    public Circuit Board;

    public Led Led;
    public TutorialSquare[] RotarySwitches;

    public RectTransform BottomMarker;
    public RectTransform RotaryMarker;

    public Trace[] Traces;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback)
    {
        if(!MetaGame.Instance.ShowCurrent)
            Traces.ForEach(t => t.ShowCurrent = false);


        Board.Heartbeats = true; // If bombs aren't ticking, it's not a bomb.

        if(!MetaGame.Instance.CaptureMode){
            yield return MainUI.Instance.TutorialBox.ShowModal(RotaryMarker, "Let's check out another couple components!", "Next >>");

            RotarySwitches.ForEach(s => s.Show());
            yield return MainUI.Instance.TutorialBox.ShowModal(RotaryMarker, "These guys are ROTARY SWITCHES.", "Next >>");
            yield return MainUI.Instance.TutorialBox.ShowModal(RotaryMarker, "ROTARY SWITCHES allow you to select which path the current takes.", "Next >>");

            if(!MetaGame.Instance.ShowCurrent)
                Traces.ForEach(t => t.ShowCurrent = true);

            yield return MainUI.Instance.TutorialBox.ShowModal(RotaryMarker, "Try to turn on the DISPLAY!", "Next >>");

            RotarySwitches.ForEach(s => s.Hide());

            while(!Led.OutputState) yield return null;

            // Reached once the LED's output is on; the one-second pause comes before current is
            // hidden again.
            yield return new WaitForSeconds(1f);

            if(!MetaGame.Instance.ShowCurrent)
                Traces.ForEach(t => t.ShowCurrent = false);


            yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "You do indeed!", "Next >>");

            winLoseCallback(WinLoseState.Win);
        }
    }
}
