/*
 * Shows a team presentation: tier and team name labels plus one head plate per character, scrolled
 * right to left after a fade in from black. Update moves the strip MOVE_SPEED units per second
 * until its tracked offset passes -2500, then fades to black, hides the plates and fires the
 * onFinish callback. The skip button jumps straight to that fade.
 */
using System;
using UnityEngine;

public class StorylineMultiPersonePresentationScr : MonoBehaviour {
	private const float MOVE_SPEED = 400;

	public UILabel TeamDescriptionLabel;
	public UILabel TeamNameLabel;

	public StorylineSmallPersPlate[] Plates;
	public Transform PlatesOffset;
	public Transform LeftAnchorTransform;
	/// <summary>
	/// Ends as 500 times the last plate index, e.g. 1000 for three characters; SetXOffset uses it
	/// to stop the strip once the last plate reaches the left anchor.
	/// </summary>
	private float RightPlateOffset;
	private float? _platesOffset;

	public ButtonHelper ButtonSkipAll;

	private Action _onFinish = () => { };

	void Awake() {
		ButtonSkipAll.SetOnClickDelegate(OnSkipAllReplicsClick);
	}

	public void Show(StorylineMultiPersonePresentation presentationInfo, Action onFinish) {
		TeamDescriptionLabel.text = presentationInfo.TierName;
		TeamNameLabel.text = presentationInfo.TeamName;
		// Plates must have at least as many entries as there are characters; the remaining plates
		// are deactivated.
		for (int i = 0; i < presentationInfo.Persones.Count; i++) {
			Plates[i].ShowImage(presentationInfo.Persones[i]);
			RightPlateOffset = 500 * i;
		}
		for (int i = presentationInfo.Persones.Count; i < Plates.Length; i++) {
			Plates[i].gameObject.SetActive(false);
		}
		gameObject.SetActive(true);
		_onFinish = onFinish;
		SetXOffset(1500);
		UIManager.CameraEffects.SetBaseColor(Color.black).Fade(1, 0, 0.2f, false, null);
	}

	private void OnSkipAllReplicsClick() {
		FinishPresentation();
	}

	private void SetXOffset(float x) {
		// The unclamped value keeps falling after the strip stops, so the run length stays fixed:
		// going from 1500 to below -2500 at 400 per second takes about ten seconds.
		_platesOffset = x;
		float realOffset = x;
		if (realOffset < LeftAnchorTransform.localPosition.x - RightPlateOffset) {
			realOffset = LeftAnchorTransform.localPosition.x - RightPlateOffset;
		}
		PlatesOffset.localPosition = new Vector3(realOffset, PlatesOffset.localPosition.y, PlatesOffset.localPosition.z);
	}

	public void Hide() {
		for (int i = 0; i < Plates.Length; i++) {
			Plates[i].HideAndDestroy();
		}
		gameObject.SetActive(false);
		var action = _onFinish;
		// Cleared before the call so a repeated Hide cannot fire it twice, and a callback that
		// calls Show at once keeps its new callback.
		_onFinish = () => { };
		action();
	}

	private void FinishPresentation() {
		UIManager.CameraEffects.SetBaseColor(Color.black).Fade(0, 1, 0.2f, false, Hide);
	}

	void Update() {
		if (!_platesOffset.HasValue) {
			return;
		}
		SetXOffset(_platesOffset.Value - Time.deltaTime * MOVE_SPEED);
		if (_platesOffset.Value < -2500) {
			_platesOffset = null;
			FinishPresentation();
		}
	}
}
