using UnityEngine;

/// <summary>
/// Skill shop's counterpart of CarParametersPlate: the selected trick's grades and scoring, drawn by
/// its own camera, shown and hidden with that camera and turned in on ShowByRotating.
/// </summary>
public class SkillParametersPlate : MonoBehaviour
{
	public SkillParameterPlate ParameterPlate;
	public Transform RotatingOffset;
	public Camera OwnCamera;

	public float _rotatingSpeed = 1.5f;

	private const float MAXOFFSET = 90.0f;
	private float _rotateStage = 1.0f;
	private bool _inShowProcess;

	public void Init(Game.TrickRef trick)
	{
		ParameterPlate.Init(trick);
	}

	public void Show()
	{
		OwnCamera.gameObject.SetActive(true);
	}

	public void Hide()
	{
		OwnCamera.gameObject.SetActive(false);
	}

	public void ShowByRotating()
	{
		_rotateStage = 0.0f;
		_inShowProcess = true;
		Update();
	}

	void Update()
	{
		if (!_inShowProcess)
			return;
		_rotateStage = Mathf.Clamp01(_rotateStage + Time.deltaTime * _rotatingSpeed);
		float angle = MAXOFFSET * (1.0f - _rotateStage);
		if (null != RotatingOffset)
			RotatingOffset.localRotation = Quaternion.Euler(new Vector3(0f, angle, 0f));
		if (_rotateStage >= 1.0f)
			_inShowProcess = false;
	}
}
