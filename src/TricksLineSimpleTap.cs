/*
 * Runs a single-tap trick: each frame DoUpdate shifts the stored distances by the track position,
 * moves the tap marker and ends the trick as MISSHOLD if the button was held into the zone, or as
 * MISS once the zone is passed. A press inside the zone reports SUCCESS with the coefficient and
 * ends the trick; a press before it reports MISSTAP and the trick continues.
 */
using UnityEngine;
using Game;
using Racing;

public class TricksLineSimpleTap : TricksLineBase
{
    protected override void ShowElements()
    {
        TurnElements(false, false, true);
    }

    public override void Hide()
    {
        _turnedOn = false;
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
        // _perfect1Coeff keeps the unclamped value used by the zone checks; only perf1 is clamped
        // to [−1, 1].
        var perf1 = Mathf.Clamp(_perfect1Coeff = GetZonePerfectCoeff(ModifiedInfo.distanceToPerfect1Tap, ModifiedInfo.taps1AreaWidth), -1f, 1f);

        CheckInputAllow(ModifiedInfo);

        SetTransformX(TapSimple.transform, ModifiedInfo.distanceToPerfect1Tap);

        var color = GetColorByPerfectCoeff(perf1);

        // Fires only on the frame the coefficient crosses into the zone with the button down, for
        // example 1.05 then 0.98 while pressed.
        if (savePerf1 > 1f && _perfect1Coeff <= 1f && _pressed)// interfere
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

    protected override void OnTrickButtonDown()
    {
        if (!_allowInput)
            return;

        if (!CheckCurrentTrickInfo(_info))
            return;

        if (Env.play.exclusions.Has<Race_SkipTouches>())
            return;

        // With this exclusion an early press is ignored entirely, without even setting _pressed.
        if (Env.play.exclusions.Has<Race_IgnoreMisstap>() && _perfect1Coeff > 1f)
            return;
        
        _pressed = true;
        if (!_turnedOn)
            return;

        if (_perfect1Coeff > 1f)
        {
            UIManager.HUDManager.OnZoneTapped(PhaseInput.MISSTAP);
            MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.MissHUDButtonPress);
        }
        else
        {
            UIManager.HUDManager.OnZoneTapped(PhaseInput.SUCCESS, _perfect1Coeff);
            MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.GoodHUDButtonPress);
            _turnedOn = false;
            Hide();

            OnEndProcess(this);
        }
    }

    protected override void OnTrickButtonUp()
    {
        _pressed = false;
        if (!_turnedOn)
            return;

        if (!CheckCurrentTrickInfo(_info))
            return;
    }
}
