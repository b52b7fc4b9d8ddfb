/*
 * Acts as a NOT gate: the output is the negation of the first recorded input state, computed on
 * demand with no state of its own.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// A single-input logic "NOT gate"
/// </summary>
public class Inverter : PartBase 
{
	[SerializeField] private Transform _InputConnector = null;
	[SerializeField] private Transform _OutputConnector = null;
	
	public override Transform[] InputConnectors { get { return new Transform[] { _InputConnector }; } }
	public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }
	
    #region public properties

	public override int NumInputs { get { return 1; } }

    #endregion
    protected override bool ComputeOutputState()

	{
		// Only the first entry is read, matching the single input connector.
		return !LastInputStates.First().State;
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
