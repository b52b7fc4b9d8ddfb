using System.Linq;
using UnityEngine;

/// <summary>
/// A modified version of the latch that does not have to be set and reset by the same input.
/// It can be set and reset by two different inputs. Useful for more complex puzzles.
/// </summary>
public class ELatch : Switch 
{
	[SerializeField] private Transform _SetConnector = null;
	[SerializeField] private Transform _ResetConnector = null;
	
	private bool _OutputState = false;
	private bool _LastSetState = false;
	private bool _LastResetState = false;
	private bool _LastInputState = false;

	public override Transform[] InputConnectors { get { return new Transform[] { _SetConnector, _ResetConnector, _InputConnector }; } }
	public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }
	
    #region public properties
	
	public override int NumInputs { get { return 3; } }

    #endregion
    protected override bool ComputeOutputState()
    {
        // Connector 0 is set, 1 is reset, 2 is data. First throws if any of them has no recorded
        // state.
        _LastSetState = LastInputStates.First(ist => ist.ConnectorIndex == 0).State;
        _LastResetState = LastInputStates.First(ist => ist.ConnectorIndex == 1).State;
        _LastInputState = LastInputStates.First(ist => ist.ConnectorIndex == 2).State;
        return _OutputState;
    }

    private void OnEndOfTick()
    {
        // Set is tested first. With set and reset both high, the latch toggles every tick: off
        // becomes on, and on fails the set test and resets.
        if (_LastSetState && !State)
        {
            SetState(true);
        }
        else if (_LastResetState && State)
        {
            SetState(false);
        }
        // While latched, the output follows the data input, otherwise it is low. The new value is
        // returned at the next ComputeOutputState.
        _OutputState = State?_LastInputState:false;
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
