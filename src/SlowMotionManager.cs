/*
 * Controls Time.timeScale from two sources: a queue of linear ramps played one after another in
 * real time, and a forced scale that overrides them. Update measures real elapsed time itself,
 * advances the front ramp and moves to the next when it finishes, applies a positive forced scale,
 * and keeps the result at 0.01 or above. Forcing a scale of 0 pauses: a pause message is broadcast
 * and the zero scale is applied a frame later, and while paused Update changes nothing.
 * fixedDeltaTime is scaled along with the time scale, starting from the value read in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Racing;



public class SlowMotionManager : MonoSingleton<SlowMotionManager>
{
    class ScaleParameters
    {
        public float realTimePassed;
        public float duration;
        public float startScale = 1f;
        public float endScale = 1f;

        public ScaleParameters(float startScale, float endScale, float duration)
        {
            this.duration = duration;
            this.startScale = startScale;
            this.endScale = endScale;
        }

        /// <summary>
        /// Interpolates linearly over unscaled seconds and clamps at the end. For example, a ramp
        /// from 1 to 0.2 over 0.5 s gives t = 0.5 and a scale of 0.6 after 0.25 s. A zero or
        /// negative duration finishes at once with endScale.
        /// </summary>
        public float IncAndGetScale(float realDT, out bool finished)
        {
            finished = false;
            if (duration <= 0)
            {
                finished = true;
                return endScale;
            }

            realTimePassed += realDT;
            if (realTimePassed > duration)
            {
                realTimePassed = duration;
                finished = true;
            }

            float t = realTimePassed / duration;
            return startScale * (1f - t) + endScale * t;
        }
    }

    LinkedList<ScaleParameters> _timescaleChain = new LinkedList<ScaleParameters>();

    float _prevRealTime;

    ScaleParameters _curChainNode;

    float _fixedDeltaTime = 0.02f;

    /// <summary>
    /// A value below zero means no forced scale, and the property reports 1 in that case.
    /// </summary>
    float _forceTimescale = -1f;
    public float forceTimescale { get { return (_forceTimescale < 0) ? 1f : _forceTimescale; } }

    bool _paused;
    public bool paused { get { return _paused; } }

    // sets; chainable ones
    public SlowMotionManager AddToChain(float startScale, float endScale, float duration)
    {
        _timescaleChain.AddLast(new ScaleParameters(startScale, endScale, duration));
        if (_curChainNode == null)
        {
            _curChainNode = _timescaleChain.First.Value;
        }
        return this;
    }

    public void ClearChain()
    {
        _timescaleChain.Clear();
        _curChainNode = null;
    }

    public void Reset()
    {
        StopForceTimeScale();
        ClearChain();
        StopCoroutine("DelayedTimescale");
    }

    public void SetForceTimeScale(float scale)
    {
        // Negative scales are treated as zero, which means pause.
        if (scale <= 0)
            scale = 0;

        bool wasPaused = _paused;
        _paused = scale <= 0;
        if (_paused && (wasPaused == false))
        {
            SendOnPauseChange(true);
            StartCoroutine("DelayedTimescale", scale);
        }
        else if (_paused == false && wasPaused)
        {
            SendOnPauseChange(false);
            // Stopping the coroutine keeps a pending zero from being applied after the resume;
            // Update applies the new value.
            _forceTimescale = scale;
            StopCoroutine("DelayedTimescale");
        }
        else
        {
            // The pause state is unchanged, so only the stored value changes and Update applies
            // it.
            _forceTimescale = scale;
        }
    }

    IEnumerator DelayedTimescale(float scale)
    {
        yield return null;     //wait for one frame as the onPause started
        _forceTimescale = scale;

        if (_forceTimescale >= 0)
            SetTimeScale(_forceTimescale);
        else
            SetTimeScale(1f);
    }

    void SendOnPauseChange(bool isPaused)
    {
        Racing.Messager.BroadcastGlobalMessage(new Racing.Events.OnRacePauseChanged() { paused = isPaused });
    }

    public void StopForceTimeScale()
    {
        StopCoroutine("DelayedTimescale");
        _forceTimescale = -1f;

        if (_paused)
        {
            _paused = false;
            SendOnPauseChange(false);
        }

        SetTimeScale(1f);
    }

    void Awake()
    {
        _fixedDeltaTime = Time.fixedDeltaTime;
        _prevRealTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        float scale = Time.timeScale;
        // While paused the chain does not advance; the real-time mark keeps following real time, so
        // the paused span is not counted after resuming.
        if (_paused)
        {
            _prevRealTime = Time.realtimeSinceStartup;
            return;
        }

        // setting timeScale is executed only in the next frame
        // also, update time property changes only in the next frame
        // so we need to calculate real delta time

        float realDT = Time.realtimeSinceStartup - _prevRealTime;
        _prevRealTime = Time.realtimeSinceStartup;

        if (_curChainNode != null)
        {
            bool finished = false;
            // When no ramp is running, scale keeps the current Time.timeScale.
            scale = _curChainNode.IncAndGetScale(realDT, out finished);
            if (finished)
            {
                _timescaleChain.RemoveFirst();
                _curChainNode = null;
            }
        }

        if (_curChainNode == null)
        {
            if (_timescaleChain.Count > 0)
            {
                _curChainNode = _timescaleChain.First.Value;
            }
        }

        // A forced 0 never reaches this check, because Update returns early while paused.
        if (_forceTimescale > 0)
            scale = _forceTimescale;

        scale = Mathf.Max(scale, 0.01f);    // at zero scale animation sleep

        if (Time.timeScale != scale)
            SetTimeScale(scale);
    }

    void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
        // For example, a base of 0.02 at scale 0.1 gives 0.002, which is raised to the 0.005
        // floor.
        Time.fixedDeltaTime = Mathf.Max(0.005f, _fixedDeltaTime * scale);
    }
}
