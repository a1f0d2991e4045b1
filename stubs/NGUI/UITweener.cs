// Stand-in for the NGUI UI toolkit's UITweener, the base of the tweens: sets the end value at once (on Play, or on the first frame after Begin) and stops.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;

	/// <summary>Sets the tween's value for the given point of the tween, 0 being the start and 1 the end.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Sets the end value (the start value when played in reverse) and stops.</summary>
	public void Play(bool forward)
	{
		OnUpdate(forward ? 1f : 0f, true);
		enabled = false;
	}

	/// <summary>A tween begun with Begin sets its end value on its first frame.</summary>
	void Update() { Play(true); }

	/// <summary>The object's tween of type T, added if it has none, set to run for the duration; the caller sets its end value.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.enabled = true;
		return tween;
	}
}
