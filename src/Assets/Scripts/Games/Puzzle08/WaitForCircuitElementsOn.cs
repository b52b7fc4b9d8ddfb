using UnityEngine;
using UnityEngine.Events;

public class WaitForCircuitElementsOn : MonoBehaviour
{
    [SerializeField] private UnityEvent _AllElementsOnEvent = new UnityEvent();
    [SerializeField] private CircuitElement[] _CircuitElements;
    [SerializeField] private float _Delay;
    [SerializeField] private bool _PulseIsOk;

    // Use this for initialization
    void Start()
    {

    }

}
