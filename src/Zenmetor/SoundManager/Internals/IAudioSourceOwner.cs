namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// Whoever asks IAudioSourceProvider for an audio source.
	/// </summary>
	public interface IAudioSourceOwner
	{
	}
}
