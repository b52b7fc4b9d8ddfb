/*
 * Turns the board's heartbeats on, waits a single frame and ends; the callback is never called, so
 * no win or loss comes from here.
 */
using System;
using System.Collections;
using UnityEngine;

public class EdgeBomb1 : GameScriptBehaviour {
    public Circuit Board;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        yield return null;
    }
}
