using UnityEngine;

/// <summary>
/// Legacy code ahead - you were warned.
/// </summary>

// This is an input-only pin. It beholds to temperature probes and the detonator wire registers mechanic, which are no longer in this game.
// It can be removed after you replace the "ControlablePin" prefabs in the brickFactory with the "ConductiveTape" prefab.
public class ControlablePin : PartBase 
{
	[SerializeField] private Transform _OutputConnector = null;
	[SerializeField] private bool _OutputState = false;
	
    /// <summary>
    /// No inputs: an empty array, matching NumInputs of 0.
    /// </summary>
    public override Transform[] InputConnectors { get { return new RectTransform[0]; } } // never use
	public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } } // 0: out
	
    #region public properties
	
	public override int NumInputs { get { return 0; } } // 0

    #endregion

	#region public methods

    /// <summary>
    /// Only stores the value. ComputeOutputState reports it.
    /// </summary>
    public void SetState(bool state)
    {
        _OutputState = state;
    }

    #endregion
    protected override bool ComputeOutputState()
    {
        return _OutputState;
    }

    /// <summary>
    /// Each circuit signal pushes the stored state on. The InputState is default because this pin
    /// has no inputs.
    /// </summary>
    private void OnSignalTriggered()
    {
        ProcessInputState(new InputState());
    }

    private void OnEnable()
    {
        if (Application.isPlaying)
        {
            Circuit.SignalTriggered += OnSignalTriggered;
        }
    }

    private void OnDisable()
    {
        // Circuit can be null when the pin is not under a board. The getter then logs an error.
        if (Application.isPlaying && Circuit != null)
        {
            Circuit.SignalTriggered -= OnSignalTriggered;
        }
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
