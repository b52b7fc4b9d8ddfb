/*
 * Models a two-input AND gate whose output is on only when every input state it last received is
 * on.
 */
using System.Linq;

using UnityEngine;

public class AndGate : PartBase
{
    [SerializeField]
    private Transform[] _InputConnectors;
    public override Transform[] InputConnectors { get { return _InputConnectors; } }

    [SerializeField]
    private Transform _OutputConnector;
    public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }

    public override int NumInputs { get { return 2; } }

    protected override bool ComputeOutputState()
    {
        // All returns true on an empty sequence, so the output is on when no input states are
        // present.
        return LastInputStates.All(i => i.State);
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
