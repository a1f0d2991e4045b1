// Stand-in for the sound engine's effect interfaces (Zenmetor.SoundManager.ISoundEffect, ISoundEffectInstance).
using System;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>A loaded effect: plays once at a point, or spawns instances that are played and stopped.</summary>
	public interface ISoundEffect : IDisposable
	{
		void Play(Vector3 position);

		ISoundEffectInstance SpawnInstance();
	}

	/// <summary>One playing copy of an effect, placed at position.</summary>
	public interface ISoundEffectInstance : IDisposable
	{
		Vector3 position { get; set; }

		void Play();

		void Stop();
	}
}
