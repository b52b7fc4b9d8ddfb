/*
 * Acts as a one-shot receiver. ProcessInputState only stores the latest input level. OnEndOfTick,
 * subscribed to Circuit.EndOfTick in play mode, checks that level once per tick and moves from
 * Idle to Boom, invoking ExplodedEvent, the first time it is high. It has no outputs and forwards
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;

// the receiver in "On The Ball"
public class Explosive : CircuitElement
{
    public enum BoomState
    {
        Idle,
        Boom
    }

    [SerializeField] private Transform _InputConnector = null;

    public UnityEvent ExplodedEvent = new UnityEvent();

    /// <summary>
    /// Starts as Idle, the enum default. Boom is never left, so ExplodedEvent fires at most once
    /// per instance.
    /// </summary>
    public BoomState State { get; private set; }

    private bool _lastInputState;

    public override int NumOutputs { get { return 0; } }
    public override OutConnection[] Outgoings
    {
        get { return new OutConnection[0]; }
    }
    public override Transform[] InputConnectors { get { return new Transform[] { _InputConnector }; } }
    public override Transform[] OutputConnectors { get { return new RectTransform[0]; } } // not used

    public override int NumInputs { get { return 1; } }

    public override void ProcessInputState(InputState aInputState)
    {
        // Only the level is kept; the sender and connector are ignored, so the last call before
        // the tick ends decides.
        _lastInputState = aInputState.State;
    }

    private void OnEndOfTick()
    {
        switch (State)
        {
            case BoomState.Idle:
            {
                // A high level that has gone low again before the tick ends is not seen.
                if (_lastInputState)
                {
                    State = BoomState.Boom;
                    if (ExplodedEvent != null)
                    {
                        ExplodedEvent.Invoke();
                    }
                }

                break;
            }

            case BoomState.Boom:
                break;
        }
    }

    private void OnEnable()
    {
        if (Application.isPlaying)
        {
            Circuit.EndOfTick += OnEndOfTick;
        }
    }

    private void OnDisable()
    {
        if (Application.isPlaying && Circuit != null)
        {
            Circuit.EndOfTick -= OnEndOfTick;
        }
    }

    #region unity callbacks

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying)
        {
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Application.isPlaying)
        {
        }
    }

    #endregion
}
