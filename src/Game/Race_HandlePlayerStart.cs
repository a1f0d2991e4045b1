/*
 * Exclusion subtype holding an onPlayerTappedStart callback, null unless assigned.
 */
using System;

namespace Game
{
public class Race_HandlePlayerStart : Exclusion
{
	public System.Action onPlayerTappedStart;
}

}
