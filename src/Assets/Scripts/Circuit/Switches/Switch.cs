/*
 * A toggle switch that passes its single input through while _State is on and outputs false while
 * it is off. Clicks call Flip, which goes through SetState. SetState swaps the on and off meshes
 * and raises the matching event only when the state actually changes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class Switch : PartBase
{
	[SerializeField]
	protected Transform _InputConnector;
	[SerializeField]
	protected Transform _OutputConnector;
	[SerializeField]
	private bool _State;
	[SerializeField]
	private GameObject _OnMesh;
	[SerializeField]
	private GameObject _OffMesh;
	[SerializeField]
	private UnityEvent _SwitchedOnEvent;
   	[SerializeField]
	private UnityEvent _SwitchedOffEvent;

	public bool State
	{
		get { return _State; }
	}

    public override Transform[] InputConnectors
    {
        get { return new Transform[] { _InputConnector }; }
    }

    public override Transform[] OutputConnectors
    {
        get { return new Transform[] { _OutputConnector }; }
    }

    public override int NumInputs
    {
        get { return 1; }
    }

	protected override bool ComputeOutputState ()
	{
        // Example: switch on and input powered gives true. If either one is false, the result is
        // false.
        return _State && LastInputStates.First().State;
	}
	
	public void Flip()
	{
		SetState(!_State);
	}

	/// <summary>
	/// A new state is not sent onward here. The output follows on the next ProcessInputState call.
	/// </summary>
	public void SetState( bool newState )
	{
		if (_State != newState)
		{
			_State = newState;
            _OnMesh.SetActive(newState);
            _OffMesh.SetActive(!newState);
            if (_State && _SwitchedOnEvent != null)
                _SwitchedOnEvent.Invoke();
            else if (!_State && _SwitchedOffEvent != null)
                _SwitchedOffEvent.Invoke();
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
	/// Keeps the meshes in step with _State after inspector edits, since those edits bypass
	/// SetState.
	/// </summary>
	protected override void OnValidate ()
	{
		base.OnValidate ();
		_OnMesh.SetActive (_State);
		_OffMesh.SetActive(!_State);
	}

	private void OnMouseDown()
	{
		Flip();
	}
}
