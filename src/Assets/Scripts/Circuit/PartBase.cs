using UnityEngine;
using System.Linq;

/// <summary>
/// Basis für alle Bauteile mit einem Ausgang.
/// </summary>
public abstract class PartBase : CircuitElement
{
	/// <summary>
	/// Ausgehende Verbindung. Wird nur für Back-End-Zwecke gebraucht. Hat keinen Inspektor.
	/// </summary>
	[SerializeField]
	private OutConnection _Outgoing;
	
    /// <summary>
    /// The last input states -- not used in all cases
    /// </summary>
    private InputState[] _LastInputStates;

	/// <summary>
	/// Starts at 0, so a call made while Circuit.TickCount is still 0 does not count as the first
	/// call of that tick.
	/// </summary>
	private int _lastProcessedTick;

    #region Eigenschaften

    /// <summary>
    /// Output state of this part
    /// </summary>
	public bool OutputState { get; protected set; }

    /// <summary>
    /// The last input state for this part
    /// </summary>
    public InputState[] LastInputStates 
    { 
        get
        {
            return _LastInputStates;
        }
    }

	public override int NumOutputs 
	{
		get { return 1; }
	}

    #endregion

    #region Methoden

    /// <summary>
    /// Computes the output state based on the other properties
    /// </summary>
	protected abstract bool ComputeOutputState();

    /// <summary>
    /// Creates the input array on demand with one entry per input, indexed by connector. inputPin
    /// must be in 0..NumInputs-1; with NumInputs 0 every index throws.
    /// </summary>
    public void ForceLastInputState(int inputPin, bool state)
    {
        if (_LastInputStates == null)
            _LastInputStates = Enumerable.Range(0, NumInputs).Select(i => new InputState { ConnectorIndex = i }).ToArray();
        _LastInputStates[inputPin].State = state;
    }

    #endregion

    #region Implementierung

	public override OutConnection[] Outgoings 
	{
		get 
		{
			// Returns a new array on every read. A null Target means the output is unconnected, so
			// the result is empty.
			return (_Outgoing.Target != null ? new OutConnection[] { _Outgoing } : new OutConnection[0]);
		}
	}

	public override void ProcessInputState (InputState aInputState)
	{
		// Remember whether this is the first call in the current tick.
		bool isInitialCall = false;
		// The first input of each tick always forwards the output, even when it has not changed,
		// so downstream elements get a state every tick.
		if( _lastProcessedTick != Circuit.TickCount )
		{
			_lastProcessedTick = Circuit.TickCount;
			isInitialCall = true;
		}

        if (NumInputs > 0)
        {
			// Remember the states of the inputs for the last tick
			if( _LastInputStates == null )
				_LastInputStates = Enumerable.Range( 0, NumInputs ).Select( i => new InputState() { ConnectorIndex = i } ).ToArray();
			// Stored by ConnectorIndex, so the index must be below NumInputs. A later input on the
			// same connector in the same tick overwrites the earlier one.
			_LastInputStates[aInputState.ConnectorIndex] = aInputState;
		}

		// Runs after the input is stored so ComputeOutputState sees the value that just arrived.
		bool newOutputState = ComputeOutputState ();

        // Only pass on if state has changed - can't use OutputState for this as it goes ahead of time 
        bool passOnState = isInitialCall || (newOutputState != OutputState);
		// Updated before forwarding, so a call that comes back into this part compares against the
		// new value.
		OutputState = newOutputState;
		if (_Outgoing.Target != null && passOnState) 
		{
            _Outgoing.Target.ProcessInputState(
				new InputState ()
				{
					Input = this,
					ConnectorIndex = _Outgoing.ConnectorIndex,
					State = newOutputState,
				});
		}
	}

    /// <summary>
    /// Forces a computation of the output state. Typically used to manually stimulate the circuit at the beginning.
    /// </summary>
    public void ForceComputeOutputState()
    {
        // Forwards even when the output is unchanged, and leaves the tick marker alone.
        // LastInputStates is null until an input is received or forced, so overrides that read it
        // need ForceLastInputState first.
        bool newOutputState = ComputeOutputState();
        OutputState = newOutputState;
        if (_Outgoing.Target != null)
        {
            _Outgoing.Target.ProcessInputState(
                new InputState()
                {
                    Input = this,
                    ConnectorIndex = _Outgoing.ConnectorIndex,
                    State = newOutputState
                });
        }
    }

    #endregion
}
