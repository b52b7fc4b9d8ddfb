/*
 * Models a buzzer that follows its single input and reacts to changes at the end of each tick. A
 * rising or falling edge sets the animator's Buzz flag and invokes the matching event. When the
 * circuit's heartbeats are switched off, it forces the buzzer off and raises the falling-edge
 * event, whatever the current state.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.Events;

public class Buzzer : PartBase
{
    [SerializeField]
    private Transform _InputConnector;
    public override Transform[] InputConnectors { get { return new Transform[] { _InputConnector }; } }
    public override Transform[] OutputConnectors { get { return new RectTransform[0]; } }

    [SerializeField]
    private UnityEvent _RisingEdgeEvent;
    [SerializeField]
    private UnityEvent _FallingEdgeEvent;

    [SerializeField]
    private Animator _BuzzerAnimator;

    public override int NumInputs { get { return 1; } }

    protected override bool ComputeOutputState()
    {
        // The output is simply the first input's state.
        return LastInputStates.First().State;
    }

    bool _lastOutputState = false;

    private void OnEndOfTick()
    {
        // Compares against the state seen at the previous end of tick, so a steady input fires
        // nothing and each change fires once. Because _lastOutputState starts false, the first
        // true output counts as a rising edge.
        if(_lastOutputState != OutputState) // relevant
        {
            _lastOutputState = OutputState;

            if(OutputState == true)
            {
                if(_BuzzerAnimator != null)
                    _BuzzerAnimator.SetBool("Buzz", true);

                if(_RisingEdgeEvent != null)
                    _RisingEdgeEvent.Invoke();
            }
            else
            {
                if(_BuzzerAnimator != null)
                    _BuzzerAnimator.SetBool("Buzz", false);

                if(_FallingEdgeEvent != null)
                    _FallingEdgeEvent.Invoke();
            }
        }
    }

    private void OnEnable()
    {
        if(Application.isPlaying)
        {
            Circuit.EndOfTick += OnEndOfTick;
            Circuit.OnDeactivateHeartbeats += OnDeactivateHeartbeats;
        }
    }

    private void OnDisable()
    {
        if(Application.isPlaying)
        {
            Circuit.EndOfTick -= OnEndOfTick;
            Circuit.OnDeactivateHeartbeats -= OnDeactivateHeartbeats;
        }
    }

    protected override void Start()
    {
        base.Start();

        if(Application.isPlaying)
        {
        }
    }

    protected override void Update()
    {
        base.Update();

        if(Application.isPlaying)
        {
        }
    }

    /// <summary>
    /// Handles heartbeats being switched off; it does not check the current output first.
    /// </summary>
    void OnDeactivateHeartbeats()
    {
        if(_BuzzerAnimator != null)
            _BuzzerAnimator.SetBool("Buzz", false);

        if(_FallingEdgeEvent != null)
            _FallingEdgeEvent.Invoke();
    }
}
