/*
 * Holds progress values keyed and sorted by achievement name. MergeData copies the other map when
 * this one is empty, keeps the higher value for shared keys and adds new keys. Every instance
 * reports an empty specific id.
 */
using System;
using System.Collections.Generic;

namespace Game
{
public class AchievementProgressNotification : CumulativeNotification
{
	public SortedDictionary<String, float> achievementsProgress = new SortedDictionary<String, float>();

public override void MergeData(CumulativeNotification other)
{
	AchievementProgressNotification otherAchieveProgressNotification = other as AchievementProgressNotification;
	if(achievementsProgress == null || achievementsProgress.Count == 0)
	{
		achievementsProgress = new SortedDictionary<string, float>(otherAchieveProgressNotification.achievementsProgress);
	}
	else
	{
		foreach(KeyValuePair<string, float> pair in otherAchieveProgressNotification.achievementsProgress)
		{
			float achieveProgress = 0f;
			if(achievementsProgress.TryGetValue(pair.Key, out achieveProgress))
			{
				// Example: 40 here and 70 in other gives 70, while 70 here and 40 there stays 70.
				if(achieveProgress < pair.Value)
				{
					achievementsProgress[pair.Key] = pair.Value;
				}
			}
			else
			{
				achievementsProgress.Add(pair.Key, pair.Value);
			}
		}
	}
}

protected override String GetSpecificId()
{
	return String.Empty;
}

}
}
