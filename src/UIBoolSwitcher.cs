using UnityEngine;

/// <summary>
/// Two-state toggle (music, sound, notifications on the settings plate): a click flips it and the
/// knob slides to the state's side; SwitchImmediate sets a state without the slide.
/// </summary>
public class UIBoolSwitcher : MonoBehaviour
{
	public enum SwitcherState
	{
		Left,
		Right
	}

	public Transform Knob;
	public Vector3 LeftPosition;
	public Vector3 RightPosition;
	public UIEventListener TouchListener;
	public float SwitchSpeed = 8f;

	public SwitcherState CurrentState { get; private set; }

	void Awake()
	{
		if (null != TouchListener)
			TouchListener.onClick += OnClick;
	}

	public void SwitchImmediate(SwitcherState state)
	{
		CurrentState = state;
		if (null != Knob)
			Knob.localPosition = TargetPosition();
	}

	public void Switch(SwitcherState state)
	{
		CurrentState = state;
	}

	private void OnClick(GameObject go)
	{
		Switch(CurrentState == SwitcherState.Left ? SwitcherState.Right : SwitcherState.Left);
	}

	private Vector3 TargetPosition()
	{
		return CurrentState == SwitcherState.Left ? LeftPosition : RightPosition;
	}

	void Update()
	{
		if (null != Knob)
			Knob.localPosition = Vector3.Lerp(Knob.localPosition, TargetPosition(), Mathf.Clamp01(Time.deltaTime * SwitchSpeed));
	}
}
