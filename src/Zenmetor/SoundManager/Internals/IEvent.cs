/*
 * Minimal event contract that adds and removes parameterless Action handlers.
 */
using System;

namespace Zenmetor.SoundManager.Internals
{
	public interface IEvent
	{
		void AddHandler(Action handler);

		void RemoveHandler(Action handler);
	}
}
