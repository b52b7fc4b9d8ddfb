using UnityEngine;

/// <summary>
/// An inbetween element which passes on its state.
/// </summary>
public class Pin : CircuitElement
{
	/// <summary>
	/// Ausgehende Verbindung. Wird nur für Back-End-Zwecke gebraucht. Hat keinen Inspektor.
	/// </summary>
	[SerializeField]
	private OutConnection[] _Outgoings;

	/// <summary>
	/// The state of the pin after the last pass
	/// </summary>
	public bool CurrentState { get; private set; }

	public override Transform[] InputConnectors 
	{
		get 
		{
			return new Transform[] { GetComponent<Transform> () };
		}
	}

	public override Transform[] OutputConnectors 
	{
		get 
		{
			// One entry per outgoing connection, each being the pin's own transform, so the length
			// equals NumOutputs.
			Transform[] trans = new Transform[_Outgoings.Length];
			trans.Fill( GetComponent<Transform>() );
			return trans;
		}
	}

	public override int NumInputs 
	{
		get { return 1; }
	}

	public override int NumOutputs 
	{
		get { return _Outgoings.Length; }
	}

	public override OutConnection[] Outgoings 
	{
		get 
		{
			return (_Outgoings != null ? _Outgoings : new OutConnection[0]);
		}
	}

	/// <summary>
	/// Passes the received state to every connected target on each call, with no change check.
	/// Unconnected entries are skipped.
	/// </summary>
	public override void ProcessInputState (InputState aInputState)
	{
		CurrentState = aInputState.State;
		foreach( var outgoing in _Outgoings )
		{
			if( outgoing.Target != null )
			{
				outgoing.Target.ProcessInputState(
					new InputState () 
					{ 
						Input = this, 
						ConnectorIndex = outgoing.ConnectorIndex,
						State = aInputState.State,
					} );
			}
		}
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
