using UnityEngine;

/// <summary>
/// Pointer that draws the eye to a widget (a button's "EmphasizerArrow", a card): Show turns it on
/// and bobs it along its local offset axis, Hide turns it off.
/// </summary>
public class UIEmphasizer : MonoBehaviour
{
	/// <summary>
	/// Direction and size of the bob, in local units.
	/// </summary>
	public Vector3 Offset = new Vector3(0f, 15f, 0f);
	public float Speed = 6f;

	private Vector3 _basePosition;
	private bool _baseKnown;

	public bool IsShown { get { return gameObject.activeSelf; } }

	public void Show()
	{
		if (!_baseKnown)
		{
			_basePosition = transform.localPosition;
			_baseKnown = true;
		}
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
	}

	public void Hide()
	{
		if (gameObject.activeSelf)
			gameObject.SetActive(false);
		if (_baseKnown)
			transform.localPosition = _basePosition;
	}

	void Update()
	{
		if (!_baseKnown)
			return;
		transform.localPosition = _basePosition + Offset * (0.5f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * Speed));
	}
}
