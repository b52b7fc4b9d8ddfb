/*
 * A two-input gate whose output, from ComputeOutputState, is true only when exactly one stored
 * input state is true.
 */
using System.Linq;
using UnityEngine;

public class XORGate : PartBase
{
	[SerializeField]
	private Transform[] _InputConnectors;
	[SerializeField]
	private Transform _OutputConnector;

	public override Transform[] InputConnectors
	{
		get { return _InputConnectors; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new Transform[] { _OutputConnector }; }
	}

	public override int NumInputs
	{
		get { return 2; }
	}

	protected override bool ComputeOutputState ()
	{
        // Example: true and false gives true, while true and true or false and false give false.
        return LastInputStates.Count( i => i.State == true ) == 1;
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
		if (Application.isPlaying)
		{
		}
	}
}
