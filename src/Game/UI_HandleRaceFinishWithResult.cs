/*
 * Exclusion subtype holding a callback that takes an event profile type and a gameplay result.
 */
using System;

namespace Game
{
public class UI_HandleRaceFinishWithResult : Exclusion
{
    public System.Action<EventProfile.Type, GameplayResultData> onRaceFinishedWithResult;
}

}
