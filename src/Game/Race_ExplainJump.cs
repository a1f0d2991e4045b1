/*
 * Exclusion subtype holding jump-phase callbacks that default to no-ops. onPerformInput defaults
 * to returning its first TapZone unchanged.
 */
using System;

namespace Game
{
public class Race_ExplainJump : Exclusion
{
	public System.Action onPhaseInit = () => {};
	public System.Action onPhaseFinished = () => {};
	public System.Action<TapZone, TapZone> onPassingTapZone = (passing, tapped) => {};
	public System.Func<TapZone, TapZone, TapZone> onPerformInput = (msgTap, tapped) => { return msgTap; };
}

}
