/*
 * Hands out audio source wrappers per owner; as an IDisposable, the provider needs disposing when
 * finished.
 */
using System;
using Zenmetor.SoundManager.Internals;

namespace Zenmetor.SoundManager.Internals
{
	public interface IAudioSourceProvider : IDisposable
	{
		IAudioSourceWrapper GetSource(IAudioSourceOwner owner);
	}
}
