/*
 * Models a bar meter with one input that fills while the input is high and drains while it is low,
 * stepping once per circuit tick. ComputeOutputState stores the input for OnEndOfTick. OnEndOfTick
 * counts consecutive high or low ticks and adds or removes one bar each time a count reaches its
 * divider. UpdateBars rebuilds the bar children when their number differs from the configured
 * total, then colours them. The output is on while any bar is lit, or only when all are lit if
 * _OnWhenFull is set.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;

public class Accumulator : PartBase
{
    /// <summary>
    /// Number of bars. OnValidate keeps it at least 1, which also keeps the divisions in UpdateBars
    /// away from zero.
    /// </summary>
    [SerializeField]
    private int _TotalBarCount = 2;

    /// <summary>
    /// Total height shared by all bars and their gaps, in the bars root's local units.
    /// </summary>
    [SerializeField]
    private float _TotalBarHeight = 0.0220511f;

    [SerializeField]
    private float _BarsSpacing = 0.0006f;
    // the every X ticks to accumulate +1

    [SerializeField]
    private int _FillDivider = 1;

    /// <summary>
    /// Both dividers count consecutive ticks. With the defaults, a high input adds a bar every tick
    /// and a low input removes one every 10 ticks. A divider below 1 is never reached, because the
    /// counters only count up from zero, or from half the divider.
    /// </summary>
    [FormerlySerializedAs("_Divider")]
    [SerializeField]
    private int _DrainDivider = 10;
    // the every Z ticks to loose 1.

    [SerializeField]
    private Transform _InputConnector;
    public override Transform[] InputConnectors { get { return new Transform[] { _InputConnector }; } }

    [SerializeField]
    private Transform _OutputConnector;
    public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } }

    [SerializeField]
    private Transform _BarsRoot;

    /// <summary>
    /// Kept between 0 and _TotalBarCount by OnEndOfTick. It is serialized, so its starting value
    /// comes from the scene.
    /// </summary>
    [SerializeField]
    private int _LitBarCount;
    [SerializeField]
    private bool _OnWhenFull;

    [SerializeField]
    private Material _LitBarMaterial;
    [SerializeField]
    private Material _UnlitBarMaterial;

    [SerializeField]
    private UnityEvent _Gained1BarEvent;
    [SerializeField]
    private UnityEvent _Lost1BarEvent;

    public override int NumInputs { get { return 1; } }

    /// <summary>
    /// Besides computing output, this copies the first input's state into _LastInputState, which
    /// OnEndOfTick reads to choose between filling and draining. The output uses the bar count as
    /// it stands, so a bar gained at end of tick shows in the next computation.
    /// </summary>
    protected override bool ComputeOutputState()
    {
        _LastInputState = LastInputStates.First().State;

        if(_OnWhenFull)
            return _LitBarCount >= _TotalBarCount;

        return _LitBarCount != 0;
    }

    int _CounterFill;
    int _CounterDrain;

    bool _LastInputState;

    /// <summary>
    /// High input clears the drain counter and advances the fill counter, and low input does the
    /// reverse, so only an unbroken run at one level moves the bars. For example, with
    /// _DrainDivider 10, nine low ticks followed by one high tick drop no bar.
    /// </summary>
    private void OnEndOfTick()
    {
        if(_LastInputState == true)
        {
            _CounterDrain = 0; // reset the down counter

            _CounterFill += 1;

            if(_CounterFill == _FillDivider) // if we have also counted to the up threshold
            {
                _CounterFill = 0; // reset the up counter

                // When the meter is already full, reaching the divider only resets the counter,
                // with no bar or event.
                if(_LitBarCount < _TotalBarCount)
                {
                    _LitBarCount += 1;
                    UpdateBars();
                    if(_Gained1BarEvent != null) _Gained1BarEvent.Invoke();
                }
            }
        }
        else
        {

            _CounterFill = 0; // reset the up counter

            _CounterDrain += 1;

            if(_CounterDrain == _DrainDivider) // if we have also counted to the down threshold
            {
                _CounterDrain = 0; // reset the down counter

                if(_LitBarCount > 0) // if we aren't at the bottom
                {
                    _LitBarCount -= 1;
                    UpdateBars();
                    if(_Lost1BarEvent != null) _Lost1BarEvent.Invoke();
                }
            }
        }
    }



    /// <summary>
    /// Bars are children of _BarsRoot, lit from index 0 upward. Layout is redone only when the
    /// child count differs from _TotalBarCount.
    /// </summary>
    private void UpdateBars()
    {
        // update bars
        if(_TotalBarCount != _BarsRoot.childCount)
        {
            // remove currently existing bars
            for(int i = _BarsRoot.childCount - 1; i >= _TotalBarCount; i--)
            {
                var child = _BarsRoot.GetChild(i);
                // In edit mode nothing is removed, so extra children stay under the root; the
                // later loops still touch only the first _TotalBarCount children.
                if(Application.isPlaying)
                {
                    child.parent = null; // Getting rid of parent first as we cannot destroy a child.
                    Destroy(child.gameObject);
                }
            }

            // instantiate missing ones
            for(int i = _BarsRoot.childCount; i < _TotalBarCount; i++)
            {
                // New bars are copies of the first child, so the root must hold at least one bar.
                // SetParent with false keeps the copy's local transform.
                var copy = Instantiate(_BarsRoot.GetChild(0));
                copy.SetParent(_BarsRoot, false);
            }

            // update position and scale
            for(int i = 0; i < _TotalBarCount; i++)
            {
                var pos = _BarsRoot.GetChild(i)
                                .localPosition;

                // Bars are centred on the root with a pitch of (height + spacing) / count. For
                // example, with 2 bars the pitch is 0.0226511 / 2 = 0.01132555, so the bars sit at
                // y = -0.005662775 and +0.005662775.
                pos.y = ((_TotalBarHeight + _BarsSpacing) / _TotalBarCount) * (i - 0.5f * (_TotalBarCount - 1f));

                _BarsRoot.GetChild(i)
                         .localPosition = pos;

                var scale = _BarsRoot.GetChild(i)
                                 .localScale;

                // Each bar gets an equal share minus one gap. With the defaults that is 0.01102555
                // - 0.0006 = 0.01042555.
                scale.y = (_TotalBarHeight / _TotalBarCount) - _BarsSpacing;

                _BarsRoot.GetChild(i)
                         .localScale = scale;
            }
        }

        // update materials
        for(int i = 0; i < Mathf.Min(_LitBarCount, _TotalBarCount); ++i)
        {
            // The first min(lit, total) children get the lit material and the rest the unlit one.
            // For example, with 1 lit of 2, child 0 is lit and child 1 unlit.
            _BarsRoot.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = _LitBarMaterial;
        }
        for(int i = _LitBarCount; i < _TotalBarCount; ++i)
        {
            _BarsRoot.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = _UnlitBarMaterial;
        }
    }

    /// <summary>
    /// Subscribes only in play mode, matching the unsubscribe in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        if(Application.isPlaying)
        {
            Circuit.EndOfTick += OnEndOfTick;
        }
    }

    private void OnDisable()
    {
        if(Application.isPlaying)
        {
            Circuit.EndOfTick -= OnEndOfTick;
        }
    }

    protected override void Start()
    {
        base.Start();



        if(Application.isPlaying)
        {
            // With the default divider of 10 the counter starts at 5, so the first bar drops after
            // 5 low ticks rather than 10.
            _CounterDrain = _DrainDivider / 2; // this allows to pass a single tick if the device is initialized to full
        }


    }

    protected override void Update()
    {
        base.Update();

        if(Application.isPlaying)
        {
        }
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        // Forces at least one bar whenever the value is edited in the inspector.
        if(_TotalBarCount <= 0)
        {
            _TotalBarCount = 1;
        }
    }
}
