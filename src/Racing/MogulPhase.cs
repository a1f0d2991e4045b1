/*
 * Runs the tap for one mogul section. The base class tracks a single tap area that ends at the
 * phase's start distance. The first input outcome shows a mogul result on the HUD and ends the
 * phase. The speed limit, g-force and acceleration effects are left to a MogulPhaseArbiter, which
 * Init adds to the vehicle if it is missing.
 */
using UnityEngine;
using Game;

namespace Racing
{
    public class MogulPhase : AbstractPhase
    {
        private float _milestone;
        private Vehicle _vehicle;
        private VehicleNavigator _navigator;
        private MogulPhaseArbiter _phaseController;
        private RacePenaltiesRef _penalties;

        public override void Init(float startDistance)
        {
            _vehicle = GetComponent<Vehicle>();
            _navigator = GetComponent<VehicleNavigator>();
            _phaseController = GetComponent<MogulPhaseArbiter>();
            if(_phaseController == null)
                _phaseController = gameObject.AddComponent<MogulPhaseArbiter>();
            _penalties = UnityUtils.GetComponentInscene<RaceSupervisor>().raceCfg.penalties;
            

            // The phase's start distance is the mogul milestone, and the tap area lies in the
            // width just before it.
            _milestone = startDistance;

            base.Init(startDistance);
        }

        public override void ShiftPhase(float offset)
        {
            // Moves the milestone before base.ShiftPhase reads it back into the profile.
            _milestone += offset;
            base.ShiftPhase(offset);
        }

        #region string approach

        protected override PhaseInputProfile.TapScenario GetTapScenario()
        {
            return PhaseInputProfile.TapScenario.SimpleTap;
        }

        protected override float GetDistanceToPerfect1Tap()
        {
            // Example: milestone 100, width 8 and 90 travelled give 6, which is outside the half
            // width of 4. At 94 travelled the value is 2, which is inside.
            return _milestone - _navigator.GetDistanceTraveled() - _penalties.mogul_TapAreaWidth / 2;
        }

        protected override float GetTap1AreaWidth()
        {
            return _penalties.mogul_TapAreaWidth;
        }

        protected override float GetPerfectTap1Milestone()
        {
            return _milestone - _penalties.mogul_TapAreaWidth / 2;
        }

        /// <summary>
        /// Only defers to the base zone tracking.
        /// </summary>
        protected override void Update()
        {
            base.Update();
        }
        #endregion

        protected void OnPilotPerformInput(Racing.Events.OnPilotPerformInput msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            // Every handled outcome ends the phase, so only one input is judged. MISSTAP ends the
            // phase without a HUD result.
            switch (msg.input)
            {
                case PhaseInput.SUCCESS:
                {
                    ReportDebugMessage($"SUCCESS");

                    switch (msg.zone)
                    {
                        case TapZone.EARLY:     ReportResultMessage(HUDMessages.MessageName.EARLY_MOGUL); RequestFinishPhase(); break;
                        case TapZone.PERFECT:   ReportResultMessage(HUDMessages.MessageName.PERFECT_MOGUL); RequestFinishPhase(); break;
                        case TapZone.UNDEFINED:
                        case TapZone.LATE:      ReportResultMessage(HUDMessages.MessageName.LATE_MOGUL); RequestFinishPhase(); break;
                        case TapZone.NORMAL1:
                        case TapZone.NORMAL2:
                        case TapZone.NORMAL3:   ReportResultMessage(HUDMessages.MessageName.GOOD_MOGUL); RequestFinishPhase(); break;
                        default: break;
                    }

                    break;
                }
                case PhaseInput.MISS:
                {
                    ReportDebugMessage(($"MISS"));
                    ReportResultMessage(HUDMessages.MessageName.MISSED_MOGUL);
                    RequestFinishPhase();
                    break;
                }
                case PhaseInput.MISSTAP:
                {
                    ReportDebugMessage($"MISSTAP");
                    RequestFinishPhase();
                    break;
                }
                case PhaseInput.MISSHOLD:
                {
                    ReportDebugMessage($"MISSHOLD");
                    ReportResultMessage(HUDMessages.MessageName.MISSED_MOGUL);
                    RequestFinishPhase();
                    break;
                }
                default:
                    break;
            }
        }

    }
}
