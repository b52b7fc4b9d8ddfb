/*
 * Models a push button that passes its single input to its output while held, or if it was pressed
 * at any time since the last circuit tick. Mouse down and up call PushDown and Release, which
 * update IsPushed and switch between three meshes. OnEndOfTick is subscribed to Circuit.EndOfTick
 * in play mode; it clears the pressed-since-tick latch and redraws the meshes against the current
 * input power.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PushButton : PartBase
{
    [SerializeField]
    private Transform _InputConnector;
    [SerializeField]
    private Transform _OutputConnector;
    [SerializeField]
    private GameObject _OnMesh;
    [SerializeField]
    private GameObject _OnNoPowerMesh;
    [SerializeField]
    private GameObject _OffMesh;
    [SerializeField]
    private UnityEvent _SwitchedOnEvent;
    [SerializeField]
    private UnityEvent _SwitchedOffEvent;

	/// <summary>
	/// Set by PushDown and cleared only in OnEndOfTick. A press and release that both fall inside
	/// one tick still make ComputeOutputState return true for that tick.
	/// </summary>
	private bool _wasPushedSinceLastTick;

    public bool IsPushed { get; private set; }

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

    /// <summary>
    /// Example: input powered and button already released but pushed earlier this tick gives true.
    /// An unpowered input gives false whatever the button does.
    /// </summary>
    protected override bool ComputeOutputState()
    {
        return (_wasPushedSinceLastTick || IsPushed) && LastInputStates.First().State;
    }

	private void OnEndOfTick()
	{
		_wasPushedSinceLastTick = false;
        SetButtonState(IsPushed);
    }

    /// <summary>
    /// The switched-on event fires only on a released-to-pushed change. Calling this again while
    /// held only re-arms the latch.
    /// </summary>
    public void PushDown()
    {
		_wasPushedSinceLastTick = true;
        if (!IsPushed)
        {
            SetButtonState(true);
            if (_SwitchedOnEvent != null)
                _SwitchedOnEvent.Invoke();
        }
    }

    public void Release()
    {
        if (IsPushed)
        {
            SetButtonState(false);
            if (_SwitchedOffEvent != null)
                _SwitchedOffEvent.Invoke();
        }
    }

    /// <summary>
    /// Powered and pushed shows the on mesh, unpowered and pushed shows the on-no-power mesh, and
    /// released shows the off mesh. Reads the first LastInputStates entry, so that array must first
    /// be filled by ProcessInputState or ForceLastInputState.
    /// </summary>
    public void SetButtonState(bool newPushedState)
    {
        IsPushed = newPushedState;
        if (IsPushed)
        {
            if (LastInputStates.First().State)
            {
                _OnMesh.SetActive(true);
                _OffMesh.SetActive(false);
                _OnNoPowerMesh.SetActive(false);
            }
            else
            {
                _OnMesh.SetActive(false);
                _OffMesh.SetActive(false);
                _OnNoPowerMesh.SetActive(true);
            }
        }
        else
        {
            _OnMesh.SetActive(false);
            _OffMesh.SetActive(true);
            _OnNoPowerMesh.SetActive(false);
        }
    }

    /// <summary>
    /// The subscription is limited to play mode, which matches the removal in OnDisable.
    /// </summary>
    void OnEnable()
    {
        if (Application.isPlaying)
            Circuit.EndOfTick += OnEndOfTick;
    }

    void OnDisable()
    {
        if (Application.isPlaying)
            Circuit.EndOfTick -= OnEndOfTick;
    }

    protected override void Start()
    {
        base.Start();
        if (!Application.isPlaying)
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

    /// <summary>
    /// Redraws the meshes without checking power, so the on-no-power mesh is always hidden after an
    /// inspector edit.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();
        _OnMesh.SetActive(IsPushed);
        _OffMesh.SetActive(!IsPushed);
        _OnNoPowerMesh.SetActive(false);
    }

  

    void OnMouseDown()
    {
        
            PushDown();
   }


  void OnMouseUp()
  {
    Release();
  }
}
