/*
 * Polls a list of circuit elements each frame and fires a UnityEvent once all of them have been on
 * without a break for _Delay seconds, then disables itself. If any element drops out before the
 * delay ends, the start time resets to -1.
 */
using UnityEngine;
using UnityEngine.Events;

public class WaitForCircuitElementsOn : MonoBehaviour
{
    [SerializeField] private UnityEvent _AllElementsOnEvent = new UnityEvent();
    [SerializeField] private CircuitElement[] _CircuitElements;
    [SerializeField] private float _Delay;
    [SerializeField] private bool _PulseIsOk;

    private bool[] _WasOn;
    private float _AllOnTime = -1f;

    // Use this for initialization
    void Start()
    {
        _WasOn = new bool[_CircuitElements.Length];
    }

    // Update is called once per frame
    void Update()
    {
        bool allOn = true;
        for (int i = 0; i < _CircuitElements.Length; i++)
        {
            var part = _CircuitElements[i] as PartBase;
            var pin = _CircuitElements[i] as Pin;
            // An element counts as on if it is a PartBase with OutputState set or a Pin with
            // CurrentState set. With _PulseIsOk, an element stays latched on once it has been seen
            // on.
            _WasOn[i] = (part != null && part.OutputState) || (pin != null && pin.CurrentState) || (_PulseIsOk && _WasOn[i]);
            allOn = allOn && _WasOn[i];
        }

        if (!allOn)
            _AllOnTime = -1f;
        else if (_AllOnTime < 0f)
            _AllOnTime = Time.time;

        if (allOn && Time.time - _AllOnTime >= _Delay)
        {
            _AllElementsOnEvent.Invoke();
            enabled = false;
        }
    }

}
