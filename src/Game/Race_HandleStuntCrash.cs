/*
 * Exclusion subtype holding an onStuntCrash callback, null unless assigned.
 */
using System;

namespace Game
{
public class Race_HandleStuntCrash : Exclusion
{
	public System.Action onStuntCrash;
}

}
