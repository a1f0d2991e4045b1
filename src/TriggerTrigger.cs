/*
 * Relays trigger calls to other effect triggers. DoTrigger fires each EffectTrigger in
 * TriggersToTrigger, and UnTrigger releases each one in TriggersToUnTrigger, skipping null
 * entries. The two lists are independent, so a trigger can be started through one list and stopped
 * through the other.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerTrigger : AbstractTrigger
{
 	public List<EffectTrigger> TriggersToTrigger = new List<EffectTrigger>();
		
	public List<EffectTrigger> TriggersToUnTrigger = new List<EffectTrigger>();

	public override void DoTrigger()
	{
		if (TriggersToTrigger.Count == 0)
		{
			return;
		}

		foreach (EffectTrigger trigger in TriggersToTrigger) {
			if (null != trigger) {
				trigger.DoTrigger();
			}
		}
	}

    public override void UnTrigger()
	{
		if (TriggersToUnTrigger.Count == 0)
		{
			return;
		}

		foreach (EffectTrigger trigger in TriggersToUnTrigger) {
			if (null != trigger) {
				trigger.UnTrigger();
			}
		}
	}

	#region Unity_Callbacks

	private void Awake()
	{
		Racing.Messager.SubscribeToBroadcast(gameObject);
	}

	#endregion
}
