/*
 * Exclusion subtype holding an onRaceFinished callback, null unless assigned.
 */
using System;

namespace Game
{
public class Race_HandleFinish : Exclusion
{
	public System.Action onRaceFinished;
}

}
