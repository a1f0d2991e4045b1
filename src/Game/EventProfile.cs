/*
 * Plain data holder with public fields and no behaviour. It describes one event of Type PVE or
 * PVP, plus the opponent's name and rules and the vehicles, build profiles and trick lists used by
 * player and opponent.
 */
using System.Collections.Generic;

using Services;

namespace Game
{
  public class EventProfile
  {
    public StaticEventRef   evt;
    public Type             evtType;

    public bool   debug;
    
    public string         pvp_opponentName;

    public PlayRules      pvp_opponentState;
    public PlayRules      pve_opponentState;

    // Y6Y7 : cached for quickness

    public VehicleState   usedPlayerVehicle;
    public VehicleState   usedOpponentVehicle;

    public VehicleBuildProfile playerVBP;
    public VehicleBuildProfile opponentVBP;

    public List<TrickGradeRef> usedPlayerTricks;
    public List<TrickGradeRef> usedOpponentTricks;

    public enum Type
    {
      PVE,
      PVP,
    }
  }
}
