/*
 * Runs a circuit's clock. While heartbeats are on, Update turns frame time into fixed-rate ticks,
 * and each tick raises BeginOfTick, SignalTriggered and EndOfTick in that order for the parts to
 * react. Changing Heartbeats raises the activate or deactivate event only on an actual change.
 * Explosives among the children are wired at Start to report a loss, after which ticking stops
 * unless _StopHeartbeatsOnLose is cleared.
 */
using UnityEngine;

public delegate void SimpleHandler();

public class Circuit : MonoBehaviour
{
    public event SimpleHandler BeginOfTick;
    public event SimpleHandler EndOfTick;
    public event SimpleHandler SignalTriggered;

    public event SimpleHandler WinCallback;
    public event SimpleHandler LoseCallback;

    public event SimpleHandler OnActivateHeartbeats;
    public event SimpleHandler OnDeactivateHeartbeats;

    public bool FastForward { get; set; }

    [SerializeField]
    private bool _Heartbeats = true;
    /// <summary>
    /// The events fire before the field is written, so a handler that reads Heartbeats still sees
    /// the old value.
    /// </summary>
    public bool Heartbeats { get { return _Heartbeats; } set { if(_Heartbeats != value) { if(value && OnActivateHeartbeats != null) OnActivateHeartbeats(); else if(!value && OnDeactivateHeartbeats != null) OnDeactivateHeartbeats(); } _Heartbeats = value; } }

    [SerializeField]
    private float _Frequency = 10f;
    public float Frequency { get { return _Frequency; } }

    public bool IsPlaying { get; private set; }

    public int TickCount { get; internal set; }

    float _Timer = 0f;
    Timer[] _AllTimers;

    [SerializeField]
    private bool _StopHeartbeatsOnWin = true;
    [SerializeField]
    private bool _StopHeartbeatsOnLose = true;

    /// <summary>
    /// Raises WinCallback, then keeps ticking only if _StopHeartbeatsOnWin is false.
    /// </summary>
    void Win()
    {
		if(WinCallback != null) 
			WinCallback();
        Heartbeats = !_StopHeartbeatsOnWin;
    }

    void Lose()
    {
		if(LoseCallback != null) 
			LoseCallback();
        Heartbeats = !_StopHeartbeatsOnLose;
    }

	void Awake()
    {
        MetaGame.InsureLoaded(); // Insure that meta game is loaded otherwise we can't get special game state!
    }


    void Start()
    {
        Explosive[] explosives = GetComponentsInChildren<Explosive>();

        foreach(Explosive explosive in explosives)
        {
            // Each exploding child calls Lose on its own.
            explosive.ExplodedEvent.AddListener(() => { Lose(); });
        }
    }

    void Update()
    {
        if(Heartbeats)
        {
            float dt = Time.deltaTime;

            // Fast forward scales elapsed time by 10, giving ten times as many ticks per second.
            if(FastForward)
                dt *= 10f;

            _Timer += dt;

            // Fixed step. At the default 10 Hz the step is 0.1 s, so a 0.25 s frame runs two ticks
            // and carries 0.05 s over. A zero frequency gives an infinite step, so no ticks run.
            float delta = 1f/_Frequency;

            while(_Timer >= delta)
            {
                _Timer -= delta;

                TickCount++;

                if(BeginOfTick != null) BeginOfTick();
                if(SignalTriggered != null) SignalTriggered();
                if(EndOfTick != null) EndOfTick();
            }
        }
    }

}
