namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// An audio source that IAudioSourceProvider hands to its owner.
	/// </summary>
	public interface IAudioSourceWrapper
	{
	}
}
