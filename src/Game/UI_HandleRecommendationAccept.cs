/*
 * Exclusion subtype holding an OnRecommendationAccepted callback, null unless assigned.
 */
using System;

namespace Game
{
public class UI_HandleRecommendationAccept : Exclusion
{
	public System.Action OnRecommendationAccepted;
}
}
