/*
 * Fires a spark while both its power LED and detonate LED are lit, checked each frame in Update.
 * The spark is its output, pushed on each Circuit.SignalTriggered, and it also latches a Detonated
 * flag. A dud plays a sound while sparking. WaitUntilDisarmedOrDetonated waits for power, then
 * reports Lose if it detonated or Win if power went away first.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Detonator used in multiple missions
/// </summary>
public class Detonator : PartBase 
{
	// This is an in-game detonator in the world, NOT the settings version
	
	[SerializeField] private Led       _PowerLed        = null;
	[SerializeField] private Led       _DetonateLed     = null;
    [SerializeField] private Transform _OutputConnector = null;

    /// <summary>
    /// Only switches the audio on and off; the spark and the Detonated flag are set the same way
    /// either way.
    /// </summary>
    [SerializeField] private bool      _Dud             = false;
	
    private bool     _SendSpark;
    private bool     _Detonated;
	
	public bool Detonated { get { return _Detonated; } }
	public bool Powered { get { return _PowerLed.OutputState; } }

	public override Transform[] InputConnectors { get { return new Transform[0]; } } // none
	public override Transform[] OutputConnectors { get { return new Transform[] { _OutputConnector }; } } // 0: out
	
    #region public properties

	public override int NumInputs { get { return 0; } } // 0

    #endregion

	protected override void Update()
	{
        base.Update();
		var shouldSendSpark = _PowerLed.OutputState && _DetonateLed.OutputState;
		// Audio is started or stopped only when the spark changes, not every frame.
		if (shouldSendSpark != _SendSpark)
		{
			_SendSpark = shouldSendSpark;
			if (_Dud == true)
			{
				if (_SendSpark == true)
				{
					GetComponent<AudioSource>().Play();
				}
				else
				{
					GetComponent<AudioSource>().Stop();
				}
			}
		}
		// Stays true once set, even after the LEDs go dark.
		_Detonated = _Detonated || shouldSendSpark;
    }

    protected override bool ComputeOutputState()
    {
        return _SendSpark;
    }

    void OnSignalTriggered()
    {
        // A default InputState is enough, since there are no inputs; it only pushes _SendSpark
        // out.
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

    public Coroutine WaitUntilDisarmedOrDetonated(Action<WinLoseState> winLoseAction)
    {
        return StartCoroutine(WaitUntilDisarmedOrDetonatedCr(winLoseAction));
    }

    private IEnumerator WaitUntilDisarmedOrDetonatedCr(Action<WinLoseState> winLoseAction)
    {
        while (Powered == false)
        {
            yield return null;
        }

        var ret = false;
        while (ret == false)
        {
            // The check follows a yield, so it is first made on the frame after power was seen.
            yield return null;
            
            ret = Detonated || !Powered;
        }

        // Detonation takes priority when both conditions hold in the same check.
        winLoseAction((Detonated == true) ? WinLoseState.Lose : WinLoseState.Win);
    }
}
