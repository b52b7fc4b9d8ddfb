/*
 * Runs a level won by setting three rotary switches to one exact combination, polled every frame
 * against the detonator after the board's heartbeats start.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb3 : GameScriptBehaviour {
    public Circuit Board;
    public Detonator Detonator;

    public RotarySwitchIn InSwitch1;
    public RotarySwitchIn InSwitch2;
    public RotarySwitchOut OutSwitch;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    /// <summary>
    /// True only for input 1 on InSwitch1, input 0 on InSwitch2 and output 0 on OutSwitch; for
    /// example, inputs 1 and 1 leave it false.
    /// </summary>
    private bool Defused {
        get {
            return InSwitch1.SelectedInput == 1 && InSwitch2.SelectedInput == 0 && OutSwitch.SelectedOutput == 0;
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
