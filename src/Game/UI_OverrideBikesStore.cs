/*
 * Exclusion subtype carrying a list of VehicleRef, null until assigned.
 */
using System.Collections.Generic;

namespace Game
{
public class UI_OverrideBikesStore : Exclusion
{
    public List<VehicleRef> bikesStore;
}

}
