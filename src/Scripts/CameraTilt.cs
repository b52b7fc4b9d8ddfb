/*
 * Tilts the camera toward the mouse. The Start coroutine first blends from the starting local
 * rotation to the mouse-driven target over a set duration. It then follows the mouse every frame
 * without end. The tilt is always added to the rotation captured at start, and roll is forced to
 * zero.
 */
using UnityEngine;
using System.Collections;

public class CameraTilt : MonoBehaviour {
    [SerializeField] private bool _Inverse;
    [SerializeField] private Vector2 _MaxTiltAngle = new Vector2(10, 10); // Specified in degrees.
    [SerializeField] private float _StartBlendDuration = 1.0f;

	// Use this for initialization
	IEnumerator Start () {
        Vector3 startEuler = transform.localEulerAngles;
        float startTime = Time.time;
        while (Time.time < startTime + _StartBlendDuration) {
            Vector3 targetEuler = ComputeTargetEuler() + startEuler;
            float percent = (Time.time - startTime) / _StartBlendDuration;
            // DeltaAngle takes the shortest signed path, so a start of 350 and a target of 5
            // blends forward through 15 degrees instead of back through 345.
            float xDelta = Mathf.DeltaAngle(startEuler.x, targetEuler.x);
            float yDelta = Mathf.DeltaAngle(startEuler.y, targetEuler.y);
            transform.localEulerAngles = new Vector3(startEuler.x + xDelta * percent, 
                                                     startEuler.y + yDelta * percent, 
                                                     0.0f);
            yield return null;
        }
        while (true) {
            transform.localEulerAngles = ComputeTargetEuler() + startEuler;
            yield return null;
        }
	}

    Vector3 ComputeTargetEuler() {
        Vector2 tiltPercent = Input.mousePosition;
        // Maps the pixel position to -1..1 across the screen: the left edge gives -1, the centre 0
        // and the right edge 1.
        tiltPercent.x = 2.0f * tiltPercent.x / Screen.width - 1.0f;
        tiltPercent.y = 2.0f * tiltPercent.y / Screen.height - 1.0f;
        if (_Inverse) tiltPercent *= -1.0f;
        // Vertical offset pitches around X and horizontal offset yaws around Y with its sign
        // flipped, so with a maximum of 10 the right edge gives -10 degrees of yaw.
        return new Vector3(tiltPercent.y * _MaxTiltAngle.y, -tiltPercent.x * _MaxTiltAngle.x, 0);
    }
}
