/*
 * Turns on the circuit's ticking, then waits on the detonation box, handing it the win/lose
 * callback so it can report whether the bomb was disarmed or detonated.
 */
using System.Collections;

using UnityEngine;

public class SevenXORBoard : GameScriptBehaviour
{
    public Circuit Board;
    public DetonationBox DetonationBox;

    public override Coroutine RunScript(System.Action<WinLoseState> winLoseCallback)
    {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    IEnumerator RunScriptCr(System.Action<WinLoseState> winLoseCallback)
    {
        Board.Heartbeats = true; // If bombs aren't ticking, it's not a bomb.

        yield return DetonationBox.WaitUntilDisarmedOrDetonated(winLoseCallback);
    }
}
