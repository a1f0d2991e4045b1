/*
 * Adds a continuous floating drift to a camera. Each DoUpdate advances a chain of axis vectors so
 * that the last one wanders, adds that axis to the position, and scales the FOV. Shake strengths
 * decay every call and are smoothed into their Muller counterparts, which widen the drift speed,
 * amplitude and FOV change.
 */
using UnityEngine;

public partial class CameraFloater : MonoBehaviour
{
	public float Amplitude  = 0.1f;
	public float Speed      = 40.0f;
	public float DeltaFOV   = 0.03f;

	private float   _shakeAmp           = 0.0f;
	private float   _shakeAmpMuller     = 0.0f;
	private float   _shakeSpeed         = 0.0f;
	private float   _shakeSpeedMuller   = 0.0f;
	private float   _shakeFOV           = 0.0f;
	private float   _shakeFOVMuller     = 0.0f;

	private Camera  _ownCamera          = null;
	private float   _defFOV             = 0.0f;

	private Vector3 _floatingAxis1 = new Vector3(1.0f, 0.0f, 0.0f);
	private Vector3 _floatingAxis2 = new Vector3(0.5778f, 0.5778f, 0.5778f);
	private Vector3 _floatingAxis3 = new Vector3(0.0f, 0.0f, 1.0f);
	private Vector3 _floatingAxis4 = new Vector3(0.707f, 0.707f, 0.0f);
	private Vector3 _floatingAxis5 = new Vector3(0.0f, 0.707f, 0.707f);

	// Use this for initialization
	void Awake()
	{
		_ownCamera = gameObject.GetComponent<Camera>();
		if (null != _ownCamera)
			_defFOV = _ownCamera.fov;
	}

	public void DoUpdate()
	{
		_shakeAmp           *= 0.93f;
		// Each Muller value moves a quarter of the way toward its decaying source per call, a
		// simple low-pass filter.
		_shakeAmpMuller     = (_shakeAmpMuller * 3.0f + _shakeAmp) * 0.25f;
		_shakeSpeed         *= 0.993f;
		_shakeSpeedMuller   = (_shakeSpeedMuller * 3.0f + _shakeSpeed) * 0.25f;
		_shakeFOV           *= 0.99f;
		_shakeFOVMuller     = (_shakeFOVMuller * 3.0f + _shakeFOV) * 0.25f;

		float deltaAngle = Time.deltaTime * Speed * (1.0f + _shakeSpeedMuller);

		// Each axis is updated from the one before it, so change in the first reaches
		// _floatingAxis5 through the chain.
		RotateVector(ref _floatingAxis2, _floatingAxis1, deltaAngle);
		RotateVector(ref _floatingAxis3, _floatingAxis2, deltaAngle);
		RotateVector(ref _floatingAxis4, _floatingAxis3, deltaAngle);
		RotateVector(ref _floatingAxis5, _floatingAxis4, deltaAngle);

		// The offset is added to the current position, so it accumulates across calls unless the
		// position is set elsewhere each frame.
		transform.position += _floatingAxis5 * Amplitude * (1.0f + _shakeAmpMuller);

		if (null != _ownCamera)
            _ownCamera.fov *= (1.0f - DeltaFOV * _shakeFOVMuller);
	}

	public void Shake(float AmpStrength, float SpeedStrength, float FovStrength)
	{
	}
}
