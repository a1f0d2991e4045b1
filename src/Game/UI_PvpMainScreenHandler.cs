/*
 * Exclusion subtype holding an onShow callback, null unless assigned.
 */
using System;

namespace Game
{
public class UI_PvpMainScreenHandler : Exclusion
{
	public System.Action onShow;
}

}
