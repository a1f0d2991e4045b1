/*
 * Exclusion subtype holding turn callbacks, split into turn-start and during-turn variants, and
 * each one defaults to a no-op. Both perform-input funcs default to ignoring the PhaseInput and
 * returning the TapZone they were given.
 */
using System;

namespace Game
{
public class Race_ExplainTurn : Exclusion
{
	public System.Action onPassedPreparePoint = () => {};
	public System.Action onPhaseFinished = () => {};
	public System.Action<TapZone> onPassingTapZoneOnTurnStart = (msgTapZone) => {};
	public System.Action<TapZone> onPassingTapZoneDuringTurn = (msgTapZone) => {};
	public System.Func<Racing.PhaseInput, TapZone, TapZone> onPerformInputOnTurnStart = (msgInput, msgZone) => { return msgZone; };
	public System.Func<Racing.PhaseInput, TapZone, TapZone> onPerformInputDuringTurn = (msgInput, msgZone) => { return msgZone; };
}

}
