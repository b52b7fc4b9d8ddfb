/*
 * Runs a level won by cutting the first two wires while leaving the third, checked each frame
 * against the detonator.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb6 : GameScriptBehaviour {
    public Circuit Board;
    public Detonator Detonator;

    public Wire Wire1;
    public Wire Wire2;
    public Wire Wire3;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private bool Defused {
        get {
            return Wire1.IsCut && Wire2.IsCut && !Wire3.IsCut;
        }
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        while(!Defused && !Detonator.Detonated) {
            yield return null;
        }

        // Detonation is tested before Defused, so if both hold in one frame the player loses.
        if(Detonator.Detonated) {
            winLoseCallback(WinLoseState.Lose);
        } else {
            winLoseCallback(WinLoseState.Win);
        }
    }
}
