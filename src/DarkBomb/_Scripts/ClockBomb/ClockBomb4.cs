/*
 * Runs a level won when the output switch and three wires are in one exact state, checked each
 * frame until that happens or the detonator fires.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb4 : GameScriptBehaviour {
	public Circuit Board;
    public Detonator Detonator;

    public RotarySwitchOut OutSwitch;

    public Wire GreenWire;
    public Wire YellowWire;
    public Wire BlueWire;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    /// <summary>
    /// Needs output 1 selected, green and blue cut and yellow intact; while YellowWire reads as
    /// cut, this stays false whatever else is done.
    /// </summary>
    private bool Defused {
        get {
            return OutSwitch.SelectedOutput == 1 && GreenWire.IsCut && !YellowWire.IsCut && BlueWire.IsCut;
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
