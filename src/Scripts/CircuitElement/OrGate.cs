/*
 * Acts as a two-input OR gate: the output is high when any recorded input state is high.
 */
using System.Linq;
using UnityEngine;

// 2 max inputs, 1 output
public class OrGate : PartBase 
{
	[SerializeField] private Transform[] _InputConnectors = null;
	[SerializeField] private Transform _OutputConnector = null;
	
	public override Transform[] InputConnectors { get { return _InputConnectors; } }
	public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }

	public override int NumInputs { get { return 2; } }

	protected override bool ComputeOutputState()
	{
		// Enumerable.Any returns false for an empty sequence, so the output is low before any
		// input is recorded.
		return LastInputStates.Any(i => i.State);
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
