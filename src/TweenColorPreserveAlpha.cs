using UnityEngine;

/// <summary>
/// Colour tween of a widget that changes only red, green and blue, leaving the widget's alpha as
/// it is, so it can run beside an alpha fade.
/// </summary>
public class TweenColorPreserveAlpha : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	private UIWidget _widget;

	public Color color
	{
		get
		{
			CacheWidget();
			return null != _widget ? _widget.color : Color.white;
		}
		set
		{
			CacheWidget();
			if (null == _widget)
				return;
			Color c = value;
			c.a = _widget.color.a;
			_widget.color = c;
		}
	}

	private void CacheWidget()
	{
		if (null == _widget)
			_widget = gameObject.GetComponent<UIWidget>();
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens the object's widget from its present colour to the given one.
	/// </summary>
	public static TweenColorPreserveAlpha Begin(GameObject go, float duration, Color color)
	{
		TweenColorPreserveAlpha comp = UITweener.Begin<TweenColorPreserveAlpha>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		return comp;
	}
}
