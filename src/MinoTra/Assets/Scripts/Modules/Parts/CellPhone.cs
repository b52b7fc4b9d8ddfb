/*
 * Models a timer part with no inputs. Update counts real seconds in StandBy until _Duration, shows
 * an incoming call, counts _RingDuration seconds more, then enters Boom; from then on the output
 * is on while the circuit is ticking. It joins SignalTriggered to be processed each tick.
 * SetConnectionError, run as a coroutine, moves the part to Disarmed with beeps and messages,
 * which ends the output and stops the countdown.
 */
using System.Collections;

using UnityEngine;

public class CellPhone : PartBase
{
    [SerializeField]
    private Transform _OutputConnector;
    public override Transform[] InputConnectors { get { return new RectTransform[0]; } }
    public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }


    [SerializeField]
    private TextMesh _DisplayText;

    [SerializeField]
    private int _Duration = 300;

    [SerializeField]
    private int _RingDuration = 2;

    [SerializeField]
    private AudioClip _Beep;

    private float _StandbyTimer;

    private float _RingingTimer;

    enum State
    {
        StandBy,
        Ringing,
        Disarmed,
        Boom,
    }

    private State _CurrentState;

    public override int NumInputs
    {
        get
        {
            return 0;
        }
    }

    protected override bool ComputeOutputState()
    {
        // With the defaults, 300 s of standby plus 2 s of ringing turn the output on about 302 s
        // after Start. Turning heartbeats off turns the output off again.
        return Circuit.Heartbeats && _CurrentState == State.Boom;
    }

    /// <summary>
    /// Having no inputs, it passes a default InputState so ProcessInputState runs once per tick.
    /// </summary>
    void OnSignalTriggered()
    {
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
        base.Start();

        if(Application.isPlaying)
        {
            _StandbyTimer = 0f;
            _CurrentState = State.StandBy;
        }


    }

    protected override void Update()
    {
        base.Update();

        if(Application.isPlaying)
        {
            // The timers use Time.deltaTime, not circuit ticks, so FastForward does not speed them
            // up. Disarmed and Boom have no case, so once reached they never change here.
            switch(_CurrentState)
            {
                case State.StandBy:
                    {
                        _StandbyTimer += Time.deltaTime;

                        if(_StandbyTimer >= _Duration)
                        {
                            _CurrentState = State.Ringing;
                            _RingingTimer = 0f;
                            _DisplayText.text = "Incoming Call";
                        }

                        break;
                    }

                case State.Ringing:
                    {
                        _RingingTimer += Time.deltaTime;

                        if(_RingingTimer >= _RingDuration)
                        {
                            _CurrentState = State.Boom;
                            
                            _DisplayText.text = "Connected";
                        }

                        break;
                    }
            }
        }

    }

    /// <summary>
    /// Needs an AudioSource on the same object. The state changes only after the first 0.5 s wait,
    /// so until then the countdown still runs and Boom can still be reached.
    /// </summary>
    public IEnumerator SetConnectionError()
    {
        yield return new WaitForSeconds(0.5f);

        GetComponent<AudioSource>().PlayOneShot(_Beep);

        // Leaving Boom turns ComputeOutputState false, and Update stops advancing any timer.
        _CurrentState = State.Disarmed;

        _DisplayText.text = "Device Error...";

        yield return new WaitForSeconds(2f);


        GetComponent<AudioSource>().PlayOneShot(_Beep);

        _DisplayText.text = "Device Lost...";
    }
}
