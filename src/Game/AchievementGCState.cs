using UnityEngine;

namespace Game
{
// Represents progress state of an achieve.
// All the persisted achievements follow form defined here:
// no race stats or other domain field are mentioned here.
// Mapping from achieves to stats and back implemented by IAchieve and IAchievingStats respectively.
// If an achievements is required, store it as AchievementState,
// as far as TrackAchievements is invoked, field stateBeforeTracking will be updated
// and value family will notice about an achieve complete in beginning of method body.
public class AchievementGCState : EntityState
{
public AchievementGCRef achievementRef;

public float value;


/// <summary>
/// Completion uses the floored percentage, so it needs value at least maxValue.
/// </summary>
public bool IsCompleted()
{
	return GetProgress() >= 100f;
}

public float GetProgress()
{
	// Example: value 7 of maxValue 9 gives 77.
	return Mathf.Floor((100f * value) / achievementRef.maxValue);
}

public void SetNewValue(float newValue)
{
	// Progress never goes down and is capped at maxValue.
	value = Mathf.Min(Mathf.Max(value, newValue), achievementRef.maxValue);
}
}
}
