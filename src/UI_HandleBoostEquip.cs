/*
 * Exclusion subtype holding an onEquip callback, null unless assigned.
 */
using System;

public class UI_HandleBoostEquip : Game.Exclusion
{
	public System.Action onEquip;
}
