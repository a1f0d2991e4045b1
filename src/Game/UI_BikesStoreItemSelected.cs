/*
 * Exclusion subtype holding an onItemSelected callback, null unless assigned.
 */
using System;

namespace Game
{

public class UI_BikesStoreItemSelected : Exclusion
{
	public System.Action onItemSelected;        
}

}
