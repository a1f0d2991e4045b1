/*
 * Moves the race camera along a cubic Bézier curve set by four BezierPoint transforms, aims it at
 * CamTarget and scales its field of view by FOVCurve. Start takes the camera from
 * RaceCameraController and integrates SpeedCurve over [0,1] to get a normalising multiplier. Each
 * DoUpdate call turns the caller's elapsed time into a fraction of Duration and advances mainStep
 * by the change, weighted by the normalised speed curve. It then hands mainStep to SetCameraProps.
 * DoUpdate relies on Start having run first, because _raceCamera and _speedCurveMuller are set
 * there.
 */
using UnityEngine;

using Racing;

[ExecuteInEditMode]
public class IntroductionPart : MonoBehaviour {
	
	public BezierPoint	Point_A;
	public BezierPoint 	Lever_A;
	public BezierPoint 	Lever_B;
	public BezierPoint	Point_B;

	public BezierPoint	CamTarget;

	public bool	DrawDebugPoints = true;

	public float Duration = 5.0f;

	Camera _raceCamera = null;

	public AnimationCurve SpeedCurve;
	public AnimationCurve FOVCurve;

	/// <summary>
	/// Rescales SpeedCurve so that its area over [0,1] becomes 1, which makes mainStep end near 1
	/// when elapsed time reaches Duration; it stays 1 until Start runs.
	/// </summary>
	float _speedCurveMuller = 1.0f;

	public float BaseFOV = 60.0f;

	// Fader parameters

	public Color FadeInColor = Color.black;
	public float FadeInDuration = 1.0f;

	public Color FadeOutColor = Color.black;
	public float FadeOutDuration  = 1.0f;

	// Debug stuff.

	public float debugStep = 0.0f;
	bool	_fadeInReady = false;
	bool	_fadeOutReady = false;

	/// <summary>
	/// Previous and current elapsed time as fractions of Duration; only their difference moves the
	/// camera.
	/// </summary>
	float	oldExternalStep = 0.0f;
	float	newExternalStep = 0.0f;

	/// <summary>
	/// Accumulated curve parameter passed to SetCameraProps; it is not clamped here, so values past
	/// 1 evaluate the Bézier polynomial beyond Point_B.
	/// </summary>
	float	mainStep = 0.0f;


	// Use this for initialization
	void Start () 
	{
		if (null == _raceCamera)
		{
			_raceCamera = RaceCameraController.raceCamera;			
		}

		float area = GetSpeedCurveArea (100);
		float pathLen = GetBezierPathLength (200);

		// computing normalization multiplier for speed curve

		_speedCurveMuller = 1.0f / area;
	}

	/// <summary>
	/// Trapezoid-rule integral of SpeedCurve over [0,1] in precission slices; a curve constant at 2
	/// gives 100 slices of 2 × 0.01, area 2, so Start sets the multiplier to 0.5.
	/// </summary>
	private float GetSpeedCurveArea (int precission)
	{
		float step = 1.0f / (float)precission;

		float area = 0f;

		float prevCurvePoint = SpeedCurve.Evaluate(0);

		for (int index = 1; index <= precission; ++index) {
			float curvePoint = SpeedCurve.Evaluate (step * index);

			area += ((prevCurvePoint + curvePoint) * 0.5f) * step;

			prevCurvePoint = curvePoint;
		}

		return area;
	}

	/// <summary>
	/// Sums chord lengths between precission + 1 evenly spaced curve parameters, so the result
	/// never exceeds the true arc length.
	/// </summary>
	private float GetBezierPathLength (int precission)
	{
		float step = 1.0f / (float)precission;

		Vector3 prevSplinePoint = Point_A.transform.position;
		float pathLength = 0f;

		// evaluating bezier path (calculating also its length)
		for (int index = 1; index <= precission; ++index) {
			Vector3 splinePoint = GetSplinePoint (Point_A.transform.position, Lever_A.transform.position, Lever_B.transform.position, Point_B.transform.position, step * index);

			pathLength += Vector3.Magnitude(prevSplinePoint - splinePoint);

			prevSplinePoint = splinePoint;
		}

		return pathLength;
	}

	/// <summary>
	/// Cubic Bézier in Bernstein form with the two middle terms factored together: t = 0 returns
	/// p0, t = 1 returns p3, and t = 0.5 returns (p0 + 3p1 + 3p2 + p3) / 8.
	/// </summary>
	public static Vector3 GetSplinePoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float step)
	{
		float t = step;

		float t2 = t*t;
		float t3 = t2 * t;

		float mt = 1.0f - t;
		float mt2 = mt * mt;
		float mt3 = mt2 * mt;

		return (mt3 * p0) + (3 * t * mt * (mt * p1 + t * p2)) + (t3 * p3);
	}

	/// <summary>
	/// Draws the curve as 100 line segments sampled at t = 0, 0.01 … 1, then the two lever handles;
	/// returns early if any control point is unset.
	/// </summary>
	void DrawGizmos()
	{

		if (null == Point_A)			return;
		if (null == Lever_A)			return;
		if (null == Lever_B)			return;
		if (null == Point_B)			return;

		Vector3	pointA = Point_A.transform.position;
		Vector3 pointB = Point_A.transform.position;

		Gizmos.color = Color.white;

		for (int i = 0;i <= 100; ++i)
		{
			pointB = GetSplinePoint(Point_A.transform.position, Lever_A.transform.position, Lever_B.transform.position, Point_B.transform.position, 0.01f * i);

			Gizmos.DrawLine(pointA, pointB);

			pointA = pointB;

		}

		Gizmos.color = Color.white;
		Gizmos.DrawLine(Point_A.transform.position, Lever_A.transform.position);
		Gizmos.DrawLine(Point_B.transform.position, Lever_B.transform.position);
	}
	/// <summary>
	/// Places the camera on the curve at step, aims it at CamTarget and sets the field of view to
	/// BaseFOV × FOVCurve(step).
	/// </summary>
	void SetCameraProps(float step)
	{
		if (null != Point_A && null != Lever_A && null != Lever_B && null != Point_B) {
			Vector3 posA = GetSplinePoint (Point_A.transform.position, Lever_A.transform.position, Lever_B.transform.position, Point_B.transform.position, step);
			
			_raceCamera.transform.position = posA;
		}

		if (null != CamTarget) {
			_raceCamera.transform.rotation = Quaternion.LookRotation (CamTarget.transform.position - _raceCamera.transform.position, Vector3.up);
		}

		float finalFOV = BaseFOV * FOVCurve.Evaluate (step);
		if (_raceCamera) {		
			_raceCamera.fov = finalFOV;
		} else if(!Application.isPlaying && null != _raceCamera) {
			_raceCamera.gameObject.GetComponent<Camera>().fov = finalFOV;
		}

		// Each fade flag fires once and is never reset. With Duration 5 and FadeOutDuration 1,
		// step 0.9 gives time 4.5, past 4, so the fade-out request gets the remaining 0.5.
		float time = step * Duration;

		if(!_fadeInReady && time < FadeInDuration)
		{
			_fadeInReady = true;
			TryToAddFader (FadeInColor, new Color(0,0,0,0), Mathf.Abs (FadeInDuration - time));	
		}

		if(!_fadeOutReady && time > (Duration - FadeOutDuration))
		{
			_fadeOutReady = true;
			TryToAddFader(new Color(0,0,0,0), FadeOutColor, Mathf.Abs (Duration - time));	
		}	


	}

	void TryToAddFader (Color fadeFrom, Color fadeTo, float duration)
	{
	}
	
	/// <summary>
	/// timeStep is total elapsed time, not a frame delta. With Duration 5, calls at 1.0 and then
	/// 1.5 give 0.2 and then 0.3, so mainStep grows by 0.1 × multiplier × SpeedCurve(0.3).
	/// </summary>
	public void DoUpdate (float timeStep)
	{
        // Keeps Duration positive so the division below is never by zero.
        if (Duration < 0.001f)
            Duration = 0.001f;

		// normalizing time to %

		timeStep /= Duration;

		// MUST HAVE
        oldExternalStep = newExternalStep;
		newExternalStep = timeStep;

		// MUST DO

		float stepOffset = ((newExternalStep - oldExternalStep) * _speedCurveMuller) * SpeedCurve.Evaluate (timeStep);

		mainStep += stepOffset;

		SetCameraProps(mainStep);

	}
	
}
