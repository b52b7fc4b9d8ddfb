/*
 * Runs a level that polls each frame until the timer's output turns on, which wins, or the
 * detonator fires, which loses.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb2 : GameScriptBehaviour {
    public Circuit Board;
    public Detonator Detonator;
    public Timer Timer;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        while(!Timer.OutputState && !Detonator.Detonated) {
            yield return null;
        }

        // If both happen in the same frame, the detonation takes priority and the result is Lose.
        if(Detonator.Detonated) {
            winLoseCallback(WinLoseState.Lose);
        } else {
            winLoseCallback(WinLoseState.Win);
        }
    }
}
