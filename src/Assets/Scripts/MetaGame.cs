/*
 * Persistent game controller that lives in its own scene and loads each level additively beside
 * it. Level data is built from a build-info asset in Awake, and progress is kept as a current
 * index plus a furthest index saved in PlayerPrefs. Playing a level is a coroutine chain: fade,
 * unload other scenes, load the level, find its tagged game script, run its ready step, swap
 * music, then run the script and record a win. Pause, music fades, the cutter cursor and debug
 * keys are handled alongside, with Update polling keys each frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MetaGame : MonoBehaviourSingleton<MetaGame>
{
  public const string SceneName = "MetaGame";

  [SerializeField] Camera _MainCamera;
  /// <summary>
  /// Cursor hotspot, in pixels of the cutter textures, used by every Cursor.SetCursor call that
  /// shows them.
  /// </summary>
  [SerializeField] Vector2 _CuttersHotSpot = new Vector2(32, 16);
  /// <summary>
  /// Cursor frame cycles per second; at 3 the whole _CuttersCursors sequence plays three times a
  /// second.
  /// </summary>
  [SerializeField] float _CuttersAnimSpeed = 3;
  
  [SerializeField] CanvasGroup _EndOfLevel;
  [SerializeField] MainUI _MainUI;
  
  [Header("Player")]
  [SerializeField] string _PlayerFirstName = "FirstName";
  [SerializeField] string _PlayerLastName = "LastName";
  [SerializeField] string _PlayerNextOfKin = "NextOfKin";
  
  public string PlayerFirstName { get => _PlayerFirstName; set => _PlayerFirstName = value; }
  public string PlayerLastName { get => _PlayerLastName; set => _PlayerLastName = value; }
  public string PlayerNextOfKin { get => _PlayerNextOfKin; set => _PlayerNextOfKin = value; }
  public Gender PlayerGender { get => _PlayerGender; set => _PlayerGender = value; }

  /// <summary>
  /// Real time when the cutter animation began; 0 means no animation, which is what Update tests.
  /// </summary>
  float _CuttersAnimStartTime;
  /// <summary>
  /// Number of DisplayCuttersCursor calls not yet matched by StopDisplayCuttersCursor; the cursor
  /// is reset only when it drops back to 0.
  /// </summary>
  int _CutterColliderCount;
  [SerializeField] Animator _CameraManagerAnimRoot;

  /// <summary>
  /// Set in Awake when a level scene is already open at startup, so Start skips the menu and runs
  /// that level's script in place.
  /// </summary>
  bool _IsTesting;
  
  [Header("Sounds")]
  [SerializeField] private AudioMixer _MasterMixer;
  [SerializeField] private AudioMixerSnapshot _DefaultSnapshot;
  [SerializeField] private AudioMixerSnapshot _MusicMutedSnapshot;
  [SerializeField] private AudioMixerSnapshot _InGameSnapshot;
  [SerializeField] private AudioSource _MusicSoundSource; 
  [SerializeField] private AudioSource _BreathingSoundSource;
  [SerializeField] private AudioClip _MainMenuMusic;
  [SerializeField] private AudioClip _WinMusic;

  [Header("Cutter Cursor")]
  [SerializeField] Texture2D[] _CuttersCursors;
  /// <summary>
  /// Toggled with F12; while set, the fade-in methods leave the mixer on its current snapshot.
  /// </summary>
  bool _CaptureMode;

  public bool CaptureMode => _CaptureMode;

  /// <summary>
  /// Whether Trace objects show their current; toggled with F8 and applied to each level as it
  /// loads.
  /// </summary>
  bool _ShowCurrent;

  public bool ShowCurrent => _ShowCurrent;
  
  [SerializeField] Gender _PlayerGender;
  
  [Header("Assets")]
  [SerializeField] LevelsBuildInfo _LevelsBuildInfoAsset;

  public bool IsTesting => _IsTesting;

  List<LevelInfo> _Levels; // Our levels set by the LevelsBuildInfo asset.
  
  int _FurthestLevelIndex; // The furthest level achived by the player. A player can play all previous levels.
  int _CurrentLevelIndex; // The level currently being played.

  public int FurthestLevelIndex => _FurthestLevelIndex;
  public LevelInfo CurrentLevel => _Levels[_CurrentLevelIndex];

  public LevelInfo GetLevel(int index)
  {
    return _Levels[index];
  }

  public int LevelCount => _Levels.Count;

  public bool IsPaused { get; private set; }

  /// <summary>
  /// Component found on the object tagged GameScript in the loaded level; null when the level has
  /// none.
  /// </summary>
  IGameScript _CurrentLevelScript;

  /// <summary>
  /// Loads the scene named SceneName additively only when no loaded scene has that name, so
  /// repeated calls add no second copy.
  /// </summary>
  public static void InsureLoaded()
  {
    var sceneCount = SceneManager.sceneCount;
    bool sceneNotLoaded = !Enumerable.Range(0, sceneCount).Any(i => SceneManager.GetSceneAt(i).name == SceneName);
    if (sceneNotLoaded)
    {
      SceneManager.LoadScene(SceneName, LoadSceneMode.Additive);
    }
  }
  
  /// <summary>
  /// Unloads every other scene first, so only the persistent scene and the new level remain;
  /// callers can yield on the returned operation until loading ends.
  /// </summary>
  public AsyncOperation LoadLevel(LevelInfo level)
  {
    UnloadNonPersistentScenes();
    
    return SceneManager.LoadSceneAsync(level.SceneBuildIndex, LoadSceneMode.Additive);
  }

  private void UnloadNonPersistentScenes()
  {
    // Walks indices from the top down, since unloading a scene shifts the indices of those after
    // it.
    for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
    {
      var sceneName = SceneManager.GetSceneAt(i).name;
      if (sceneName != SceneName)
      {
        SceneManager.UnloadScene(sceneName);
      }
    }
  }

 void Awake()
  {
    // True when more than one scene is open or the first scene is not this one, as when a level
    // scene is opened and played directly.
    _IsTesting = SceneManager.sceneCount > 1 || SceneManager.GetSceneAt(0).name != SceneName;

    _ShowCurrent = true;

    // Resumes at the furthest unlocked level, or the first level when no progress has been saved.
    _FurthestLevelIndex = PlayerPrefs.GetInt("Furthest Level Index", 0);

    _CurrentLevelIndex = _FurthestLevelIndex;

    _MainUI.gameObject.SetActive(true);
    
    // Must run before anything reads _Levels, since CurrentLevel, LevelCount and GetLevel index
    // into it.
    LoadLevelsBuildInfo();
  }
  
  void Start()
  {
    // In testing the level is already loaded, so the menus are hidden and its script is found and
    // started in place; otherwise the main menu shows with its music looping.
    if (_IsTesting)
    {
      _MainUI.MainMenuDisappear();
      _MainUI.BackgroundDisappear();
      SetCurrentLevelScript();
      StartGameScript();
    }
    else
    {
      _MainUI.MainMenuAppear();
      _MusicSoundSource.clip = _MainMenuMusic;
      _MusicSoundSource.loop = true;
      _MusicSoundSource.Play();
    }
  }
  
  void Update()
  {
    // Escape toggles pause during play, but opens the quit prompt while the main menu is up.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (!_MainUI.MainMenuActive)
      {
        if (!IsPaused) 
        {
          PauseGame();
        }
        else
        {
          UnpauseGame();
        }
      }
      else
      {
        StartQuitGame();
      }
    }

    // Animates from real time, so the cursor keeps cycling when the time scale is 0. Example:
    // speed 3, four textures, 0.5 seconds in gives 1.5, repeated to 0.5, so frame index 2; t stays
    // below 1, so the index stays below the array length.
    if (_CuttersAnimStartTime > 0)
    {
      float secondsIn = Time.realtimeSinceStartup - _CuttersAnimStartTime;
      float t = Mathf.Repeat(secondsIn * _CuttersAnimSpeed, 1);
      var texture2D = _CuttersCursors[Mathf.FloorToInt(t * _CuttersCursors.Length)];
      Cursor.SetCursor(texture2D, _CuttersHotSpot, CursorMode.ForceSoftware);
    }

    // Function keys from here on are debug shortcuts: capture mode, next and previous level,
    // camera pan triggers and the current display toggle.
    if (Input.GetKeyDown(KeyCode.F12))
    {
      _CaptureMode = !_CaptureMode;
      if (_CaptureMode)
      {
        // Entering capture mode moves the mix to the default snapshot over half a second; leaving
        // it changes nothing until the next fade.
        _MasterMixer.TransitionToSnapshots(new[] { _DefaultSnapshot }, new[] { 1f }, .5f);
      }
    }

    if (Input.GetKeyDown(KeyCode.F3))
    {
      PlayNextLevel();
    }
    if (Input.GetKeyDown(KeyCode.F2))
    {
      PlayPreviousLevel();
    }

    if (Input.GetKeyDown(KeyCode.F11))
    {
      _CameraManagerAnimRoot.SetTrigger("Pan1");
    }

    if (Input.GetKeyDown(KeyCode.F10))
    {
      _CameraManagerAnimRoot.SetTrigger("Pan2");
    }

    if (Input.GetKeyDown(KeyCode.F9))
    {
      _CameraManagerAnimRoot.SetTrigger("Pan3");
    }
    
    if (Input.GetKeyDown(KeyCode.F8))
    {
      _ShowCurrent = !_ShowCurrent;

      var traces = FindObjectsOfType<Trace>();
      foreach (var trace in traces)
      {
        trace.ShowCurrent = _ShowCurrent;
      }
    }
  }


  /// <summary>
  /// Reference-counted: the first call shows the first cursor frame and starts the animation clock,
  /// later calls only raise the count. With no cursor textures it does nothing, not even counting.
  /// </summary>
  public void DisplayCuttersCursor()
  {
    if (_CuttersCursors.Length > 0)
    {
      if (_CutterColliderCount == 0)
      {
        if (_CuttersAnimStartTime == 0)
        {
          _CuttersAnimStartTime = Time.realtimeSinceStartup;
        }

        Cursor.SetCursor(_CuttersCursors[0], _CuttersHotSpot, CursorMode.ForceSoftware);
      }

      _CutterColliderCount++;
    }
   
  }

  /// <summary>
  /// Each call undoes one DisplayCuttersCursor; when the count reaches 0 the animation stops and
  /// the system cursor returns.
  /// </summary>
  public void StopDisplayCuttersCursor()
  {
    if (_CuttersCursors.Length > 0)
    {
      _CutterColliderCount--;
      if (_CutterColliderCount == 0)
      {
        _CuttersAnimStartTime = 0;
        Cursor.SetCursor(null, Vector2.zero, CursorMode.ForceSoftware);
      }
    }
  }
   
  public void StartNewGame()
  {
    NewGame();
  }

  public void Continue()
  {
    PlayCurrentLevel();
  }
  
  /// <summary>
  /// Returns the started coroutine so callers can yield until the new game's first level is
  /// running.
  /// </summary>
  public Coroutine NewGame()
  {
    return StartCoroutine(NewGameCr());
  }

  public void ReplayLevel()
  {
    StartCoroutine(ReplayLevelCr());
  }

  /// <summary>
  /// Hides both result screens and unpauses before reloading the same level through the usual play
  /// path.
  /// </summary>
  IEnumerator ReplayLevelCr()
  {
    _MainUI.HideWinScreen();
    _MainUI.HideLoseScreen();
    
    UnpauseGame();
    yield return PlayCurrentLevelCr();
  }

  public void PlayNextLevel()
  {
    StartCoroutine(PlayNextLevelCr());
  }

  /// <summary>
  /// Advancing past the last level shows the end-of-demo screen instead; the index is left at
  /// LevelCount, which PlayCurrentLevel also checks.
  /// </summary>
  IEnumerator PlayNextLevelCr()
  {
    _CurrentLevelIndex++;
    if (_CurrentLevelIndex >= _Levels.Count)
    {
        yield return DisplayEndOfDemo();
    }
    else
    {
        PlayCurrentLevel();
    }
  }

  public void PlayPreviousLevel()
  {
    if (_CurrentLevelIndex > 0)
    {
      _CurrentLevelIndex--;
      
      StarCurrentLevel();
    }
  }

  public void StarCurrentLevel()
  {
    PlayCurrentLevel();
  }
  
  /// <summary>
  /// Guards an index past the last level, as PlayNextLevel can leave it, so _Levels is never read
  /// beyond its end.
  /// </summary>
  public Coroutine PlayCurrentLevel()
  {
    if (_CurrentLevelIndex >= _Levels.Count)
    {
      return DisplayEndOfDemo();
    }
    
    return StartCoroutine(PlayCurrentLevelCr());
  }
  
  IEnumerator PlayCurrentLevelCr()
  {
    // Covers the screen with the fader before the menus are hidden, so their removal is not seen.
    yield return _MainUI.FaderAppear();
    
    _MainUI.LevelSelectMenuDisappear();
    _MainUI.MainMenuDisappear();
    _MainUI.HideWinScreen();
    _MainUI.HideLoseScreen();
    _MainUI.PauseMenuDisappear();
    _MainUI.TutorialBox.Hide();

    yield return PlayLevel(_CurrentLevelIndex);
  }

  public Coroutine PlayLevel(LevelInfo level)
  {
    return StartCoroutine(PlayLevelCr(level));
  }

  public Coroutine PlayLevel(int levelIndex)
  {
    return StartCoroutine(PlayLevelIndexCr(levelIndex));
  }

  /// <summary>
  /// Waits for the new-game confirmation, then resets every level's attempt count and starts from
  /// level 0.
  /// </summary>
  IEnumerator NewGameCr()
  {
    yield return _MainUI.AcknowledgeNewGame();
    
    ClearLevelStats();
    
    yield return StartCoroutine(PlayLevelIndexCr(0));
  }

  /// <summary>
  /// Returns PlayLevelCr's enumerator itself, so the level sequence runs inside whichever coroutine
  /// started this one.
  /// </summary>
  IEnumerator PlayLevelIndexCr(int levelIndex)
  {
    return PlayLevelCr(_Levels[levelIndex]);
  }

  /// <summary>
  /// Everything after the yield on the load runs only once the level scene has finished loading.
  /// </summary>
  IEnumerator PlayLevelCr(LevelInfo level)
  {
    // LevelIndex equals the level's position in _Levels, set when the list is built, so
    // CurrentLevel now refers to this level.
    _CurrentLevelIndex = level.LevelIndex;

    // Counted before loading, so each start or replay of the level adds one.
    CurrentLevel.Attempts++;
    
    AsyncOperation loadSceneAsync = LoadLevel(level);
    yield return loadSceneAsync;

    SetCurrentLevelScript();

    CameraManager.Instance.Blur(true);

    // After the unload in LoadLevel, index 1 is taken to be the new level, made active so objects
    // created from now on belong to it.
    SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));

    _MainUI.LevelSelectMenuDisappear();
    _MainUI.MainMenuDisappear(); // This has to be done after the scene is loaded.
    _MainUI.PauseMenuDisappear();
    IsPaused = false;
    _MainUI.HideWinScreen();
    _MainUI.HideLoseScreen();
    _MainUI.HideReadyScreen();

    yield return new WaitForSeconds(0.25f);
    
    // The level's ready step runs while the camera is still blurred; the level menu appears only
    // after it.
    yield return _CurrentLevelScript.RunReadyScript();

    _MainUI.LevelMenuAppear();

    // Levels can keep the music already playing; otherwise the track fades over to the level's
    // own.
    if (!_CurrentLevelScript.KeepMusicFromPreviousLevel)
    {
      SwitchToCurrentLevelTrack();
    }

    CameraManager.Instance.Blur(false);

    if (_ShowCurrent)
    {
      var traces = FindObjectsOfType<Trace>();
      foreach (var trace in traces)
      {
        trace.ShowCurrent = true;
      }
    }

    StartGameScript();
  }

  /// <summary>
  /// Returns whether a script was found; with no tagged object, or no IGameScript on it,
  /// _CurrentLevelScript stays null and StartGameScript does nothing.
  /// </summary>
  bool SetCurrentLevelScript()
  {
    _CurrentLevelScript = null;
    var scriptObject = GameObject.FindGameObjectWithTag("GameScript");
    if (scriptObject != null)
    {
      _CurrentLevelScript = scriptObject.GetComponent<IGameScript>();
    }
    return _CurrentLevelScript != null;
  }

  void StartGameScript()
  {
    if (_CurrentLevelScript != null)
    {
      Debug.Log("Starting game script " + _CurrentLevelScript.GetType());
      // The callback fires when the level ends. A win unlocks the next level and saves it;
      // example: winning level index 2 with furthest 1 stores 3, while winning an earlier level
      // never lowers the stored value.
      _CurrentLevelScript.RunScript(winLose =>
      {
        var win = winLose == WinLoseState.Win;
        if (win)
        {
          _FurthestLevelIndex = Mathf.Max(_FurthestLevelIndex, CurrentLevel.LevelIndex + 1);
          PlayerPrefs.SetInt("Furthest Level Index", _FurthestLevelIndex);
        }

        _CurrentLevelScript.RunPostScript(win);
      });
    }
  }

  public void GoToMainMenu()
  {
    StartCoroutine(GoToMainMenuCr());
  }

  /// <summary>
  /// Fades the background in and switches music before unloading the level, so the scene disappears
  /// behind the background.
  /// </summary>
  IEnumerator GoToMainMenuCr()
  {
    _MainUI.LevelSelectMenuDisappear();
    _MainUI.EndOfDemoDisappear();
    _MainUI.LevelMenuDisappear();
    _MainUI.TutorialBox.Hide();
    _MainUI.MessageBox.Hide();

    SwitchToMainMenuMusic();
    
    yield return _MainUI.BackgroundAppear();

    _MainUI.PauseMenuDisappear();
    IsPaused = false;
    _MainUI.HideWinScreen();
    _MainUI.HideLoseScreen();
    
    yield return new WaitForSeconds(.25f);

    UnloadNonPersistentScenes();

    yield return _MainUI.MainMenuAppear();
  }

  public void PauseGame()
  {
    StartCoroutine(PauseGameCr());
  }

  public void UnpauseGame()
  {
    StartCoroutine(UnpauseGameCr());
  }

  public void GoToLevelSelection()
  {
    StartCoroutine(GoToLevelSelectionCr());
  }

  IEnumerator GoToLevelSelectionCr()
  {
    _MainUI.MainMenuDisappear();
    
    _MainUI.PauseMenuDisappear();
      
    yield return new WaitForSeconds(.25f);

    _MainUI.LevelSelectMenuAppear();
  }

  bool Heartbeats;

  /// <summary>
  /// Remembers the Heartbeats flag of the one Circuit that FindObjectOfType returns, then switches
  /// it off on all circuits; pausing while already paused does nothing.
  /// </summary>
  IEnumerator PauseGameCr()
  {
    if (!IsPaused)
    {
      IsPaused = true;

      var firstCircuit = FindObjectOfType<Circuit>();
      if (firstCircuit != null)
      {
        Heartbeats = firstCircuit.Heartbeats;
      }
      
      FindObjectsOfType<Circuit>().ForEach(circuit => { circuit.Heartbeats = false; });

      yield return _MainUI.PauseMenuAppear();
    }
  }

  IEnumerator UnpauseGameCr()
  {
    if (IsPaused)
    {
      IsPaused = false;

      yield return _MainUI.PauseMenuDisappear();
      
      // Every circuit gets the one value remembered at pause.
      FindObjectsOfType<Circuit>().ForEach(circuit => { circuit.Heartbeats = Heartbeats; });
    }
  }

  public void FadeOutMusicInstant() 
  {
    _MasterMixer.TransitionToSnapshots(new[] { _MusicMutedSnapshot }, new[] { 1f }, 0);
  }
  
  public Coroutine FadeOutMusic(System.Action fadedOutAction)
  {
    return StartCoroutine(FadeOutMusicCr(fadedOutAction));
  }

  /// <summary>
  /// Fades to the muted snapshot over half a second and waits out the fade before calling the
  /// optional callback.
  /// </summary>
  public IEnumerator FadeOutMusicCr(System.Action fadedOutAction)
  {
    float duration = 0.5f;
    _MasterMixer.TransitionToSnapshots(new[] { _MusicMutedSnapshot }, new[] { 1f }, duration);
    yield return new WaitForSeconds(duration);
    if (fadedOutAction != null)
    {
      fadedOutAction();
    }
  }
  
  public void FadeInMusicInstant(AudioMixerSnapshot snapshot)
  {
    if (!CaptureMode)
    {
      _MasterMixer.TransitionToSnapshots(new[] {snapshot}, new[] {1f}, 0f);
    }
  }
  
  public Coroutine FadeInMusic(AudioMixerSnapshot snapshot, System.Action fadedInAction)
  {
    return StartCoroutine(FadeInMusicCr(snapshot, fadedInAction));
  }

  /// <summary>
  /// In capture mode the mixer is left alone, but the half-second wait and the callback still
  /// happen, so callers keep the same timing.
  /// </summary>
  public IEnumerator FadeInMusicCr(AudioMixerSnapshot snapshot, System.Action fadedInAction)
  {
    float duration = 0.5f;
    if (!CaptureMode)
    {
      _MasterMixer.TransitionToSnapshots(new[] {snapshot}, new[] {1f}, .5f);
    }
    yield return new WaitForSeconds(duration);
    if (fadedInAction != null)
    {
      fadedInAction();
    }
  }

  public void StartQuitGame()
  {
    QuitGame();
  }

  public void QuitGame()
  {
    StartCoroutine(QuitGameCr());
  }
  
  /// <summary>
  /// The button callbacks only set a local flag; once the modal box coroutine finishes, the
  /// application quits only if Quit was chosen.
  /// </summary>
  public IEnumerator QuitGameCr()
  {
    bool quit = false;
    yield return MainUI.Instance.MessageBox.ShowModal(MessageBox.MessageType.Warning, "Quit Game?", "Quit", () =>
    {
      quit = true;
    }, "Cancel", () =>
    {
      quit = false;
    });
    if (quit)
    {
      Application.Quit();
    }
  }

  public void VoteOnGreenlight()
  {
    Application.OpenURL("http://game.example/");
  }

  public void StartNotImplemented()
  {
    NotImplemented();
  }

  public void NotImplemented()
  {
    MainUI.Instance.MessageBox.ShowModal(MessageBox.MessageType.Error, "Sorry, this hasn't been implemented yet.",
      "Ok", null, "Cancel", null);
  }
  
  public Coroutine DisplayEndOfDemo()
  {
    return StartCoroutine(DisplayEndOfDemoCr());
  }
  
  /// <summary>
  /// Covers the screen, switches to menu music and unloads the level before hiding every game panel
  /// and showing the end screen.
  /// </summary>
  IEnumerator DisplayEndOfDemoCr()
  {
    yield return _MainUI.FaderAppear();
    
    SwitchToMainMenuMusic();
    
    UnloadNonPersistentScenes();
    
    _MainUI.LevelMenuDisappear();
    _MainUI.MainMenuDisappear();
    _MainUI.PauseMenuDisappear();
    _MainUI.HideWinScreen();
    _MainUI.HideLoseScreen();
    _MainUI.HideReadyScreen();

    yield return new WaitForSeconds(0.25f);

    _MainUI.EndOfDemoAppear();
  }
  
  /// <summary>
  /// Flips each circuit's own FastForward flag, so circuits that differ keep differing.
  /// </summary>
  public void FastForward()
  {
    var circuits = FindObjectsOfType<Circuit>();
    foreach (var circuit in circuits)
    {
      circuit.FastForward = !circuit.FastForward;
    }
  }
  
  /// <summary>
  /// The Switch methods share one pattern: fade to mute over half a second, then stop, restore a
  /// snapshot at once and start the new clip looping.
  /// </summary>
  public void SwitchToWinMusic()
  {
    FadeOutMusic(() =>
    {
      _MusicSoundSource.Stop();
      if (!CaptureMode)
      {
        FadeInMusicInstant(_DefaultSnapshot);
      }
      _MusicSoundSource.clip = _WinMusic;
      _MusicSoundSource.loop = true;
      _MusicSoundSource.Play();
    });
  }

  public void SwitchToLossMusic()
  {
    FadeOutMusic(() =>
    {
      _MusicSoundSource.Stop();
      if (!CaptureMode)
      {
        FadeInMusicInstant(_DefaultSnapshot);
      }
      _MusicSoundSource.clip = _MainMenuMusic;
      _MusicSoundSource.loop = true;
      _MusicSoundSource.Play();
    });
  }

  public void SwitchToMainMenuMusic()
  {
    FadeOutMusic(() =>
    {
      _MusicSoundSource.Stop();
      if (!CaptureMode)
      {
        FadeInMusicInstant(_DefaultSnapshot);
      }
      _MusicSoundSource.clip = _MainMenuMusic;
      _MusicSoundSource.loop = true;
      _MusicSoundSource.Play();
    });
  }

  /// <summary>
  /// Uses the in-game snapshot and the current level script's track, so _CurrentLevelScript must be
  /// set before the fade finishes.
  /// </summary>
  public void SwitchToCurrentLevelTrack()
  {
    FadeOutMusic(() =>
    {
      _MusicSoundSource.Stop();
      FadeInMusicInstant(_InGameSnapshot);
      _MusicSoundSource.clip = _CurrentLevelScript.LevelTrack;
      _MusicSoundSource.loop = true;
      _MusicSoundSource.Play();
    });
  }

  /// <summary>
  /// Builds fresh LevelInfo objects from the asset, each with LevelIndex equal to its list position
  /// and attempts at 0.
  /// </summary>
  private void LoadLevelsBuildInfo()
  {
    _Levels = new List<LevelInfo>();
    for (int i = 0; i < _LevelsBuildInfoAsset.Levels.Length; i++)
    {
      var level = _LevelsBuildInfoAsset.Levels[i];

      var levelInfo = new LevelInfo();
      levelInfo.SceneBuildIndex = level.SceneBuildIndex;
      levelInfo.LevelIndex = i;
      levelInfo.SceneName = level.SceneName;
      levelInfo.BoardSprite = level.BoardSprite;
      levelInfo.Attempts = 0;
      _Levels.Add(levelInfo);
    }
  }
  
  void ClearLevelStats()
  {
    foreach (LevelInfo level in _Levels)
    {
      level.Attempts = 0;
    }
  }

  public class SceneAndIndex
  {
    string Name;
    int Index;
  }

  public enum Gender
  {
    Female,
    Male
  }
}
