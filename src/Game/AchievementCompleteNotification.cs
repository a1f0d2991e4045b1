/*
 * Collects the names of completed achievements so that queued notifications can be combined.
 * MergeData unions another notification's list into this one, and the empty specific id gives
 * every instance the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
public class AchievementCompleteNotification : CumulativeNotification
{
public List<String> achievements = new List<String>();

public override void MergeData(CumulativeNotification other)
{
	AchievementCompleteNotification otherAchieveProgressNotification = other as AchievementCompleteNotification;
	if(achievements == null || achievements.Count == 0)
	{
		achievements = new List<string>(otherAchieveProgressNotification.achievements);
	}
	else
	{
		LangUtils.AddCollection(achievements, otherAchieveProgressNotification.achievements);
		// Distinct keeps the first occurrence of each name in order, so repeats from either list
		// are dropped.
		achievements = achievements.Distinct().ToList();
	}
}

protected override String GetSpecificId()
{
	return String.Empty;
}

}
}
