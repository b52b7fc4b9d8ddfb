/*
 * Runs a timer level like the other clock bombs, but first forces stored input states on three
 * gates before the board's heartbeats start.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClockBomb8 : GameScriptBehaviour {
    public Circuit Board;
    public Detonator Detonator;
    public Timer Timer;

    public OrGate OrGate;
    public XORGate XORGate;
    public AndGate AndGate;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        // Marks input 0 of the OR gate, input 1 of the XOR gate and both AND inputs as last seen
        // true, before Heartbeats is set, so these values are in place when the board starts.
        OrGate.ForceLastInputState(0, true);
        XORGate.ForceLastInputState(1, true);
        AndGate.ForceLastInputState(0, true);
        AndGate.ForceLastInputState(1, true);

        Board.Heartbeats = true;

        while(!Timer.OutputState && !Detonator.Detonated) {
            yield return null;
        }

        if(Detonator.Detonated) {
            winLoseCallback(WinLoseState.Lose);
        } else {
            winLoseCallback(WinLoseState.Win);
        }
    }
}
