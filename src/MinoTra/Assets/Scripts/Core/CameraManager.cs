/*
 * While mouse control is on, tilts the rig toward the mouse and zooms the main camera with the
 * scroll wheel; otherwise it resets the rig's local rotation. The tilt is an offset added to the
 * rotation captured at Start.
 */
using UnityEngine;

public class CameraManager : MonoBehaviourSingleton<CameraManager>
{
    [SerializeField]
    AnimationCurve TiltCurve;

    [SerializeField]
    private bool _MouseControl = true;

    [SerializeField]
    private bool _Inverse;
    [SerializeField]
    private Vector2 _MaxTiltAngle = new Vector2(10f, 10f);

    [SerializeField]
    private float _MinZoom = -0.8f;

    [SerializeField]
    private float _MaxZoom = -2f;

    [SerializeField]
    private float _ZoomSpeed = 0.1f;

    private Vector3 _StartEuler;

    void Start()
    {
        _StartEuler = transform.rotation.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        if(_MouseControl)
		{
			// Rotation
            transform.eulerAngles = ComputeTargetEuler() + _StartEuler;

			// Zoom
            float scroll = Input.GetAxis("Mouse ScrollWheel");
			Vector3 cameraPosition = Camera.main.transform.localPosition;
			// Keeps z between -2 and -0.8. Mathf.Clamp takes the lower bound first, which is why
			// _MaxZoom comes first. For example, z -1 with scroll 0.1 at speed 0.1 becomes -0.99.
			cameraPosition.z = Mathf.Clamp(cameraPosition.z + scroll * _ZoomSpeed, _MaxZoom, _MinZoom);
			Camera.main.transform.localPosition = cameraPosition;
		}
		else 
		{
			transform.localEulerAngles = Vector3.zero;
		}


    }

    Vector3 ComputeTargetEuler()
    {
        Vector2 normalizedMousePos = Input.mousePosition;
        // Each screen axis is mapped to 0..1, shaped by TiltCurve, then rescaled to -1..1.
        normalizedMousePos.x = 2f * TiltCurve.Evaluate(normalizedMousePos.x / Screen.width) - 1f;
        normalizedMousePos.y = 2f * TiltCurve.Evaluate(normalizedMousePos.y / Screen.height) - 1f;

        if(_Inverse) normalizedMousePos *= -1f;

        // Mouse height pitches around x. Mouse width yaws around y with its sign flipped, so x = 1
        // gives -10 degrees at the default limit.
        return new Vector3(normalizedMousePos.y * _MaxTiltAngle.y, -normalizedMousePos.x * _MaxTiltAngle.x, 0f);

    }


    public void Blur(bool blur)
    {
    }
}
