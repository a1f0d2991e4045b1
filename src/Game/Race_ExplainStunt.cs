/*
 * Exclusion subtype holding stunt-phase callbacks, and each one defaults to a no-op. The two
 * perform-input funcs default to ignoring the PhaseInput and returning the TapZone they were
 * given. onStuntProgress receives progress, score and maximum score.
 */
using System;

namespace Game
{
public class Race_ExplainStunt : Exclusion
{
	public System.Action onPhaseInit = () => {};
	public System.Action onPhaseFinish = () => {};
	public System.Action onPassedPreparePoint = () => {};
	public System.Action<TapZone> onPassingTapZone = (TapZone msgTapZone) => {};
	public System.Func<Racing.PhaseInput, TapZone, TapZone> onPreStuntPerformInput = (msgPhaseInput, msgTapZone) => { return msgTapZone; };
	public System.Func<Racing.PhaseInput, TapZone, TapZone> onStuntPerformInput = (msgPhaseInput, msgTapZone) => { return msgTapZone; };
	public System.Action<float, float, float> onStuntProgress = (progress, score, maxScore) => {};
}

}
