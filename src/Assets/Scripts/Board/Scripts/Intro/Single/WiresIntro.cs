/*
 * Runs the wire tutorial as a coroutine. It hides trace current unless the player's ShowCurrent
 * setting is on, starts the circuit ticking, highlights the wire area and walks through modal
 * messages. It then waits each frame until every wire is cut and pauses a second. After that it
 * hides current again under the same setting and reports a win after the last message.
 */
using System.Collections;
using System.Linq;

using UnityEngine;

public class WiresIntro : GameScriptBehaviour
{
    public Circuit Board;

    public Wire[]    Wires;
    public TutorialSquare WireBox;

    public RectTransform BottomMarker;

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

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "Sometimes you'll see boards with WIRES!", "Next >>");

        WireBox.Show();

        // Current is turned on for every trace whatever the setting; only the hiding at the end
        // depends on it.
        Traces.ForEach(t => t.ShowCurrent = true);

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "WIRES work just like traces, they allow the current to flow from one component to another.", "Next >>");

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "However, small wires like these can be cut.", "Next >>");

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "Go ahead, turn all 4 LEDS off!", "Ok");

        while(Wires.Any(w => !w.IsCut)) yield return null;

        // Reached once no wire in Wires is still uncut; an empty array lets the script pass
        // straight through.
        yield return new WaitForSeconds(1f);

        if(!MetaGame.Instance.ShowCurrent)
            Traces.ForEach(t => t.ShowCurrent = false);

        yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "Excellent, but remember, just because you CAN cut a wire, doesn't mean you always should, especially because you can not un-cut a wire.", "Next >>");

        winLoseCallback(WinLoseState.Win);
    }
}
