/*
 * Serializable start and end times plus a leaderboard id; Leaderboard() looks that id up as a
 * LeaderboardRef.
 */
using System;
using UnityEngine;

namespace Game
{

[Serializable]
public class LeaderboardInfo
{
    public DateTime start;
    public DateTime end;
    public string leaderboard;
    public string leaderboardTelbeToName;

    public LeaderboardRef Leaderboard(IReference reference)
    {
        return reference.Get<LeaderboardRef>(leaderboard);
    }
}

}
