using UnityEngine;

/// <summary>
/// Checks one flash per frame against the main camera frustum and shows it only when it is in view.
/// </summary>
public class PhotoFlashController : MonoBehaviour {

	public GameObject[] Flashes;

	private int _currentFlash;
	private bool _visibilityCheckStarted;

	private Plane[] _cameraPlanes;

	private bool IsVisibleFrom(Renderer renderer, Camera camera)
	{ 
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, renderer.bounds); 
	}
	
	private void StartFlashVisibilityCheck() {
		_currentFlash = 0;
		_visibilityCheckStarted = true;

		// The frustum is captured once per pass, so camera movement during a pass shows up only on
		// the next pass.
		_cameraPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
	}

	private void VisibilityCheckFinished() {
		StartFlashVisibilityCheck();
	}

	private void Start () {
		StartFlashVisibilityCheck();
	}

	private void Update () {
		if(!_visibilityCheckStarted) {
			return;
		}

		if(_currentFlash >= Flashes.Length) {
			VisibilityCheckFinished();
			return;
		}

		GameObject currentFlash = Flashes[_currentFlash];
		++_currentFlash;

		// A flash whose parent is inactive is skipped and keeps its last visibility state.
		if(!currentFlash.transform.parent.gameObject.activeSelf) {
			return;
		}

		// Each flash needs a collider, since its bounds are used for the test.
		// An inactive collider reports empty bounds, so the flash is activated before the test.
		currentFlash.SetActive(true);
		bool visible = GeometryUtility.TestPlanesAABB(_cameraPlanes, currentFlash.collider.bounds);

		currentFlash.SetActive(visible);
	}
}
