/*
 * Exclusion subtype holding an onCrossFinishLine callback, null unless assigned.
 */
using System;

namespace Game
{
public class Race_HandleCrossFinishLine : Exclusion
{
	public System.Action onCrossFinishLine;
}

}
