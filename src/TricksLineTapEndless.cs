/*
 * Runs an endless hold trick: phase 1 matches the simple tap on zone 1, and a press inside it
 * reports SUCCESS, starts both blue fire effects and the pulsation, and moves to phase 2. Phase 2
 * has no end target; the tap marker is pinned at x 0 and the trick ends only on release, which
 * reports RELEASE_FOR_ENDLESS for the current trick and ends it unless Race_IgnoreWrongTouchUp is
 * set. The MISSHOLD and MISS checks apply only in phase 1.
 */
using UnityEngine;
using Game;
using Racing;

public class TricksLineTapEndless : TricksLineBase
{
    float _lockedPosition;

    protected override void ShowElements()
    {
        TurnElements(false, true, false);
        TapEndless.SetTapSpriteToForward();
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
        // Zone 2 is built 1200 / _scale beyond zone 1 with zone 1's width, so it always sits 1200
        // scaled units further on: at scale 2, distance 100 gives a zone 2 distance of 700.
        ModifiedInfo.taps2AreaWidth = ModifiedInfo.taps1AreaWidth;
        ModifiedInfo.distanceToPerfect2Tap = ModifiedInfo.distanceToPerfect1Tap + 1200f / _scale;
        
        var savePerf1 = _perfect1Coeff;
        var perf1 = Mathf.Clamp(_perfect1Coeff = GetZonePerfectCoeff(ModifiedInfo.distanceToPerfect1Tap, ModifiedInfo.taps1AreaWidth), -1f, 1f);

        var savePerf2 = _perfect2Coeff;
        var ofslen = (ModifiedInfo.distanceToPerfect2Tap - ModifiedInfo.distanceToPerfect1Tap);
        // ofslen equals 1200 / _scale, so the coefficient is zone 2's distance in those units:
        // zone 1 distance 0 at scale 2 gives 600 / 600 = 1.
        _perfect2Coeff = ModifiedInfo.distanceToPerfect2Tap / ofslen;
        var perf2 = Mathf.Clamp(_perfect2Coeff, -1f, 1f);
        CheckInputAllow(ModifiedInfo);

        var distToTap1 = ModifiedInfo.distanceToPerfect1Tap;

        // Phase 1 follows the approaching zone and records its distance in _lockedPosition; phase
        // 2 pins the marker at x 0.
        if (_phase == 1)
        {
            _lockedPosition = distToTap1;
        }
        else
        {
            distToTap1 = 0f;
        }

        SetTransformX(TapEndless.transform, distToTap1);

        // The endless tube length is fixed at 900 rather than derived from the profile.
        TapEndless.Length = 900f;

        var startColor = GetColorByPerfectCoeff(perf1);
        var rightColor = new Color(0f, 1f, 0f, 0f);

        // interfere
        if (_phase == 1 && savePerf1 > 1f && _perfect1Coeff <= 1f && _pressed)
        {
            UIManager.HUDManager.OnZoneTapped(PhaseInput.MISSHOLD);
            _turnedOn = false;
            Hide();

            OnEndProcess(this);
        }

        if (_phase == 1 && _perfect1Coeff < -1f)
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

        // Early presses are ignored only in phase 1 with this exclusion.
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
                UIManager.HUDManager.OnZoneTapped(PhaseInput.SUCCESS, _perfect1Coeff);
                MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.GoodHUDButtonPress);
                if(HUDManagerBase.IsHUDVisible)
                    UIManager.HUDManager.tricksLineController.BlueFireEffect.gameObject.SetActive(true);

                if(HUDManagerBase.IsHUDVisible)
                    UIManager.HUDManager.tricksLineController.BlueFireEffect.Play();

                // Unlike tap-and-hold, the endless trick also runs the long blue fire while held.
                if(HUDManagerBase.IsHUDVisible)
                    UIManager.HUDManager.tricksLineController.BlueFireLong.gameObject.SetActive(true);

                if(HUDManagerBase.IsHUDVisible)
                    UIManager.HUDManager.tricksLineController.BlueFireLong.Play();

                TapEndless.SetTapSpriteToBackward();
                _phase = 2;
                TurnPulsation(true);
            }
        }

        else if (_phase == 2 && Env.play.exclusions.Has<Race_IgnoreWrongTouchUp>())
            UIManager.HUDManager.OnZoneTapped(PhaseInput.SUCCESS, _perfect1Coeff);
    }

    protected override void OnTrickButtonUp()
    {
        _pressed = false;
        if (!_turnedOn)
            return;

        if (_phase == 2)
        {
            // Both fire effects are stopped on release; their objects are deactivated only while
            // the HUD is visible.
            if(HUDManagerBase.IsHUDVisible)
                UIManager.HUDManager.tricksLineController.BlueFireEffect.gameObject.SetActive(false);

            UIManager.HUDManager.tricksLineController.BlueFireEffect.Stop();

            if(HUDManagerBase.IsHUDVisible)
                UIManager.HUDManager.tricksLineController.BlueFireLong.gameObject.SetActive(false);

            UIManager.HUDManager.tricksLineController.BlueFireLong.Stop();

            // Any release in phase 2 counts as the end of the hold; the result is reported only
            // for the current trick.
            if (CheckCurrentTrickInfo(_info))
                UIManager.HUDManager.OnZoneTapped(PhaseInput.RELEASE_FOR_ENDLESS);
            if (!Env.play.exclusions.Has<Race_IgnoreWrongTouchUp>())
            {
                _turnedOn = false;
                Hide();

                OnEndProcess(this);
            }
        }
    }
}
