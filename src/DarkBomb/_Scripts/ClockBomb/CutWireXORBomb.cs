/*
 * Runs a level that starts armed and ends when either the disarm pin or the detonate pin goes
 * high, while a separate coroutine keeps the wire uncuttable until a short dialog finishes.
 */
using System;
using System.Collections;
using UnityEngine;

public class CutWireXORBomb : GameScriptBehaviour {
    public Circuit Board;
    public Wire Wire;
    public Pin DisarmPin;
    public Pin DetonatePin;
    public ControlablePin DisarmedPin;
    public ControlablePin ArmedPin;
    public AudioClip DisarmClip;


    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        // The two status pins start as armed and are swapped only on a win.
        DisarmedPin.SetState(false);
        ArmedPin.SetState(true);

        // Not yielded, so the dialog runs alongside the pin polling below.
        StartCoroutine(CutWireAfterExplanation());

        while(!(DisarmPin.CurrentState || DetonatePin.CurrentState)) {
            yield return null;
        }

        if(DisarmPin.CurrentState) {
            GetComponent<AudioSource>().PlayOneShot(DisarmClip);
            DisarmedPin.SetState(true);
            ArmedPin.SetState(false);
        }

        // DisarmPin is read again here, so if both pins went high in the same frame the result is
        // Win.
        winLoseCallback(DisarmPin.CurrentState ? WinLoseState.Win : WinLoseState.Lose);
    }

    /// <summary>
    /// Keeps the wire uncuttable for 2 seconds plus the time taken by three yielded dialog lines.
    /// </summary>
    private IEnumerator CutWireAfterExplanation() {
        Wire.Cutable = false;
        yield return new WaitForSeconds(2f);
        yield return MainUI.Instance.FBIGuyDialogBox.Say("This is strange, there doesn't seem to be a way to DISARM this bomb...", true, null, MainUI.DialogBoxLocation.Right);
        yield return MainUI.Instance.FBIGuyDialogBox.Say("Wait, I think you can cut one of those wires!", true);
        yield return MainUI.Instance.FBIGuyDialogBox.Say("Be careful, cut the wrong wire and we're toast!", true);
        Wire.Cutable = true;
    }
}
