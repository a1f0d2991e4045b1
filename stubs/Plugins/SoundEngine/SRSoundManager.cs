// Stand-in for the game's sound engine (SRSoundManager): plays nothing, keeps volumes, the pause state and a record of what was asked to play.
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.SoundManager;

/// <summary>
/// GetEffect gives a silent SRSoundEffect for any non-empty name (null for an empty one); there are
/// no sound configs, so no name is known to be an engine effect. Every play request, by an effect or
/// by an instance, is kept in PlayRequests (oldest first, at most MaxPlayRequests). Reached without a
/// using by its callers, hence the global namespace.
/// </summary>
public class SRSoundManager
{
	public sealed class PlayRequest
	{
		public PlayRequest(string effectName, Vector3 position, bool fromInstance)
		{
			EffectName = effectName;
			Position = position;
			FromInstance = fromInstance;
		}

		public string EffectName { get; private set; }

		/// <summary>Where it was asked to play (an instance's position at the time of Play).</summary>
		public Vector3 Position { get; private set; }

		/// <summary>True for ISoundEffectInstance.Play, false for a one-shot ISoundEffect.Play.</summary>
		public bool FromInstance { get; private set; }
	}

	public const int MaxPlayRequests = 1000;

	static SRSoundManager instance;

	readonly List<PlayRequest> playRequests = new List<PlayRequest>();

	SRSoundManager()
	{
		VolumeSounds = 1f;
		VolumeMusic = 1f;
	}

	/// <summary>The one sound manager; it exists before Activate, so settings can be read early.</summary>
	public static SRSoundManager smInstance
	{
		get
		{
			if (instance == null) instance = new SRSoundManager();
			return instance;
		}
	}

	public static bool IsActivated { get; private set; }

	public static void Activate()
	{
		IsActivated = true;
		if (instance == null) instance = new SRSoundManager();
	}

	/// <summary>0 to 1, as the game sets it; kept as given.</summary>
	public float VolumeSounds { get; set; }

	/// <summary>0 to 1, as the game sets it; kept as given.</summary>
	public float VolumeMusic { get; set; }

	/// <summary>True between PauseSoundSystem and ResumeSoundSystem.</summary>
	public bool IsPaused { get; private set; }

	public IList<PlayRequest> PlayRequests { get { return playRequests.AsReadOnly(); } }

	public void ClearPlayRequests()
	{
		playRequests.Clear();
	}

	public ISoundEffect GetEffect(string effectName)
	{
		if (string.IsNullOrEmpty(effectName)) return null;
		return new SRSoundEffect(effectName);
	}

	/// <summary>fadeTime: seconds a real mixer would take to fade out; the pause is immediate here.</summary>
	public void PauseSoundSystem(float fadeTime)
	{
		IsPaused = true;
	}

	/// <summary>fadeTime: seconds a real mixer would take to fade in; the resume is immediate here.</summary>
	public void ResumeSoundSystem(float fadeTime)
	{
		IsPaused = false;
	}

	internal void Record(string effectName, Vector3 position, bool fromInstance)
	{
		if (playRequests.Count >= MaxPlayRequests) playRequests.RemoveAt(0);
		playRequests.Add(new PlayRequest(effectName, position, fromInstance));
	}
}
