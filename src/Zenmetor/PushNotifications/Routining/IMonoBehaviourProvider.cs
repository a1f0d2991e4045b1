/*
 * Exposes a MonoBehaviour instance and a Release method for the holder to call.
 */
using UnityEngine;

namespace Zenmetor.PushNotifications.Routining
{
	public interface IMonoBehaviourProvider
	{
		MonoBehaviour monoBehaviour { get; }
		void Release();
	}
}
