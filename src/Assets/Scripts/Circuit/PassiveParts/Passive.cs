using UnityEngine;

/// <summary>
/// This class is merely used for dummying inputs of logic gates.
/// </summary>
public class Passive : PartBase
{
	public override Transform[] InputConnectors 
	{
		get { return new Transform[0]; }
	}

	public override Transform[] OutputConnectors 
	{
		get { return new RectTransform[0]; }
	}

	public override int NumInputs 
	{
		get { return 0; }
	}

	/// <summary>
	/// There are no inputs, so the output is fixed low and LastInputStates stays null.
	/// </summary>
	protected override bool ComputeOutputState ()
	{
		return false;
	}
}
