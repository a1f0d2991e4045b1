/*
 * Shows the time left until a target moment in the UILabel on the same object and refreshes it
 * every frame. Show sets the target and the outer format, then enables and activates the object.
 * UpdateText builds either a localized days/hours/minutes/seconds string or an h:mm:ss string and
 * wraps it in the outer format. Once the target has passed, the label is empty and OnFinishAction
 * is called once and then cleared.
 */
using System;
using UnityEngine;

public class SelfCountdownLabel : MonoBehaviour
{
    public bool DMHSFormat;
    public Action OnFinishAction;

    private string _strFormat = "{0}";
    
    private System.DateTime _time;
    private UILabel _ownLabel;

	/// <summary>
	/// Fetches the label on first use, so Show works even before Update has run.
	/// </summary>
	void CheckInit()
	{
		if (null != _ownLabel)
			return;
		
		_ownLabel = gameObject.GetComponent<UILabel>();
		if (null == _ownLabel)
			Debug.LogError("SelfCountdownLabel can't find own label");
	}
	
	public void Show(DateTime time)
	{
		Show(time, "{0}");
	}

    public void Show(DateTime time, string stringFormat)
	{
		_time = time;
		_strFormat = stringFormat;
		CheckInit();
        // Renders the text right away, so the label is correct before the next frame.
        Update();

        enabled = true;
        gameObject.SetActive(true);
	}

    public void Hide()
    {
        gameObject.SetActive(false);
    }

	void Update()
	{
		CheckInit();

        UpdateText();
	}

    void UpdateText()
    {
        // Without a label, the object deactivates itself instead of updating.
        if (null == _ownLabel)
        {
            gameObject.SetActive(false);
            return;
        }

        TimeSpan t = _time - Env.playTime.UtcNow;
        string _value = string.Empty;
        // When the remaining time is negative, the text stays empty.
        if (t.TotalMilliseconds >= 0.0)
        {
            if (DMHSFormat)
            {
                string d = Zenmetor.Localization.Strings.GetParticularString("TimeFormat_dhms", "{0}d {1:00}h {2:00}m {3:00}s");
                string h = Zenmetor.Localization.Strings.GetParticularString("TimeFormat_dhms", "{0}h {1:00}m {2:00}s");
                string m = Zenmetor.Localization.Strings.GetParticularString("TimeFormat_dhms", "{0}m {1:00}s");
                string s = Zenmetor.Localization.Strings.GetParticularString("TimeFormat_dhms", "{0}s");

                // Days are taken from the truncated total, while hours, minutes and seconds are
                // the leftover parts. With the fallback patterns, 1 d 2 h 3 m 4 s shows as "1d 02h
                // 03m 04s", and 45 s shows as "45s".
                int days = (int)t.TotalDays;
                int hours = t.Hours;
                int minutes = t.Minutes;
                int seconds = t.Seconds;

                if (days > 0)
                {
                    _value += string.Format(d, days, hours, minutes, seconds);
                }
                else if (hours > 0)
                {
                    _value += string.Format(h, hours, minutes, seconds);
                }
                else if (minutes > 0)
                {
                    _value += string.Format(m, minutes, seconds);
                }
                else {
                    _value += string.Format(s, seconds);
                }
                _value = string.Format(_strFormat, _value);
            }
            else
            {
                // Hours are the truncated total and are left out when zero: 26 h 5 m 9 s shows as
                // "26:05:09", and 5 m 9 s shows as "05:09".
                int hours = (int)t.TotalHours;
                if (hours != 0)
                    _value = _value + hours.ToString() + ":";
                _value += string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
                _value = string.Format(_strFormat, _value);
            }

        }
        _ownLabel.text = _value;
        // Since the callback is cleared after it runs, it fires only once per assignment.
        if (OnFinishAction != null && _time <= Env.playTime.UtcNow)
        {
            OnFinishAction();
            OnFinishAction = null;
        }
    }
}
