/*
 * Runs a bomb level that is won by cutting RedWire and lost when the detonator fires, polling both
 * once per frame after the board's heartbeats start.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb : GameScriptBehaviour {
    public Circuit Board;
    public Detonator Detonator;

    public Wire RedWire;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        while(!Detonator.Detonated && !RedWire.IsCut) {
            yield return null;
        }

        // Checked first, so a detonation in the same frame as the cut counts as a loss.
        if(Detonator.Detonated) {
            winLoseCallback(WinLoseState.Lose);
        } else {
            winLoseCallback(WinLoseState.Win);
        }
    }
}
