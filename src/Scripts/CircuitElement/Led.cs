/*
 * Lights when its input is high and passes the same level on to its optional output connector.
 * OnEndOfTick, subscribed to Circuit.EndOfTick in play mode, compares OutputState with the last
 * level it drew. Only on a change does it swap the on and off meshes and fire the rising or
 * falling edge event. Other parts read its OutputState, for example as power or trigger signals.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// One output connector.
/// Renders the on or off light mesh depending on state.
/// </summary>
public class Led : PartBase 
{
    [SerializeField] private Transform _InputConnector  = null;
    [SerializeField] private Transform _OutputConnector = null;
    [SerializeField] private GameObject _OnMesh         = null;
    [SerializeField] private GameObject _OffMesh        = null;
    [SerializeField] private UnityEngine.Events.UnityEvent _RisingEdgeEvent  = null;
    [SerializeField] private UnityEngine.Events.UnityEvent _FallingEdgeEvent = null;

    /// <summary>
    /// Starts false, so an LED that begins low gets no mesh swap or event until it first goes high.
    /// </summary>
    private bool _lastOutputState = false;

    public override Transform[] InputConnectors { get { return new Transform[] { _InputConnector }; } }

    /// <summary>
    /// Without an output connector the LED is an end point and reports no output connectors.
    /// </summary>
    public override Transform[] OutputConnectors { get { return _OutputConnector != null ? new Transform[] { _OutputConnector } : new RectTransform[0]; } }
	
    public override int NumInputs { get { return 1; } }

    protected override bool ComputeOutputState()
    {
        //If connected, send state to output connector
        return LastInputStates.First().State;
    }

    private void OnEndOfTick()
    {
        // Only change the visuals if the OutputState has changed
        if (_lastOutputState != OutputState)
        {
            _lastOutputState = OutputState;
            // Both meshes are set on every change, so exactly one of them is shown.
            _OnMesh.SetActive(OutputState);
            _OffMesh.SetActive(!OutputState);
            if (OutputState)
            {
                if (_RisingEdgeEvent != null)
                {
                    _RisingEdgeEvent.Invoke();
                }
            }
            else
            {
                if (_FallingEdgeEvent != null)
                {
                    _FallingEdgeEvent.Invoke();
                }
            }
        }
    }

    private void OnEnable()
    {
        if (Application.isPlaying)
        {
            Circuit.EndOfTick += OnEndOfTick;
        }
    }

    private void OnDisable()
    {
        if (Application.isPlaying && Circuit != null)
        {
            Circuit.EndOfTick -= OnEndOfTick;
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
