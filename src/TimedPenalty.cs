/*
 * Base for penalties that last a set time. Apply starts the timer, and Update adds frame time
 * while it is active. Once the elapsed time reaches the duration, the subclass's OnPenaltyTimeUp
 * runs once and the penalty goes inactive.
 */
using UnityEngine;

public abstract class TimedPenalty : MonoBehaviour 
{
    private bool _isActive;
    private float _duration; // in seconds
    private float _timeElapsed;
    
    public virtual void Apply()
    {
        _isActive = true;
        _timeElapsed = 0f;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public float GetDuration()
    {
        return _duration;
    }

    public void SetDuration(float duration)
    {
        _duration = duration;
    }

    protected abstract void OnPenaltyTimeUp();

    protected virtual void Update ()
	{
        if (!IsActive())
        {
            return;
        }

        _timeElapsed += Time.deltaTime;
        // With the default duration of 0, time is up on the first Update after Apply.
        if (_timeElapsed >= _duration)
        {
            OnPenaltyTimeUp();
            _isActive = false;
        }
	}
}
