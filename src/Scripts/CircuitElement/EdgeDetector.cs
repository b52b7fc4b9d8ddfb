/*
 * Outputs a one-tick pulse when its single input goes high. ComputeOutputState passes the input
 * through only if both the input and the output recorded at the previous end of tick were low.
 * OnEndOfTick, subscribed to Circuit.EndOfTick in play mode, records those two values.
 */
using UnityEngine;
using System.Linq;

public class EdgeDetector : PartBase
{
    [SerializeField] private Transform _InputConnector = null;
    [SerializeField] private Transform _OutputConnector = null;

    private bool _PreviousInputState = false;
    private bool _PreviousOutputState = false;

    private bool _NextOutputState = false;

    public override Transform[] InputConnectors { get { return new Transform[] { _InputConnector }; } }
    public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }

    #region public properties


    public override int NumInputs { get { return 1; } }

    #endregion

    protected override bool ComputeOutputState()
    {
        var input = LastInputStates.First().State;
        var state = false;

        // our output is true if our input has switched from false to true
        if (_PreviousInputState == false && _PreviousOutputState == false) // if the last tick had the input true, we wont
        {
            // Example for an input of low, high, high: false, then true, then false, because the
            // input recorded at the end of the second tick was high.
            state = input;
        }
        // Kept for OnEndOfTick, which stores it as the previous output.
        _NextOutputState = state;
        return state;
    }

    private void OnEndOfTick()
    {
        _PreviousOutputState = _NextOutputState;
        _PreviousInputState = LastInputStates.First().State;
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
}
