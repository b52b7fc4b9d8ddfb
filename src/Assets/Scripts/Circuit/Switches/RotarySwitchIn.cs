/*
 * Selects one of two inputs and routes it to the single output. ComputeOutputState returns the
 * stored state of the input whose connector index equals _SelectedInput. Each click calls Flip,
 * which advances the selection and wraps to zero after the last state mesh. Flip then goes through
 * SelectInput, which shows the matching mesh and raises _FlippedEvent.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class RotarySwitchIn : PartBase
{
	[SerializeField]
	private Transform[] _InputConnectors;
	[SerializeField]
	private Transform _OutputConnector;
	[SerializeField]
	private int _SelectedInput;
	[SerializeField]
	private GameObject[] _StateMeshes;
	[SerializeField]
	private UnityEvent _FlippedEvent;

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

	public int SelectedInput
	{
		get{return _SelectedInput;}
	}

	protected override bool ComputeOutputState ()
	{
        return LastInputStates.FirstOrDefault( i => i.ConnectorIndex == _SelectedInput ).State;
	}

	public void Flip()
	{
		// The wrap uses the number of state meshes, not NumInputs. With two meshes the selection
		// runs 0, 1, 0.
		int nextIndex = _SelectedInput + 1;
		if( nextIndex == _StateMeshes.Length )
			nextIndex = 0;
		SelectInput( nextIndex );
	}

	/// <summary>
	/// Only changes the selection and the mesh. The output is recomputed and sent onward on the
	/// next ProcessInputState call.
	/// </summary>
	public void SelectInput( int inputIndex )
	{
		if( _SelectedInput != inputIndex )
		{
			_SelectedInput = inputIndex;
			foreach( var mesh in _StateMeshes )
				mesh.SetActive( false );
			_StateMeshes[_SelectedInput].SetActive( true );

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

	protected override void OnValidate ()
	{
		base.OnValidate ();
		foreach( var mesh in _StateMeshes )
			mesh.SetActive( false );
		_StateMeshes[_SelectedInput].SetActive( true );
	}

	private void OnMouseDown()
	{
		Flip();
	}
}
