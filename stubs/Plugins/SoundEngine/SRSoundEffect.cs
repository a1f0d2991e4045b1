// Stand-in for a sound engine effect and its instances (SRSoundEffect, SRSoundEffectInstance): silent, each Play is recorded by SRSoundManager.
using UnityEngine;
using Zenmetor.SoundManager;

public class SRSoundEffect : ISoundEffect
{
	public SRSoundEffect(string name)
	{
		Name = name;
	}

	public string Name { get; private set; }

	public bool IsDisposed { get; private set; }

	public void Play(Vector3 position)
	{
		SRSoundManager.smInstance.Record(Name, position, false);
	}

	public virtual ISoundEffectInstance SpawnInstance()
	{
		return new SRSoundEffectInstance(Name);
	}

	public void Dispose()
	{
		IsDisposed = true;
	}
}

public class SRSoundEffectInstance : ISoundEffectInstance
{
	public SRSoundEffectInstance(string name)
	{
		Name = name;
	}

	public string Name { get; private set; }

	public Vector3 position { get; set; }

	/// <summary>True between Play and Stop (or Dispose); nothing is heard either way.</summary>
	public bool IsPlaying { get; private set; }

	public bool IsDisposed { get; private set; }

	public void Play()
	{
		IsPlaying = true;
		SRSoundManager.smInstance.Record(Name, position, true);
	}

	public void Stop()
	{
		IsPlaying = false;
	}

	public void Dispose()
	{
		IsPlaying = false;
		IsDisposed = true;
	}
}
