/*
 * Runs a bomb countdown as a frame-driven state machine in Update, only while Circuit.Heartbeats
 * is set. Power comes from _SelfPowered or the power LED. Once powered, it counts _Seconds down
 * and shows MM:SS on _Timer. It ends in Detonated when time runs out or the detonate LED lights,
 * or in Disarmed when every disarm LED lights. Losing power mid-count makes it wait one second
 * boundary and then fall back to Off. A detonation reaches the circuit as a high output pushed on
 * each Circuit.SignalTriggered, and WaitUntilDisarmedOrDetonated turns the final state into a win
 * or loss callback.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Mechanism that detonates a bomb in the game, after a timer runs down.
/// </summary>
public class DetonationBox : PartBase 
{
    // This is the scene's detonator, not the settings version

    public enum State
    {
        Off,
        CountingDown,
        Detonated,
        Disarmed,
        Dying_WaitingForTick,
        Dying_WaitingForDeath
    }

    [SerializeField] private Transform _OutputConnector = null;
    [SerializeField] private int       _Duration        = 60;
    [SerializeField] private bool      _SelfPowered     = false;
    [SerializeField] private Led       _PowerLed        = null;
    [SerializeField] private Led[]     _DisarmLeds      = null;
    [SerializeField] private Led       _DetonateLed     = null;
    [SerializeField] private TextMesh  _Timer           = null;
    [SerializeField] private AudioClip _PowerUp         = null;
    [SerializeField] private AudioClip _Beep            = null;
    [SerializeField] private AudioClip _DisarmBeep      = null;
    [SerializeField] private AudioClip _TurnOffBeeps    = null;
    
    private Animator    _Animator        = null;
    private AudioSource _AudioSource     = null;
    /// <summary>
    /// Stays Off until Update sees power; Detonated is never left.
    /// </summary>
    private State       _State           = State.Off;

    private bool       _OutputState   = false;
    /// <summary>
    /// Time until the next countdown step. It is advanced by adding 1, so the frame's overshoot
    /// carries into the next second.
    /// </summary>
    private float      _TimeToNextTick = 0.0f;
    /// <summary>
    /// Set from _Duration only in Start. After power loss and a return to Off, the count resumes
    /// from what was left rather than restarting.
    /// </summary>
    private int        _Seconds        = 0;
    public State CurrentState
    {
        get
        {
            return _State;
        }
    }

    public int Seconds
    {
        get
        {
            return _Seconds;
        }
    }

    public override Transform[] InputConnectors { get { return new Transform[0]; } } // none

    public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } } // 0: out

    #region public properties

    public override int NumInputs { get { return 0; } } // 0

    #endregion

    protected override bool ComputeOutputState()
    {
        return _OutputState;
    }

    #region unity callbacks

    void OnSignalTriggered()
    {
        // The box has no inputs, so a default InputState is passed only to push _OutputState
        // through the inherited ProcessInputState.
        ProcessInputState(new InputState());
    }

    private void OnEnable()
    {
        if(Application.isPlaying)
        {
            Circuit.SignalTriggered += OnSignalTriggered;
        }
    }

    private void OnDisable()
    {
        if(Application.isPlaying && Circuit != null)
        {
            Circuit.SignalTriggered -= OnSignalTriggered;
        }
    }

    protected override void Start()
    {
        _Animator    = GetComponent<Animator>();
        _AudioSource = GetComponent<AudioSource>();
        _OutputState = false;
        base.Start();
		var timeSpan = TimeSpan.FromSeconds(_Duration);
		// Example: a _Duration of 90 gives "01:30". The hours component is dropped, so 3600 shows
		// "00:00".
		_Timer.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2"); 
        _TimeToNextTick = 1.0f;
        _Seconds = _Duration;
    }
    
    protected override void Update()
    {
        base.Update();
        // Nothing advances while heartbeats are off, so the countdown pauses rather than catching
        // up.
        if (Circuit.Heartbeats)
        {
            var delta = Time.deltaTime;
            if (Circuit.FastForward)
            {
                // Fast-forward makes each real second count as ten.
                delta *= 10.0f;
            }

            switch (_State)
            {
                case State.Off:
                    {
                        // Power-up does not reset _TimeToNextTick. Coming back from the dying
                        // states it is already at or below zero, so a second is taken on the first
                        // counting frame.
                        if (_SelfPowered || _PowerLed.OutputState)
                        {
                            _Animator.SetBool("Power", true);
                            _Animator.SetBool("Armed", true);
                            _AudioSource.PlayOneShot(_PowerUp);
                            _State  = State.CountingDown;
                        }

                        break;
                    }

                case State.CountingDown:
                    {
                        _TimeToNextTick -= delta;
                        if (_TimeToNextTick <= 0.0f)
                        {
                            _Seconds--;
							var timeSpan = TimeSpan.FromSeconds(_Seconds);
							_Timer.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");    
                            if(_Seconds <= 0)
                            {
                                _OutputState = true;
                                _State = State.Detonated;
                            }
                            else
                            {
                                // Beep
                                if (!MetaGame.Instance.CaptureMode)
                                {
                                    _AudioSource.PlayOneShot(_Beep);
                                }

                                // Example: a value of -0.02 becomes 0.98, which keeps whole-second
                                // steps from drifting with frame length.
                                _TimeToNextTick++;
                            }
                        }

                        // A timeout detonation ends this frame's checks, so the power and LED
                        // tests below cannot override it.
                        if (_State == State.Detonated)
                        {
                            break;
                        }

                        // Each frame checks in this order: power loss wins over the detonate LED,
                        // which wins over disarming.
                        if (!_SelfPowered && !_PowerLed.OutputState)
                        {
                            _Animator.SetBool("Power", false);
                            _State = State.Dying_WaitingForTick;
                        }
                        else if (_DetonateLed.OutputState)
                        {
                            _OutputState = true;
                            _State = State.Detonated;
                        }
                        else if (_DisarmLeds.All(l => l.OutputState) == true)
                        {
                            // Reached when every disarm LED is lit. Enumerable.All is true for an
                            // empty array, so with no disarm LEDs this happens on the first
                            // counting frame.
                            _Animator.SetBool("Armed", false);
                            _AudioSource.PlayOneShot(_DisarmBeep);
                            _State = State.Disarmed;
                        }

                        break;
                    }

                case State.Detonated:
                    {
                        break;
                    }

                case State.Disarmed:
                    {
                        // A disarmed box stays disarmed until power is lost. It then returns to
                        // Off, from which restored power starts counting again.
                        if (!_SelfPowered && !_PowerLed.OutputState)
                        {
                            _Animator.SetBool("Power", false);
                            _State = State.Off;
                        }

                        break;
                    }

                case State.Dying_WaitingForTick:
                    {
                        // While dying, the remaining time still drops once; if it reaches zero
                        // here, the box detonates instead of shutting down.
                        _TimeToNextTick -= delta;
                        if (_TimeToNextTick <= 0.0f)
                        {
                            _Seconds--;
                            if (_Seconds <= 0)
                            {
                                _OutputState = true;
                                _State = State.Detonated;
                            }
                            else
                            {
                                _AudioSource.PlayOneShot(_TurnOffBeeps);
                                var timeSpan = TimeSpan.FromSeconds(_Seconds);
                                _Timer.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
                                _TimeToNextTick++;
                                // Waits one more second for the turn-off beeps before going Off.
                                _State = State.Dying_WaitingForDeath;
                            }
                        }

                        break;
                    }

                case State.Dying_WaitingForDeath:
                    {
                        _TimeToNextTick -= delta;
                        if (_TimeToNextTick <= 0.0f)
                        {
                            _State = State.Off;
                        }

                        break;
                    }

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
    
    #endregion
    /// <summary>
    /// Runs on this component's coroutine; the callback fires once, after the countdown has started
    /// and then ended.
    /// </summary>
    public Coroutine WaitUntilDisarmedOrDetonated(Action<WinLoseState> winLoseAction)
    {
        return StartCoroutine(WaitUntilDisarmedOrDetonatedCr(winLoseAction));
    }

    private IEnumerator WaitUntilDisarmedOrDetonatedCr(Action<WinLoseState> winLoseAction)
    {
        // Waits for the countdown to start, so an unpowered box does not count as a win.
        while (CurrentState != State.CountingDown)
        {
            yield return null;
        }

        var ret = WinLoseState.Lose;
        while (true)
        {
            var powerBoxState = CurrentState;
            // Off (reached through the dying states) and Disarmed both count as wins; the dying
            // states keep polling.
            if (powerBoxState == State.Off || powerBoxState == State.Disarmed)
            {
                ret = WinLoseState.Win;
                break;
            }

            if (powerBoxState == State.Detonated)
            {
                ret = WinLoseState.Lose;
                break;
            }

            yield return null;
        }

        winLoseAction(ret);
    }
}
