using System.Linq;
using UnityEngine;

/// <summary>
/// A latch is an alternate logic gate that, once it receives a high signal from its top-right pin, will not turn off
/// until it receives a high signal from its left pin. This is used in the last couple of missions. Upgraded to
/// ELatch later on.
/// </summary>
public class Latch : PartBase 
{
	[SerializeField] private Transform[] _InputConnectors = null;
	[SerializeField] private Transform _OutputConnector = null;
	
	private bool _CurrentOutputState = false;
	private bool _NextOutputState = false;
	private bool _PreviousLatchState = false;
	public override Transform[] InputConnectors { get { return _InputConnectors; } }
	public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }
	
    #region public properties
	
	public override int NumInputs { get { return 3; } }

    #endregion

    protected override bool ComputeOutputState()
    {
        // Connector 0 is clock, 1 is latch, 2 is unlatch.
        var clock = LastInputStates.First(ist => ist.ConnectorIndex == 0).State;
        var latch = LastInputStates.First(ist => ist.ConnectorIndex == 1).State;
        var unlatch = LastInputStates.First(ist => ist.ConnectorIndex == 2).State;

        // Forced low while the clock is low. On a rising edge of unlatch (low last tick, high
        // now), the next output takes the latch input. Otherwise it holds OutputState. It is
        // applied at the end of the tick.
        _NextOutputState = clock && 
            (!_PreviousLatchState && unlatch ? 
                 latch : 
                 OutputState);
        // Returns last tick's stored value, gated by the current clock.
        return clock && _CurrentOutputState;
    }

    private void OnEndOfTick()
    {
        _CurrentOutputState = _NextOutputState;
        _PreviousLatchState = LastInputStates.First(ist => ist.ConnectorIndex == 2).State;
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
}
