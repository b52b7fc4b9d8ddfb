/*
 * A countdown part with a power input on connector 0 and a clock input on connector 1; its output
 * turns true when the count reaches zero. ComputeOutputState only records the latest power and
 * clock states and returns _OutputState. The work happens in OnEndOfTick, which is subscribed to
 * Circuit.EndOfTick in play mode and runs a state machine. Power on starts Init, a half-second
 * coroutine then moves to Counting, and each tick with the clock high decrements TimeLeft. Losing
 * power leads through TurningOff to Off. PlayBeeps plays sounds as it counts, and Update raises
 * _StoppedRunningEvent when IsRunning turns false.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class Timer : PartBase
{
	/// <summary>
	/// Off or TurningOff moves to Init on power. Counting moves to CountingLastSeconds once
	/// TimeLeft reaches _ShortBeepDuration, then to Finished at zero. Losing power in Counting,
	/// CountingLastSeconds or Finished moves to TurningOff, which becomes Off after half a second.
	/// </summary>
	private enum TimerState
	{
		Off,
		Init,
		Counting,
		CountingLastSeconds,
		Finished,
		TurningOff,
	}

	// If the state of the clock input hasn't changed for this duration, the timer stops running.
	private const float _NotRunningDelay = 3.0f;

	[SerializeField]
	private Transform _PowerConnector;
	[SerializeField]
	private Transform _InputConnector;
	[SerializeField]
	private Transform _OutputConnector;

	[Space( 10 )]
	[SerializeField]
	private int _Duration = 30; // seconds
	[SerializeField]
	private int _ShortBeepDuration = 5; // short duration in seconds when second beeps 
	[SerializeField]
	private int _ShortBeepPeriod = 2; // sound will play every n seconds
    [SerializeField]
    private bool _PlayContinuousBeep = true; // last beep sound is repeated when timer finished?


	[SerializeField]
	private TextMesh _TimerText;
	[SerializeField]
	private bool _ShortDisplay;

	[Space( 10 )]
	[SerializeField]
	private AudioClip _InitializationSound;

	[SerializeField]
	private AudioClip[] _BeepSounds;
	[SerializeField]
	private AudioClip _ContinuousBeepSound;

	[Space( 10 )]
	[SerializeField]
	private UnityEvent _StoppedRunningEvent;

	/// <summary>
	/// Prevents a second decrement when several tick ends fall in the same rendered frame.
	/// </summary>
	private int _LastCountedFrame;
	/// <summary>
	/// Counts ticks with the clock low while counting. IsRunning turns false once this reaches
	/// _NotRunningDelay * Circuit.Frequency, for example after 30 such ticks at a frequency of 10.
	/// </summary>
	private int _UnchangedTickCounter;

	private TimerState _State;

	private int _LastSecondPulseCount;

	private bool _LastIsRunning;

	private bool _LastPowerState;
	private bool _LastClockState;

	private bool _OutputState;

	private int _TimeLeft;

    /// <summary>
    /// Scans every Timer that FindObjectsOfType returns and yields int.MaxValue when there is none.
    /// </summary>
    public static int MinTimerTime
    {
        get
        {
            int minTimerLeft = int.MaxValue;
            foreach (var timer in FindObjectsOfType<Timer>())
            {
                if (timer.TimeLeft < minTimerLeft)
                    minTimerLeft = timer.TimeLeft;
            }
            return minTimerLeft;
        }
    }

	public bool IsRunning
	{
		get
		{
			// Include last seconds because they belong to "running".
			return ( ( _State == TimerState.Init ) || ( _State == TimerState.Counting ) || ( _State == TimerState.CountingLastSeconds ) )
				&& ( _UnchangedTickCounter < _NotRunningDelay * Circuit.Frequency );
		}
	}

	public override Transform[] InputConnectors
	{
		get { return new Transform[] { _PowerConnector, _InputConnector }; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new Transform[] { _OutputConnector }; }
	}

	public int TimeLeft
	{
		get { return _TimeLeft; }
		// With _ShortDisplay, only the seconds are shown, padded to two digits (75 shows "75").
		// Otherwise the text is minutes:seconds (75 shows "01:15"). TimeSpan.Minutes wraps at an
		// hour, so 3600 shows "00:00".
		private set
		{
			_TimeLeft = value;
			if( _TimerText != null )
			{
                if (_ShortDisplay)
                    _TimerText.text = _TimeLeft.ToString("D2");
                else
				{
					var span = System.TimeSpan.FromSeconds( _TimeLeft );
					_TimerText.text = span.Minutes.ToString( "D2" ) + ":" + span.Seconds.ToString( "D2" );
				}
			}
		}
	}

	public override int NumInputs
	{
		get { return 2; }
	}

	/// <summary>
	/// First with a predicate needs entries for both connectors in LastInputStates;
	/// ProcessInputState creates them together on the first input.
	/// </summary>
	protected override bool ComputeOutputState ()
	{
        // Memorize current states, so we later know what state the clock (input) state was.
		_LastPowerState = LastInputStates.First( ist => ist.ConnectorIndex == 0 ).State;
		_LastClockState = LastInputStates.First( ist => ist.ConnectorIndex == 1 ).State;
		return _OutputState;
	}

    /// <summary>
    /// Called once per tick. Counts and beeps.
    /// </summary>
	private void OnEndOfTick()
	{
		switch( _State )
		{
		case TimerState.Counting:
		case TimerState.CountingLastSeconds:
			if (_LastPowerState)
			{
				bool countedDown = false;
				if (_LastCountedFrame != Time.frameCount)
				{
					// Countdown only once per second.
					if (_LastClockState) // Countdown.
					{
						TimeLeft--;
						_LastCountedFrame = Time.frameCount;
						_UnchangedTickCounter = 0;
						countedDown = true;
						// FinishTimer runs before PlayBeeps, so that same call sees Finished with
						// countedDown true and starts the continuous beep.
						if( TimeLeft == 0 )
						{
							FinishTimer();
						}
					}
					else // No countdown.
						_UnchangedTickCounter++;

					// Runs once per new frame while powered, whether or not a count happened. In
					// CountingLastSeconds this advances the pulse counter every such tick.
					PlayBeeps( countedDown );
				}
			}
			else
			{
				// Power lost while counting cancels the countdown without finishing, so the output
				// stays false.
				KillTimer();
			}
			break;
		case TimerState.Off:
		case TimerState.TurningOff:
			if ( _LastPowerState )
				InitTimer();
			break;
		case TimerState.Finished:
			if (!_LastPowerState)
				KillTimer();
			break;
		}
	}

	private void PlayBeeps( bool aCountedDown )
	{
		if( _State == TimerState.Counting )
		{
			// Beep once!
			if( aCountedDown )
			{
				var audioSource = GetComponent<AudioSource>();
				var clip = _BeepSounds[ UnityEngine.Random.Range( 0, _BeepSounds.Length ) ];
                // While CaptureMode is set no beep is heard, but the state changes below still
                // take place.
                if (!MetaGame.Instance.CaptureMode)
				{
		            audioSource.PlayOneShot(clip);
				}

                // From here on, the pulse counter in the CountingLastSeconds branch decides when
                // to beep. Example: with _ShortBeepPeriod 2, every second call beeps.
                if( TimeLeft == _ShortBeepDuration )
				{
					_State = TimerState.CountingLastSeconds;
					_LastSecondPulseCount = 0;
				}
			}
		}
		else if( _State == TimerState.CountingLastSeconds )
		{
			// Beep multiple times!
			_LastSecondPulseCount++;
			if( _LastSecondPulseCount == _ShortBeepPeriod )
			{
				var audioSource = GetComponent<AudioSource>();
				var clip = _BeepSounds[ UnityEngine.Random.Range( 0, _BeepSounds.Length ) ];

                if (!MetaGame.Instance.CaptureMode)
				{
					audioSource.PlayOneShot(clip);
				}

			    _LastSecondPulseCount = 0;
			}
      	}
		else if (aCountedDown && _State == TimerState.Finished)
        {
            // Last beep is sounding repeatedly!
            if (_PlayContinuousBeep)
            {
                var audioSource = GetComponent<AudioSource>();
                audioSource.clip = _ContinuousBeepSound;
                audioSource.loop = true;
                audioSource.Play();
            }
        }
	}

	private void InitTimer()
	{
		_State = TimerState.Init;
		_OutputState = false;
		// Cancels a pending KillTimerCr, which would otherwise set Off after the timer had been
		// restarted.
		StopAllCoroutines();
		StartCoroutine( InitTimerCr() );
	}

	private IEnumerator InitTimerCr()
	{
		// Reset
		TimeLeft = _Duration;
		GetComponent<AudioSource>().PlayOneShot(_InitializationSound); // Play initialization sound here quickly so we don't have to edit sound envelopes for all beep sounds.

		// During this wait the state stays Init, and OnEndOfTick ignores Init, so counting starts
		// only after the animator is switched on.
		yield return new WaitForSeconds( 0.5f );

		GetComponent<Animator>().SetBool( "Finished", false );
		GetComponent<Animator>().SetBool( "On", true );
		_State = TimerState.Counting;
	}

	private void FinishTimer()
	{
		_State = TimerState.Finished;
		_OutputState = true;
		GetComponent<Animator>().SetBool( "Finished", true );
	}

	private void KillTimer()
	{
		_State = TimerState.TurningOff;
		_OutputState = false;
		StartCoroutine( KillTimerCr() );
	}

	private IEnumerator KillTimerCr()
	{
		GetComponent<Animator>().SetBool( "On", false );
		GetComponent<Animator>().SetBool( "Finished", false );

		yield return new WaitForSeconds( 0.5f );

		_State = TimerState.Off;
	}

	private void OnEnable()
	{
		if( Application.isPlaying )
			Circuit.EndOfTick += OnEndOfTick;
	}

	private void OnDisable()
	{
		if( Application.isPlaying )
			Circuit.EndOfTick -= OnEndOfTick;
	}

	protected override void Start ()
	{
		base.Start ();
		if (!Application.isPlaying)
		{
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		if( Application.isPlaying )
		{
			if( TimeLeft > 0 ) // don't repeat this -- stops the damn sound playing repeatedly 
			{
				// _StoppedRunningEvent fires once on a change from running to not running, such as
				// the clock staying low too long or power being lost. Finishing does not fire it,
				// because TimeLeft is zero by then.
				bool isRunning = IsRunning;
				if( !isRunning && _LastIsRunning ) // Stopped now.
				{
					if( _StoppedRunningEvent != null )
						_StoppedRunningEvent.Invoke();
				}
				_LastIsRunning = isRunning;
			}
		}
	}

	protected override void OnValidate ()
	{
		base.OnValidate ();
		// Shows the configured duration on the display whenever the component is edited.
		TimeLeft = _Duration;
	}
}
