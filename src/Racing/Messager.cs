using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Delivers the race's messages (the classes of Racing.Events). A message goes to every
	/// component that has a method named after the message's class taking that message, on every
	/// active object of the scene and on every object subscribed with SubscribeToBroadcast, active
	/// or not. Disabled components receive it too, so handlers check enabled themselves. Delivery is
	/// immediate: a message sent from a handler is delivered before the sender's next line.
	/// </summary>
	public class Messager
	{
		private static readonly List<GameObject> _subscribers = new List<GameObject>();
		private static readonly Dictionary<KeyValuePair<Type, Type>, MethodInfo> _handlers = new Dictionary<KeyValuePair<Type, Type>, MethodInfo>();

		/// <summary>
		/// Makes the object receive broadcasts even while it is inactive. A destroyed subscriber is
		/// dropped at the next broadcast.
		/// </summary>
		public static void SubscribeToBroadcast(GameObject target)
		{
			if (target != null && !_subscribers.Contains(target))
			{
				_subscribers.Add(target);
			}
		}

		public static void BroadcastGlobalMessage(object message)
		{
			if (message == null)
			{
				return;
			}

			// The receivers are collected first, so objects created or destroyed by a handler do
			// not change this delivery.
			_subscribers.RemoveAll(go => go == null);
			List<GameObject> targets = new List<GameObject>(_subscribers);
			foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			{
				GameObject go = found as GameObject;
				if (go != null && !targets.Contains(go))
				{
					targets.Add(go);
				}
			}

			foreach (GameObject go in targets)
			{
				if (go == null)
				{
					continue;
				}

				foreach (MonoBehaviour receiver in go.GetComponents<MonoBehaviour>())
				{
					if (receiver == null)
					{
						continue;
					}

					MethodInfo handler = FindHandler(receiver.GetType(), message.GetType());
					if (handler == null)
					{
						continue;
					}

					try
					{
						handler.Invoke(receiver, new object[] { message });
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e);
					}
				}
			}
		}

		/// <summary>
		/// The handler is the instance method named after the message class, public or not,
		/// declared on the receiver's class or a base class, with one parameter the message fits.
		/// </summary>
		private static MethodInfo FindHandler(Type receiverType, Type messageType)
		{
			KeyValuePair<Type, Type> key = new KeyValuePair<Type, Type>(receiverType, messageType);
			MethodInfo found;
			if (_handlers.TryGetValue(key, out found))
			{
				return found;
			}

			for (Type t = receiverType; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != messageType.Name)
					{
						continue;
					}

					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(messageType))
					{
						found = m;
						break;
					}
				}
			}

			_handlers[key] = found;
			return found;
		}
	}
}
