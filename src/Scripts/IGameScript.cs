/*
 * Contract for a level's script: its music choice plus coroutines for the ready, main and post
 * phases, where the main phase reports Win or Lose through a callback.
 */
using System;
using UnityEngine;

public enum WinLoseState {
    Win,
    Lose
}

public interface IGameScript {
    bool KeepMusicFromPreviousLevel { get; }
    AudioClip LevelTrack { get; }

    Coroutine RunReadyScript();
    Coroutine RunScript(Action<WinLoseState> winLoseCallback);
    Coroutine RunPostScript(bool victory);
}
