/*
 * Exclusion subtype holding an onRaceStarted callback, null unless assigned.
 */
using System;

namespace Game
{
public class Race_HandleStart:Exclusion
{
	public System.Action onRaceStarted;
}

}
