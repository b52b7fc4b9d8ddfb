/*
 * Models a power source with no inputs and an always-on output. It hooks the circuit's
 * SignalTriggered phase so it is processed during each tick.
 */
using UnityEngine;

public class Battery : PartBase
{
    [SerializeField]
    private Transform _OutputConnector;
    public override Transform[] InputConnectors { get { return new RectTransform[0]; } }
    public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }

    public override int NumInputs { get { return 0; } }

    protected override bool ComputeOutputState()
    {
        return true;
    }


    void OnSignalTriggered()
    {
        // Having no inputs, it passes a default InputState so ProcessInputState still runs once
        // per tick.
        ProcessInputState(new InputState());
    }


    private void OnEnable()
    {
        if(Application.isPlaying)
        {
            Circuit.SignalTriggered += OnSignalTriggered;
        }
    }



    private void OnDisable()
    {
        if(Application.isPlaying && Circuit != null)
        {
            Circuit.SignalTriggered -= OnSignalTriggered;
        }
    }

    protected override void Start()
    {
        base.Start();

        if(Application.isPlaying)
        {
        }
    }

    protected override void Update()
    {
        base.Update();

        if(Application.isPlaying)
        {
        }
    }
}
