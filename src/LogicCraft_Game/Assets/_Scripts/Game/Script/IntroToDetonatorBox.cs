/*
 * Walks the player through the detonation box's pins with a series of yielded modals and
 * highlighted squares, then watches the box's state until it is disarmed, off or detonated. A win
 * shows a closing message that depends on the attempt count; a loss instead sets DefeatMessage
 * based on whether the box's seconds reached zero. The callback is called once, at the end, in
 * both cases.
 */
using System;
using System.Collections;
using UnityEngine;

public class IntroToDetonatorBox : GameScriptBehaviour {
    public Circuit Board;

    public DetonationBox DetonationBox;
    public RectTransform BottomMarker;
    public RectTransform DetonatorMarker;
    public TutorialSquare LedsSquare;
    public TutorialSquare DetonateSquare;
    public TutorialSquare DisarmSquare;
    public TutorialSquare PowerSquare;
    public TutorialSquare BatterySquare;

    public override Coroutine RunScript(Action<WinLoseState> winLoseCallback) {
        return StartCoroutine(RunScriptCr(winLoseCallback));
    }

    private IEnumerator RunScriptCr(Action<WinLoseState> winLoseCallback) {
        Board.Heartbeats = true;

        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "Oh my god! What is this? It looks dangerous!", "Next >>");
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "This box is some kind of detonation controller", "Next >>");
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "You have to DISARM it before the timer runs out!", "Next >>");        
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "Don't worry though, there is plenty of time on the clock for us to go over how it works.","Next >>");
        // Squares are shown just before the modal that talks about them and hidden after it;
        // PowerSquare and BatterySquare are both visible during the battery message.
        LedsSquare.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "Look! This device has 4 pins. 1 Power pin, 1 Detonate Pin, and two Disarm pins.", "Next >>");
        LedsSquare.Hide();
        DetonateSquare.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "Be careful! This Detonation Pin will trigger the bomb immediatly!", "Next >>");
        DetonateSquare.Hide();
        DisarmSquare.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "To disarm it, you need to activate pin A AND pin B", "Next >>");
        DisarmSquare.Hide();
        PowerSquare.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "You could also cut the power altogether, but that's not possible in this case...", "Next >>");
        BatterySquare.Show();
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "... because the power pin is connected directly to the battery!", "Next >>");
        PowerSquare.Hide();
        BatterySquare.Hide();
        yield return MainUI.Instance.TutorialBox.ShowModal(DetonatorMarker, "Go ahead, try to disarm the bomb!", "Ok");

        // Waiting for CountingDown first means an Off state seen before the countdown starts is
        // not taken as a win by the loop below.
        while(DetonationBox.CurrentState != DetonationBox.State.CountingDown) {
            yield return null;
        }

        // This initial value is always replaced before the loop breaks.
        WinLoseState ret = WinLoseState.Lose;

        while(true) {
            DetonationBox.State state = DetonationBox.CurrentState;

            // Off and Disarmed both count as a win; any state other than these and Detonated keeps
            // the loop polling once per frame.
            if(state == DetonationBox.State.Off || state == DetonationBox.State.Disarmed) {
                ret = WinLoseState.Win;
                break;
            } else if(state == DetonationBox.State.Detonated) {
                ret = WinLoseState.Lose;
                break;
            } else {
                yield return null;
            }
        }

        if(ret == WinLoseState.Win) {
            // Attempts of 2 or more picks the reminder about the detonate pin; a first attempt
            // gets the praise message.
            if(MetaGame.Instance.CurrentLevel.Attempts > 1) {
                yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "Good Job! Just remember to always check the detonate pin.", "Next >>");
            } else {
                yield return MainUI.Instance.TutorialBox.ShowModal(BottomMarker, "Fantastic! You didn't fall in the trap, we all get to live!", "Next >>");
            }
        } else {
            // Seconds at 0 is read as the timer running out; any other detonation gets the message
            // about a missed switch. DefeatMessage is set before the callback, so it is already in
            // place when the callback runs.
            if(DetonationBox.Seconds == 0) {
                DefeatMessage = "Sorry, the timer expired... and you are dead!";
            } else {
                DefeatMessage = "Sorry, I think you might have missed a Switch...";
            }
        }       
        winLoseCallback(ret);
    }
}
