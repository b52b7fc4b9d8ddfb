/*
 * Swaps the mouse cursor for a software-drawn animated sequence while the pointer is over this
 * object's collider, and restores the default cursor on exit.
 */
using UnityEngine;

public class AnimatedCursor : MonoBehaviour {
	[SerializeField] private Texture2D[] _Cursors;
	[SerializeField] private Vector2 _HotSpot = new Vector2(32, 16);
	[SerializeField] private float _AnimSpeed = 3.0f;

	/// <summary>
	/// Zero means the pointer is not over the object; Update animates only while this is positive.
	/// </summary>
	private float _AnimStartTime = 0;
	
	void OnMouseEnter() {
		if (_Cursors.Length > 0) {
            if (_AnimStartTime == 0) _AnimStartTime = Time.realtimeSinceStartup;
            Cursor.SetCursor(_Cursors[0], _HotSpot, CursorMode.ForceSoftware);
		}		
	}

	void OnMouseExit() {
        _AnimStartTime = 0;
        Cursor.SetCursor(null, Vector3.zero, CursorMode.ForceSoftware);
	}
	
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
		if (_AnimStartTime > 0) {
			Texture2D cursor = null;
            float tElapsed = Time.realtimeSinceStartup - _AnimStartTime;
            // With speed 3, four textures and 0.5 s elapsed, Repeat(1.5, 1) gives 0.5, so frame 2
            // is shown; Repeat stays below 1, which keeps the index inside the array.
            float tLooped = Mathf.Repeat(tElapsed * _AnimSpeed, 1.0f);
            cursor = _Cursors[Mathf.FloorToInt(tLooped * _Cursors.Length)];
            Cursor.SetCursor(cursor, _HotSpot, CursorMode.ForceSoftware);
		}
	}
}
