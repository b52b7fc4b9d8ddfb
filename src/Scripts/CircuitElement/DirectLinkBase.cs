/*
 * Forwards a signal from whatever element points at it to one connector of one target. It rewrites
 * the InputState so the target sees the link as its source on _Outgoing.ConnectorIndex. Its
 * connectors are borrowed: the input is found by scanning the scene for an element whose Outgoings
 * lists this link at connector 0, and the output is the target's input connector.
 */
using UnityEngine;

/// <summary>
/// Links connect one part to one connector on the other.
/// Pin / conductive tape is an example
/// </summary>
public class DirectLinkBase : CircuitElement 
{
    // ConductivePin and ConductiveTape are used.

	#region attributes

	[SerializeField] private OutConnection _Outgoing = new OutConnection();

	#endregion

	public OutConnection Outgoing
	{
		get
		{
            return _Outgoing;
		}
	}

	public override Transform[] InputConnectors
	{
		get
        {
            // Matches by struct equality on target and index. The matching element's position in
            // its Outgoings array is then used as its output connector index.
            var foundIncoming = CircuitryEditorUtils.FindOutgoing(new OutConnection(this, 0));
		    return new Transform[] { foundIncoming.Target.OutputConnectors[foundIncoming.ConnectorIndex] };
        }
	}

	public override Transform[] OutputConnectors
	{
		get
		{
		    if (_Outgoing.Target.InputConnectors.Length <= _Outgoing.ConnectorIndex)
		    {
                // Logs the out-of-range index and connector count before indexing.
                Debug.Log("\"" + name + "\" out target at index " + _Outgoing.ConnectorIndex + " is \"" + _Outgoing.Target.name + "\" has " + _Outgoing.Target.InputConnectors.Length +" out connector(s)");
            }
            return new[] { _Outgoing.Target.InputConnectors[_Outgoing.ConnectorIndex] };
		}
	}
	
    #region public properties

	public override int NumInputs { get { return 1; } }
	public override int NumOutputs { get { return 1; } }
	public override OutConnection[] Outgoings
	{
		get
		{
			// With no target it reports no outgoing connection, rather than one with a null
			// target.
			if (_Outgoing.Target != null)
			{
				return new[] { _Outgoing };
			}

			return new OutConnection[0];
		}
	}

    #endregion

    #region public methods

    // propagate to following circuit elements
	public override void ProcessInputState(InputState aInputState)
	{
            // Only the level is carried over; Input and ConnectorIndex are replaced.
            _Outgoing.Target.ProcessInputState(new InputState
            {
                Input = this,
                ConnectorIndex = _Outgoing.ConnectorIndex,
                State = aInputState.State
            });
	}
	
	#endregion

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
