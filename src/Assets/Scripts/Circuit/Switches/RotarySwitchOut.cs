/*
 * Sends its single input to the selected outgoing connection and false to every other connection.
 * ProcessInputState forwards to each connected target on every call, without checking whether
 * anything changed. Clicks call Flip, which goes through SelectInput to cycle _SelectedOutput
 * through the state meshes and raise _FlippedEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class RotarySwitchOut : CircuitElement
{
	[SerializeField]
	private OutConnection[] _Outgoings;

	[SerializeField]
	private Transform _InputConnector;
	[SerializeField]
	private Transform[] _OutputConnectors;
	[SerializeField]
	private int _SelectedOutput;
	[SerializeField]
	private GameObject[] _StateMeshes;
	[SerializeField]
	private UnityEvent _FlippedEvent;

	public override Transform[] InputConnectors
	{
		get { return new Transform[] { _InputConnector }; }
	}
	
	public override Transform[] OutputConnectors
	{
		get { return _OutputConnectors; }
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

	public int SelectedOutput
	{
		get{return _SelectedOutput;}
	}

	public override void ProcessInputState (InputState aInputState)
	{
		// Every connected target receives a state on each call, so outputs that are not selected
		// are driven low, not left at their last value. Example: with _SelectedOutput 1 and input
		// true, three outputs receive false, true, false.
		for( int i=0; i<_Outgoings.Length; i++ )
		{
			if( _Outgoings[i].Target != null )
			{
				_Outgoings[i].Target.ProcessInputState(
					new InputState ()
					{
						Input = this,
						ConnectorIndex = _Outgoings[i].ConnectorIndex,
						State = (i==_SelectedOutput)&&aInputState.State,
					} );
			}
		}
	}

	public void Flip()
	{
		int nextIndex = _SelectedOutput + 1;
		if( nextIndex == _StateMeshes.Length )
			nextIndex = 0;
		SelectInput( nextIndex );
	}
	
	/// <summary>
	/// Only _SelectedOutput and the visible mesh change here. Targets see the new routing on the
	/// next ProcessInputState call.
	/// </summary>
	public void SelectInput( int inputIndex )
	{
		if( _SelectedOutput != inputIndex )
		{
			_SelectedOutput = inputIndex;
			foreach( var mesh in _StateMeshes )
				mesh.SetActive( false );
			_StateMeshes[_SelectedOutput].SetActive( true );
			
			if( _FlippedEvent != null )
				_FlippedEvent.Invoke();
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
	
	/// <summary>
	/// Indexes _StateMeshes with _SelectedOutput, so the serialized selection must be smaller than
	/// the mesh count.
	/// </summary>
	protected override void OnValidate ()
	{
		base.OnValidate ();
		foreach( var mesh in _StateMeshes )
			mesh.SetActive( false );
		_StateMeshes[_SelectedOutput].SetActive( true );
	}
	
	private void OnMouseDown()
	{
		Flip();
	}
}
