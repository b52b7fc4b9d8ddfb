/*
 * A link that remembers the last state passed through it. While ShowCurrent is on, it animates a
 * child mesh named SegmentsBuilder.CurrentMeshName to show current flowing. ProcessInputState
 * stores the state before handing it to the base link. Update shows the mesh and scrolls its
 * texture while the state is true, and hides it otherwise.
 */
using UnityEngine;

public class Trace : DirectLinkBase
{
	[SerializeField]
	private float _ScrollSpeed = 1f;

	private MeshRenderer _TraceMeshRenderer;

	private bool _State;
	private bool _ShowCurrent;
	private float _Time;

	public bool ShowCurrent
	{
		get
		{
			return _ShowCurrent;
		}
		set
		{
			if (value != _ShowCurrent)
			{
				_ShowCurrent = value;
				// The renderer is only found in Start, so setting the flag before then just
				// records it.
				if( _TraceMeshRenderer != null )
					_TraceMeshRenderer.gameObject.SetActive( _ShowCurrent && _State );
			}
		}
	}

	protected override void Start ()
	{
		base.Start ();
		var currentMeshObj = transform.FindChild( SegmentsBuilder.CurrentMeshName );
		if (currentMeshObj != null)
		{
			currentMeshObj.gameObject.SetActive( false );
			_TraceMeshRenderer = currentMeshObj.GetComponent<MeshRenderer>();
		}
	}

	public override void ProcessInputState (InputState aInputState)
	{
		_State = aInputState.State;
		base.ProcessInputState (aInputState);
	}

	protected override void Update ()
	{
		base.Update ();
		if( Application.isPlaying && _ShowCurrent && _TraceMeshRenderer != null )
		{
			if( _State )
			{
				if( !_TraceMeshRenderer.gameObject.activeSelf )
					_TraceMeshRenderer.gameObject.SetActive( true );
				_Time += Time.deltaTime;
				// The offset grows with accumulated time, so the texture keeps scrolling along the
				// trace at _ScrollSpeed.
				_TraceMeshRenderer.material.mainTextureOffset = new Vector2( 0f, _Time * _ScrollSpeed * -1f );
			}
			else
			{
				if( _TraceMeshRenderer.gameObject.activeSelf )
					_TraceMeshRenderer.gameObject.SetActive( false );
			}
		}
	}
}
