namespace Racing {

    /// <summary>
    /// Represents logic for straight drive phase in race.
    /// </summary>
    public class StraightPhase : AbstractPhase {

        /// <summary>
        /// Gets the tap scenario.
        /// </summary>
        /// <returns>The tap scenario.</returns>
        protected override PhaseInputProfile.TapScenario GetTapScenario() {
            // A straight has no tap to make.
            return PhaseInputProfile.TapScenario.Empty;
        }

        /// <summary>
        /// Handles the phase startup.
        /// </summary>
        protected override void Handle_PhaseStartup() {
            // Input is closed right away, but only when a HUD is assigned.
            if (IsHudAssigned()) {
                FinishPhaseInput();
            }
        }

    }

}
