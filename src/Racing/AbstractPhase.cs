/*
 * Base class for a vehicle's race phases. Each phase is a MonoBehaviour on the vehicle that stays
 * disabled until StartPhase and is switched off again by Finish. Init caches sibling components.
 * When a subclass reports a tap scenario other than Empty, Init also builds a PhaseInputProfile
 * from the subclass's virtual milestone and width getters. While the phase is enabled, Update
 * compares the subclass's distance-to-perfect values with half of each tap width, asks the race
 * arbiter for a zone, and broadcasts OnPilotPassingTapZone on each zone change and
 * OnPilotLeavingTapZone on exit. Subclasses must set the fields their getters read before calling
 * base.Init or base.ShiftPhase, because both methods call those getters.
 */
using UnityEngine;
using Game;

namespace Racing
{
    public abstract class AbstractPhase : MonoBehaviour
    {
        private VehicleHUD _hud;
        private float _startDistance;
        private VehicleParams _vehicleParams;
        private VehiclePh _vehiclePh;
        private Vehicle _vehicle;
        private PhaseInputProfile _stringSetup;
        private Arbiter _arbiter;
        /// <summary>
        /// Zone reported by the last passing message. It is UNDEFINED while the vehicle is outside
        /// both tap areas, and it is compared every frame so that messages go out only when the
        /// zone changes.
        /// </summary>
        private TapZone _lastPassedZone;

        protected bool IsHudAssigned()
        {
            return _hud != null;
        }
        
        public float GetStartDistance()
        {
            return _startDistance;
        }

        /// <summary>
        /// Subclasses move their own milestones first and call this last, because the profile
        /// values are read back from the overridden getters. The existing profile object is updated
        /// in place, not replaced.
        /// </summary>
        public virtual void ShiftPhase(float offset)
        {
            _startDistance +=offset;

            _stringSetup.tapScenario = this.GetTapScenario();
            _stringSetup.distanceToPerfect1Tap = this.GetPerfectTap1Milestone();
            _stringSetup.distanceToPerfect2Tap = this.GetPerfectTap2Milestone();
            _stringSetup.taps1AreaWidth = this.GetTap1AreaWidth();
            _stringSetup.taps2AreaWidth = this.GetTap2AreaWidth();
        }

        public virtual void Init(float startDistance)
        {
            _startDistance = startDistance;

            _vehicle = GetComponent<Vehicle>();
            _vehiclePh = GetComponent<VehiclePh>();
            _hud = GetComponent<VehicleHUD>();
            _arbiter = UnityUtils.GetComponentInscene<RaceSupervisor>().arbiter;
            var vp = _vehiclePh.GetVehicleParams();


            // Keeps Update from running until StartPhase enables the component.
            enabled = false;

            // Phases without taps keep no profile and no vehicle params. Update returns early for
            // them before it uses either.
            if(!IsPhaseUsingString())
                return;

            _stringSetup = new PhaseInputProfile()
            {
                tapScenario = this.GetTapScenario(),
                distanceToPerfect1Tap = this.GetPerfectTap1Milestone(),
                distanceToPerfect2Tap = this.GetPerfectTap2Milestone(),
                taps1AreaWidth = this.GetTap1AreaWidth(),
                taps2AreaWidth = this.GetTap2AreaWidth(),
            };

            _vehicleParams = _vehiclePh.GetVehicleParams();
        }

        /// <summary>
        /// Copies the profile with both perfect-tap points moved by offset. A second-tap point of 0
        /// means there is no second tap, so it stays 0. Example: points 50 and 0 with offset 10
        /// give 60 and 0.
        /// </summary>
        public PhaseInputProfile CloneInputProfileWithOffset(float offset)
        {
            return new PhaseInputProfile()
                {
                distanceToPerfect1Tap = _stringSetup.distanceToPerfect1Tap + offset,
                distanceToPerfect2Tap = _stringSetup.distanceToPerfect2Tap > 0 ? _stringSetup.distanceToPerfect2Tap + offset : 0,
                taps1AreaWidth = _stringSetup.taps1AreaWidth,
                taps2AreaWidth = _stringSetup.taps2AreaWidth,
                tapScenario = _stringSetup.tapScenario
            };
        }

        public virtual PhaseInputProfile GetInputProfile() 
        {
            return _stringSetup;
        }

        private bool IsPhaseUsingString()
        {
            return GetTapScenario() != PhaseInputProfile.TapScenario.Empty;
        }

        protected virtual void Update()
        {
            if(!IsPhaseUsingString())
                return;

            // These distances are signed, with 0 at the perfect point. The zone test compares
            // their absolute value against half the area width.
            var distanceToPerfect1 = GetDistanceToPerfect1Tap();
            var distanceToPerfect2 = GetDistanceToPerfect2Tap();
            var width1 = GetTap1AreaWidth();
            var width2 = GetTap2AreaWidth();
            var halfWidth1 = width1 / 2;
            var halfWidth2 = width2 / 2;
            var tempZone = _lastPassedZone;
            // Example: a width of 4 gives a half width of 2, so a distance of 1 is inside the area
            // and the arbiter receives a precision of 1 / 2 = 0.5.
            var inZone1 = Mathf.Abs(distanceToPerfect1) <= halfWidth1;
            // A second width of zero disables the second tap and avoids a division by zero further
            // down.
            var inZone2 = halfWidth2 != 0 ? Mathf.Abs(distanceToPerfect2) <= halfWidth2 : false;
            TapZone zone = TapZone.UNDEFINED;

            if(inZone1)
                zone = _arbiter.GetZoneByPrecission(distanceToPerfect1 / halfWidth1, _vehicleParams.perfectZoneBoost);
            
            // When both areas match, the second tap's zone wins because it is assigned last.
            if(inZone2)
                zone = _arbiter.GetZoneByPrecission(distanceToPerfect2 / halfWidth2, _vehicleParams.perfectZoneBoost);

            if(inZone1 || inZone2)
            {
                if(zone != _lastPassedZone)
                {
                    // fill missed zones
                    if(_lastPassedZone != TapZone.UNDEFINED && (int)zone - (int)_lastPassedZone > 1)
                    {
                        // Example: going from zone index 2 to 5 broadcasts 3 and 4 here and then 5
                        // below. Nothing is filled in when the previous zone was UNDEFINED.
                        for (int i = (int)_lastPassedZone + 1; i < (int)zone; i++)
                        {
                            // we skip indexes of normals, cause message is LATE
                            if(zone == TapZone.LATE && _lastPassedZone != TapZone.LATE)
                                continue;
    
                            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPassingTapZone 
                            { 
                                vehicle = _vehicle, 
                                zone = (TapZone)i,
                            }); 
                        }
                    }

                    _lastPassedZone = zone;

                    Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPassingTapZone()
                    {
                        vehicle = _vehicle, 
                        zone = zone,
                    });    
                }
            }
            else
            {
                // Leaving both areas resets the zone, so a later entry is announced again even if
                // it is the same zone.
                _lastPassedZone = TapZone.UNDEFINED;
            }

            // check for zone leaving
            if(tempZone != TapZone.UNDEFINED && _lastPassedZone == TapZone.UNDEFINED)
            {
                // tempZone holds the zone from before this frame, so this fires once, on the frame
                // the vehicle leaves the tap areas.
                Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotLeavingTapZone()
                {
                    vehicle = _vehicle, 
                });
            } 
        }

        /// <summary>
        /// By default a phase provides no score calculator.
        /// </summary>
        protected virtual ScoreCalculator GetScoreCalculator()
        {
            return null;
        }

        /// <summary>
        /// A phase with taps names its input profile the HUD's current trick.
        /// </summary>
        protected virtual void Handle_PhaseStartup()
        {
            if(IsHudAssigned() && IsPhaseUsingString())
                StartPhaseInput(_stringSetup);
        }

        public virtual void StartPhase()
        {
            // Enables Update first, then hands the profile to the HUD through Handle_PhaseStartup.
            enabled = true;
            Handle_PhaseStartup();
        }

        public virtual void Finish()
        {
            enabled = false;
        }

        /// <summary>
        /// Returns Empty by default, which makes a phase tap-free. Subclasses that return another
        /// scenario get a profile and zone tracking.
        /// </summary>
        protected virtual PhaseInputProfile.TapScenario GetTapScenario()
        {
            return PhaseInputProfile.TapScenario.Empty;
        }

        protected virtual float GetPerfectTap1Milestone()
        {
            return 0;
        }

        protected virtual float GetPerfectTap2Milestone()
        {
            return 0;
        }

        /// <summary>
        /// Signed distance to the first perfect point. The jump and mogul phases return positive
        /// values before that point and negative values after it.
        /// </summary>
        protected virtual float GetDistanceToPerfect1Tap()
        {
            return 0;
        }

        protected virtual float GetDistanceToPerfect2Tap()
        {
            return 0;
        }

        protected virtual float GetTap1AreaWidth()
        {
            return 0;
        }

        protected virtual float GetTap2AreaWidth()
        {
            return 0;
        }

        #region Phase Reports

        /// <summary>
        /// Asks the VehiclePhaser on the same GameObject to move to the next phase.
        /// </summary>
        protected virtual void RequestFinishPhase()
        {
            GetComponent<VehiclePhaser>().SwitchToNextPhase();
        }

        /// <summary>
        /// These report helpers do nothing when Init found no VehicleHUD.
        /// </summary>
        protected void ReportResultMessage(HUDMessages.MessageName msg)
        {
            if(!IsHudAssigned())
                return;

            _hud.ShowHorizontalMessage(msg);
        }

        protected void ReportClaimMessage(HUDMessages.MessageName msg)
        {
            if(!IsHudAssigned())
                return;

            _hud.ShowPopupMessage(msg);
        }

        protected void ReportDebugMessage(string msg)
        {
            if(!IsHudAssigned())
                return;

            _hud.ShowDebugPopupMessage(msg);
        }

        #endregion PhaseReports

        #region string approach

        /// <summary>
        /// Publishes the profile as the HUD manager's current trick. FinishPhaseInput clears it by
        /// passing null.
        /// </summary>
        protected void StartPhaseInput(PhaseInputProfile setup)
        {
            UIManager.HUDManager.SetCurrentTrick(setup);
        }

        protected void FinishPhaseInput()
        {
            UIManager.HUDManager.SetCurrentTrick(null);
        }

        protected void UpdatePhaseInput(PhaseInputProfile info)
        {
        }

        #endregion
    }
}
