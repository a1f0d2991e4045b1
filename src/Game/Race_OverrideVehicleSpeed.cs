/*
 * Exclusion subtype: onRaceInit gets two vehicles and defaults to a no-op, and overrideSpeedCoeff
 * defaults to 1.0 for every vehicle.
 */
using System;

namespace Game
{
public class Race_OverrideVehicleSpeed : Exclusion
{
	public System.Action<Racing.Vehicle, Racing.Vehicle> onRaceInit = (Racing.Vehicle Player, Racing.Vehicle opponent) => {};
	//result - coeff 
	public System.Func<Racing.Vehicle, float> overrideSpeedCoeff = (Racing.Vehicle veh) => { return 1.0f; };
}

}
