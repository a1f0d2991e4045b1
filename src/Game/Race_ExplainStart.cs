/*
 * Exclusion subtype with two flags, both false by default, and start-phase callbacks. Each
 * callback defaults to a no-op, and onPlayerTapped defaults to returning its TapZone unchanged.
 */
using System;

namespace Game
{
public class Race_ExplainStart : Exclusion
{
	public bool ignoreCountdown = false;
	public bool autoStartOnFail = false;

	public System.Action onRaceStarted = () => {};
	public System.Action<int> onPlayerCountdown = (cnt) => {};
	public System.Action onPlayerFailStart = () => {};
	public System.Action onPlayerGasStarted = () => {};
	public System.Func<TapZone, TapZone> onPlayerTapped = (tz) => { return tz; };

}

}
