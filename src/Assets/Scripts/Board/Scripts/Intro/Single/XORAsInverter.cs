/*
 * Runs a tutorial on using an XOR gate as an inverter. It shows current on every trace, starts the
 * circuit ticking, and steps through modal messages while highlighting the power, input and output
 * pins in turn. After asking the player to flip the switch, it checks each frame and waits until
 * the switch reads off. It then pauses a second, explains the result and reports a win. In capture
 * mode no modal runs and no result is ever reported.
 */
using System.Collections;

using UnityEngine;

public class XORAsInverter : GameScriptBehaviour
{
    public Circuit Board;

    public Switch   TheSwitch;

    public RectTransform ORMarker;
    public TutorialSquare PowerPinBox;
    public TutorialSquare PowerBox;
    public TutorialSquare InputPinBox;
    public TutorialSquare OutputPinBox;

    public Trace[] Traces;
    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback)
    {
        // Current is shown here regardless of the player's ShowCurrent setting, and nothing hides
        // it again.
        Traces.ForEach(t => t.ShowCurrent = true);

        Board.Heartbeats = true; // If bombs aren't ticking, it's not a bomb.


        if(!MetaGame.Instance.CaptureMode)
        {
            yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Most of the time, the XOR gate is used as a simple INVERTER.", "Next >>");

            PowerPinBox.Show();
            PowerBox.Show();

            yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "This is done by connecting one input pin of the XOR gate to the battery...", "Next >>");

            PowerPinBox.Hide();
            PowerBox.Hide();

            InputPinBox.Show();
            OutputPinBox.Show();

            yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "... which causes the output to always be the opposite of the remaining input.", "Next >>");

            InputPinBox.Hide();
            OutputPinBox.Hide();

            yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Try for yourself, flip the switch a few times", "Ok");

            PowerPinBox.Hide();
            PowerBox.Hide();

            while( TheSwitch.State == true ) yield return null;

            // Reached once TheSwitch.State is false, which is at once if the switch is already
            // off.
            yield return new WaitForSeconds(1f);

            yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "When the switch is ON, the buzzer is OFF, and vice versa.", "Next >>");

            yield return MainUI.Instance.TutorialBox.ShowModal(ORMarker, "Being able to invert signals is very useful, you'll see. Click here when you are ready to continue", "Ok");

            winLoseCallback(WinLoseState.Win);
        }
    }
}
