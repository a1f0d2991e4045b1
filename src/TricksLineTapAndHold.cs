/*
 * Runs a tap-and-hold trick in two phases. Phase 1 behaves like a simple tap on zone 1; a press
 * inside it reports SUCCESS, starts the blue fire and pulsation and moves to phase 2. In phase 2
 * the tube shrinks towards zone 2 and the release decides the result: before zone 2 gives
 * UNDERHOLD, otherwise SUCCESS, and holding past it ends the trick as OVERHOLD in DoUpdate. The
 * Race_IgnoreWrongTouchUp exclusion keeps the trick alive after a release.
 */
using UnityEngine;
using Game;
using Racing;

public class TricksLineTapAndHold : TricksLineBase
{
    /// <summary>
    /// Zone 1 colour from the last phase-1 frame, reused unchanged through phase 2.
    /// </summary>
    UnityEngine.Color _lastStartColor;

    protected override void ShowElements()
    {
        TurnElements(true, false, false);
        TurnPulsation(false);
        TapHold.SetTapSpriteToForward();
    }

    public override void Hide()
    {
        _turnedOn = false;
        TurnPulsation(false);
        TurnElements(false, false, false);
    }

    public override void DoUpdate(float position)
    {
        if (!_turnedOn)
            return;

        var ModifiedInfo = GetPhaseInputProfileClone(_info);
        ModifiedInfo.distanceToPerfect1Tap -= position;
        ModifiedInfo.distanceToPerfect2Tap -= position;

        var savePerf1 = _perfect1Coeff;
        var savePerf2 = _perfect2Coeff;

        var perf1 = Mathf.Clamp(_perfect1Coeff = GetZonePerfectCoeff(ModifiedInfo.distanceToPerfect1Tap, ModifiedInfo.taps1AreaWidth), -1f, 1f);
        var perf2 = Mathf.Clamp(_perfect2Coeff = GetZonePerfectCoeff(ModifiedInfo.distanceToPerfect2Tap, ModifiedInfo.taps2AreaWidth), -1f, 1f);

        CheckInputAllow(ModifiedInfo);

        UnityEngine.Color startColor;
        if (_phase == 2)
        {
            // In phase 2 the tube starts at x 0 and its length is the scaled distance left to zone
            // 2: distance 50 at scale 2 gives 100.
            SetTransformX(TapHold.transform, 0f);
            TapHold.Length = ModifiedInfo.distanceToPerfect2Tap * _scale;
            startColor = _lastStartColor;
        }
        else
        {
            // In phase 1 the tube runs from zone 1 to zone 2: distances 100 and 300 at scale 2 put
            // it at x 200 with length 400.
            SetTransformX(TapHold.transform, ModifiedInfo.distanceToPerfect1Tap);
            TapHold.Length = (ModifiedInfo.distanceToPerfect2Tap - ModifiedInfo.distanceToPerfect1Tap) * _scale;
            startColor = _lastStartColor = GetColorByPerfectCoeff(perf1);
        }

        var rightColor = GetColorByPerfectCoeff(perf2);

        // interfere
        if (_phase == 1)
        {
            if (savePerf1 > 1f && _perfect1Coeff <= 1f && _pressed)
            {
                UIManager.HUDManager.OnZoneTapped(PhaseInput.MISSHOLD);
                _turnedOn = false;
                Hide();

                OnEndProcess(this);
            }

            if (_perfect1Coeff < -1f)
            {
                UIManager.HUDManager.OnZoneTapped(PhaseInput.MISS);
                _turnedOn = false;
                Hide();

                OnEndProcess(this);
            }
        }

        if(_phase == 2)
        {
            // Holding past zone 2 ends the trick; the fire object is deactivated only while the
            // HUD is visible, but it is stopped either way.
            if (_perfect2Coeff < -1f)
            {
                UIManager.HUDManager.OnZoneTapped(PhaseInput.OVERHOLD);
                _turnedOn = false;
                Hide();

                if(HUDManagerBase.IsHUDVisible)
                    UIManager.HUDManager.tricksLineController.BlueFireEffect.gameObject.SetActive(false);

                UIManager.HUDManager.tricksLineController.BlueFireEffect.Stop(true); 

                OnEndProcess(this);
            }
        }
    }

    protected override void OnTrickButtonDown()
    {
        if (!_allowInput)
            return;

        if (!CheckCurrentTrickInfo(_info))
            return;

        if (Env.play.exclusions.Has<Race_SkipTouches>())
            return;

        // Early presses are ignored only in phase 1.
        if (Env.play.exclusions.Has<Race_IgnoreMisstap>() && _phase == 1 && _perfect1Coeff > 1f)
            return;

        _pressed = true;
        if (!_turnedOn)
            return;

        if (_phase == 1)
        {
            if (_perfect1Coeff > 1f)
            {
                UIManager.HUDManager.OnZoneTapped(PhaseInput.MISSTAP);
                MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.MissHUDButtonPress);
            }
            else
            {
                if(HUDManagerBase.IsHUDVisible)
                    UIManager.HUDManager.tricksLineController.BlueFireEffect.gameObject.SetActive(true);

                if(HUDManagerBase.IsHUDVisible)
                    UIManager.HUDManager.tricksLineController.BlueFireEffect.Play();

                UIManager.HUDManager.OnZoneTapped(PhaseInput.SUCCESS, _perfect1Coeff);

                MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.GoodHUDButtonPress);

                // Moving to phase 2 makes the tube pulse and sends the tap sprite to the lower
                // depth.
                _phase = 2;
                TurnPulsation(true);
                TapHold.SetTapSpriteToBackward();
            }
        }

        else if (_phase == 2 && Env.play.exclusions.Has<Race_IgnoreWrongTouchUp>())
        {            
            // With Race_IgnoreWrongTouchUp set, a new press while holding reports SUCCESS again,
            // using the current zone-1 coefficient.
            UIManager.HUDManager.OnZoneTapped(PhaseInput.SUCCESS, _perfect1Coeff);
        }
    }

    protected override void OnTrickButtonUp()
    {
        _pressed = false;
        if (!_turnedOn)
            return;

        if (_phase == 2)
        {
            UIManager.HUDManager.tricksLineController.BlueFireEffect.gameObject.SetActive(false);
            
            UIManager.HUDManager.tricksLineController.BlueFireEffect.Stop(true);

            // A release while zone 2 is still ahead is an UNDERHOLD; it is reported only for the
            // current trick but ends the trick regardless, unless the exclusion is set.
            if (_perfect2Coeff > 1f)
            {
                if (CheckCurrentTrickInfo(_info))
                    UIManager.HUDManager.OnZoneTapped(PhaseInput.UNDERHOLD);
                if (!Env.play.exclusions.Has<Race_IgnoreWrongTouchUp>())
                {
                    _turnedOn = false;
                    Hide();

                    OnEndProcess(this);
                }
            }
            else if (!Env.play.exclusions.Has<Race_IgnoreWrongTouchUp>())
            {
                // A release inside zone 2 reports SUCCESS with the zone-2 coefficient when
                // current, and resets the phase to 0 before ending.
                if (CheckCurrentTrickInfo(_info))
                {
                    UIManager.HUDManager.OnZoneTapped(PhaseInput.SUCCESS, _perfect2Coeff);
                }
                _phase = 0;
                _turnedOn = false;
                Hide();

                OnEndProcess(this);
            }
        }
    }
}
