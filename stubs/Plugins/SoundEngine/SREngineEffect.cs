// Stand-in for the sound engine's engine-noise effect (SREngineEffect) and its RPM-driven instance (SREngineEffectControllable): silent.
/// <summary>
/// An engine effect whose instances follow an RPM value. SRSoundManager.GetEffect never gives one
/// (there are no sound configs to say which names are engines), so the game's engine loops stay unmade.
/// </summary>
public class SREngineEffect : SRSoundEffect
{
	public SREngineEffect(string name) : base(name)
	{
	}

	public override Zenmetor.SoundManager.ISoundEffectInstance SpawnInstance()
	{
		return new SREngineEffectControllable(Name);
	}
}

public class SREngineEffectControllable : SRSoundEffectInstance
{
	public SREngineEffectControllable(string name) : base(name)
	{
	}

	/// <summary>The engine speed the sound would follow; kept as given.</summary>
	public float currentRPM { get; set; }

	/// <summary>A real mixer would move its cross-fades to currentRPM here; nothing is mixed.</summary>
	public void UpdateFades()
	{
	}
}
