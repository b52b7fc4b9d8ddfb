/*
 * Turns heartbeats on, hands the callback to the detonation box's wait, and turns heartbeats off
 * again once that wait has finished.
 */
using System;
using System.Collections;
using UnityEngine;

public class BasicDetonatorBoardScript : GameScriptBehaviour {
    public Circuit Board;
    public DetonationBox DetonationBox;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        yield return DetonationBox.WaitUntilDisarmedOrDetonated(winLoseCallback);
        // Runs only after the yielded wait ends.
        Board.Heartbeats = false;
    }
}
