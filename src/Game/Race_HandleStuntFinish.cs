/*
 * Exclusion subtype holding an onStuntFinished callback, null unless assigned.
 */
using System;

namespace Game
{
public class Race_HandleStuntFinish : Exclusion
{
	public System.Action onStuntFinished;
}

}
