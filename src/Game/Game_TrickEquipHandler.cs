/*
 * Exclusion subtype holding an onEquiped callback, null unless assigned.
 */
using System;

namespace Game
{
public class Game_TrickEquipHandler:Exclusion
{
		public System.Action onEquiped;
}

}
