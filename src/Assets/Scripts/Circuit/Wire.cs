using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
/// Represents on physical wire in the circuit.
/// </summary>
public class Wire : DirectLinkBase
{
	/// <summary>
	/// Keeps values saved under the field's former name.
	/// </summary>
	[FormerlySerializedAs("Cutable")]
	[SerializeField]
	private bool _Cutable;

	[SerializeField]
	private AudioClip[] _CuttingSounds;

	// Add a listener to this event in order to receive notifications!
	[SerializeField]
	private UnityEvent _CutEvent;

	private bool _EventsSetup;

    #region Eigenschaften

	public bool Cutable
	{
		get
		{
			return _Cutable;
		}
		set
		{
			_Cutable = value;
		}
	}

	/// <summary>
	/// Bestimmt, ob die Leitung abgeschnitten worden ist
	/// </summary>
	/// <value><c>true</c> if this instance is cut; otherwise, <c>false</c>.</value>
	public bool IsCut { get; private set; }

    #endregion

    #region Methoden

	/// <summary>
	/// Schneidet die Leitung ab, wenn diese schneidbar ist, andernfalls bleibt sie unverändert.
	/// </summary>
	/// <returns>Bestimmt, ob die Leitung abgeschnitten worden ist</returns>
    public bool Cut()
    {
		// Cuts only once. Returns true for a wire already cut and false for one that cannot be
		// cut.
		if( _Cutable && !IsCut )
		{
			IsCut = true;
			if( _CutEvent != null )
				_CutEvent.Invoke();
			
			var audioSource = GetComponent<AudioSource>();
			// The sound needs an AudioSource and at least one clip.
			if( audioSource != null && _CuttingSounds.Length > 0 )
			{
				audioSource.PlayOneShot( _CuttingSounds[ Random.Range( 0, _CuttingSounds.Length ) ] );
			}
		}
		return IsCut;
    }

    #endregion

    #region Implementierung

	public override void ProcessInputState (InputState aInputState)
	{
        // Outgoing.Target is used without a null check, so the wire must be connected. Cutting
        // sends nothing by itself; the output turns low with the next input.
        Outgoing.Target.ProcessInputState (
			new InputState () 
			{ 
				Input = this,
				ConnectorIndex = Outgoing.ConnectorIndex,
                State = aInputState.State && !IsCut// Set state to off if cut.
			} );
	}

	// Sollte nur einmalig aufgerufen werden nachdem der Circuit fertig aufgebaut ist.
	private void SetupEvents()
	{
		// Replaces each button's onClick completely, dropping listeners set in the Inspector. Any
		// segment cuts the whole wire but only hides its own image.
		foreach( var button in GetComponentsInChildren<Button>() )
		{
			// Make each button appear like one whole wire.
			var clickEvent = new Button.ButtonClickedEvent();
			var segmentImage = button.GetComponent<Image>();
			clickEvent.AddListener( () => 
		    {
				if (Cut())
				{
					segmentImage.color = new Color( 0f, 0f, 0f, 0f );
				}
			} );
			button.onClick = clickEvent;
		}
	}

	protected override void Start ()
	{
		base.Start ();
		if (!Application.isPlaying)
		{
		}
	}

	protected override void Update ()
	{
		base.Update ();
		if (Application.isPlaying)
		{
			// Deferred to the first play-mode Update; the flag makes it run once.
			if( !_EventsSetup )
			{
				_EventsSetup = true;
				SetupEvents();
			}

			if( _Cutable && Input.GetMouseButtonDown( 0 ) )
			{
			}
		}
	}

	private void OnMouseDown()
	{
		if( Input.GetKey("mouse 0") )
		{
			print("Box Clicked!");
		}
	}

    #endregion
}
