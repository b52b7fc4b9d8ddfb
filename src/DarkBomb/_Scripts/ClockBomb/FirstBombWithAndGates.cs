/*
 * Detonator here is a DetonationBox; the script turns heartbeats on and yields on its wait,
 * handing over the callback instead of calling it.
 */
using System;
using System.Collections;
using UnityEngine;

public class FirstBombWithAndGates : GameScriptBehaviour {
    public Circuit Board;
    public DetonationBox Detonator;
    

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        yield return Detonator.WaitUntilDisarmedOrDetonated(winLoseCallback);
    }
}
