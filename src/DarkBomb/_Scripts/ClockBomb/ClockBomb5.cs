/*
 * Runs a level won by a pattern of four switches, polled each frame until the pattern holds or the
 * detonator fires.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb5 : GameScriptBehaviour {
    public Circuit Board;
    public Detonator Detonator;

    public Switch Sw1;
    public Switch Sw2;
    public Switch Sw3;
    public Switch Sw4;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    /// <summary>
    /// Sw1 must be off and Sw2 to Sw4 on; any other of the 16 combinations leaves the bomb live.
    /// </summary>
    private bool Defused {
        get {
            return !Sw1.State && Sw2.State && Sw3.State && Sw4.State;
        }
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        while(!Defused && !Detonator.Detonated) {
            yield return null;
        }

        if(Detonator.Detonated) {
            winLoseCallback(WinLoseState.Lose);
        } else {
            winLoseCallback(WinLoseState.Win);
        }
    }
}
