/*
 * Supplies an update event, a level-loaded event and a real game time value.
 */
using Zenmetor.SoundManager.Internals;

namespace Zenmetor.SoundManager.Internals
{
	public interface IUpdatePump
	{
		IEvent updateEvent { get; }

		IEvent levelLoadedEvent { get; }

		float realGameTime { get; }
	}
}
