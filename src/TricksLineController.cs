/*
 * Feeds queued trick profiles to a fixed set of trick lines and drives them each frame.
 * SetAllTricks takes the queue and loads a trick into each line while the queue lasts; when a line
 * finishes it calls OnTrickProcessFinish, which pops the front of the queue and shows it on the
 * matching component of that line. DoUpdate forwards the track position to each active component,
 * and IsCurrentTrick answers the lines' input checks against the trick set by SetCurrentTrick.
 * OnPilotPerformInput tints the button glow and plays flashes for the player's inputs.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;
using Racing;
using Racing.Events;

public class TricksLineController : MonoBehaviour
{	
    public List<TricksLineBase> TrickLines;

    List<PhaseInputProfile> _tricksInfoStack;
    PhaseInputProfile _currentTrickInfo;

    public ParticleSystem FlashEffect;
    public ParticleSystem Sparks;
    public ParticleSystem PerfectFlashEffect;

    public ParticleSystem BlueFireEffect;
    public ParticleSystem BlueFireLong;

    public UISprite TrickButtonGlow;

    float _lastPosition;

    void Awake() {
        _lastPosition = 0f;
    }

    protected void OnPilotPerformInput( OnPilotPerformInput msg )
    {
        // Only the player's non-gas inputs give visual feedback.
        if( !msg.vehicle.IsPlayer() || msg.gas )
            return;

        TrickButtonGlow.gameObject.SetActive(true);
        TrickButtonGlow.animation.Stop();
        // set glow color
        switch(msg.zone)
        {
            case TapZone.PERFECT:
                TrickButtonGlow.color = new Color(0.5f, 1f, 0.5f, 0.8f);
                TrickButtonGlow.animation.Play();
                break;
            // UNDEFINED makes the glow fully transparent and plays no animation.
            case TapZone.UNDEFINED:
                TrickButtonGlow.color = new Color(0f, 0f, 0f, 0f);
                break;
            case TapZone.EARLY:
            case TapZone.LATE:
                TrickButtonGlow.color = new Color(1f, 0f, 0f, 0.8f);
                TrickButtonGlow.animation.Play();
                break;
            default:
                TrickButtonGlow.color = new Color(0f, 0.9f, 1f, 0.8f);
                TrickButtonGlow.animation.Play();
                break;
        }

        // set flash effect color
        switch (msg.zone)
        {
            case TapZone.PERFECT:
                PerfectFlashEffect.Play();
                break;
            case TapZone.NORMAL1:
            case TapZone.NORMAL2:
            case TapZone.NORMAL3:
                FlashEffect.Play();
                break;
        }
    }

    public void AddTrick( PhaseInputProfile trickInfo )
    {
        TricksLineBase trickLineToUse = null;

        // The trick goes on the queue; a free line, if any, takes the next queued trick at once.
        foreach( TricksLineBase trickLine in TrickLines )
        {
            // The loop keeps overwriting, so the last idle line in the list is the one used.
            if( !trickLine.IsWork() )
                trickLineToUse = trickLine;
        }

        // Relies on SetAllTricks having assigned the queue list.
        _tricksInfoStack.Add(trickInfo);

        if( null != trickLineToUse )
            OnTrickProcessFinish(trickLineToUse);
    }

    public void SetAllTricks(List<PhaseInputProfile> allTricksInfo)
    {
        _lastPosition = 0f;
        // The caller's list is used directly, so tricks popped later also disappear from it.
        _tricksInfoStack = allTricksInfo;

        // return all tricks to stack
        foreach (TricksLineBase tl in TrickLines)
        {
            if (null != tl)
            {
                tl.st.CheckCurrentTrickInfo = delegate(PhaseInputProfile _trickInfo)
                {
                    return IsCurrentTrick(_trickInfo);
                };
                tl.th.CheckCurrentTrickInfo = delegate(PhaseInputProfile _trickInfo)
                {
                    return IsCurrentTrick(_trickInfo);
                };
                tl.te.CheckCurrentTrickInfo = delegate(PhaseInputProfile _trickInfo)
                {
                    return IsCurrentTrick(_trickInfo);
                };

                // Loads the next queued trick into this line, so with three lines the first three
                // tricks are shown at once.
                OnTrickProcessFinish(tl);
            }
        }
    }

    public void SetCurrentTrick(PhaseInputProfile currentTrickInfo)
    {
        _currentTrickInfo = currentTrickInfo;
    }

    public bool IsCurrentTrick(PhaseInputProfile trickInfo)
    {
        if (_currentTrickInfo == null)
            return false;

        // Tricks are matched by their distance to the first perfect tap, not by reference, so two
        // profiles with equal distances both count as current.
        return _currentTrickInfo.distanceToPerfect1Tap == trickInfo.distanceToPerfect1Tap;
    }

    // Use this for initialization
    void Start()
    {
    }

    #region OnTrickProcess Callbacks
    void OnTrickProcessFinish(TricksLineBase trickLine)
    {
        // All three components are disabled first so that DoUpdate skips this line when the queue
        // is empty.
        trickLine.st.enabled = false;
        trickLine.th.enabled = false;
        trickLine.te.enabled = false;
        if (_tricksInfoStack.Count == 0)
            return;

        var prof = _tricksInfoStack[0];
        // Takes the front of the queue, making it first in, first out.
        _tricksInfoStack.RemoveRange(0, 1);

        TricksLineBase needTrickLine = null;

        switch (prof.tapScenario)
        {
            case PhaseInputProfile.TapScenario.SimpleTap:
                needTrickLine = trickLine.st;
                break;
            case PhaseInputProfile.TapScenario.TapAndHold:
                needTrickLine = trickLine.th;
                break;
            case PhaseInputProfile.TapScenario.TapAndHoldEndless:
                needTrickLine = trickLine.te;
                break;
        }

        if (null == needTrickLine)
        {
            Debug.LogError("Unknown PhaseInputProfile.TapScenario type in TricksLineController");
        }

        needTrickLine.enabled = true;
        needTrickLine.Show(prof);
        // Updating at once with the last known position places the line and sets its input
        // permission before the next frame.
        needTrickLine.DoUpdate(_lastPosition);
        // Reassigned each time so the finishing component hands the line back here for the next
        // trick.
        needTrickLine.OnEndProcess = OnTrickProcessFinish;
    }
    #endregion

    public void DoUpdate(float position)
    {
        _lastPosition = position;

        foreach (TricksLineBase tl in TrickLines)
        {
            TricksLineBase currentTL = null;
            // OnTrickProcessFinish leaves one component enabled; this picks the first enabled one
            // in the order st, th, te.
            if (tl.st.enabled)
                currentTL = tl.st;
            else if (tl.th.enabled)
                currentTL = tl.th;
            else if (tl.te.enabled)
                currentTL = tl.te;

            if (null != currentTL && currentTL.IsWork())
            {
                currentTL.DoUpdate(_lastPosition);
            }
        }
    }
}
