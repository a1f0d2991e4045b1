using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Editor settings for the AI pilots, held by RaceCfg.AI_Configuration.
	/// </summary>
	public class AICfg : ScriptableObject
	{
	}
}
