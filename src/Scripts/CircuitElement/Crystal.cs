/*
 * Divides a tick-driven input into pulses. ComputeOutputState records the input level and returns
 * the output set at an earlier end of tick. OnEndOfTick, subscribed to Circuit.EndOfTick only in
 * play mode, counts the ticks in which the input was high and raises the output for the tick in
 * which the count reaches _Divider. Start seeds the counter with _Offset, which shifts the phase
 * of the pulses.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Used as a timer: outputs a pulse every few ticks of its input
/// </summary>
public class Crystal : PartBase 
{
	[SerializeField] private Transform _InputConnector = null;
	[SerializeField] private Transform _OutputConnector = null;

	[SerializeField] private int _Divider = 10;
	[SerializeField] private int _Offset = 0;
	
	/// <summary>
	/// Starts from _Offset in play mode and wraps back to 0 when it reaches _Divider.
	/// </summary>
	private int _Counter = 0; 
	private int _LastCountedTick = 0;
	private int _LastTickOverflow = 0;
	
	private bool _LastInputState = false;

	private bool _OutputState = false;

	public override Transform[] InputConnectors { get { return new Transform[] { _InputConnector }; } } // 0: in
	public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } } // 0: out
	
    #region public properties
	
	public override int NumInputs { get { return 1; } }

    #endregion

	#region public methods
	
    #endregion
    protected override bool ComputeOutputState()
    {
        _LastInputState = LastInputStates.First().State;
        return _OutputState;
    }

    private void OnEndOfTick()
    {
        // Cleared first so that a pulse lasts only one tick.
        _OutputState = false;
        // The tick-number guard counts a high input at most once per tick value. Example with
        // divider 10 and offset 7: counted ticks take the counter to 8, 9 and 10, and on the third
        // it wraps to 0 and that tick pulses.
        if (_LastInputState && _LastCountedTick != Circuit.TickCount)
        {
            _Counter++;
            _LastCountedTick = Circuit.TickCount;
            if (_Counter >= _Divider)
            {
                _LastTickOverflow = Circuit.TickCount;
                _Counter = 0;
            }
        }

        // The pulse needs the input still high in the overflow tick.
        if (_LastInputState && _LastTickOverflow == Circuit.TickCount)
        {
            _OutputState = true;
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
            _Counter = _Offset;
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
