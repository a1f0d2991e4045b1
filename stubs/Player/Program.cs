// The host's part of a run (what Unity does for the game): sets where the game keeps its data and
// the offline flags, creates the boot scene's object (the Env component, which starts the game's
// services), runs the frame loop until the game has started or a frame limit passes, and prints a
// summary of the started game.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using UnityEngine;

public static class Program
{
	public const EnvFlags OfflineFlags = EnvFlags.UsesOfflineProxy | EnvFlags.SkipDCP | EnvFlags.UseEmbededReference | EnvFlags.SaveProgressionInOfflineBuild;

	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;
		bool started = Start(Path.Combine(AppContext.BaseDirectory, "persistent"), OfflineFlags, maxFrames);
		if (!started)
		{
			Console.WriteLine("The game did not start within " + maxFrames + " frames.");
			return 1;
		}
		Console.WriteLine(Summary());
		return 0;
	}

	/// <summary>
	/// A new run of the host: the services of a run before are shut down (they hold the plug-ins'
	/// static events), then the boot scene's Env object with the given flags, frames run until
	/// the session has started; true when it has.
	/// </summary>
	public static bool Start(string persistentDataPath, EnvFlags flags, int maxFrames)
	{
		Env.ShutDownServices();
		FrameLoop.Reset();
		Application.persistentDataPath = persistentDataPath;
		Application.LoadLevel("Boot");
		Env.flags = new FlagsWrapper<EnvFlags>(flags);
		new GameObject("Env").AddComponent<Env>();
		return FrameLoop.RunUntil(() => Env.flags.Has(EnvFlags.SessionStarted), maxFrames);
	}

	public static string Summary()
	{
		IPlayInfo info = Env.play.info;
		List<string> bikes = Env.play.state.vehiclesOwned.ConvertAll(v => v.vehicle.id);
		List<string> events = new List<string>();
		foreach (StaticEventGroupRef group in Env.play.state.staticEventGroupsUnLocked)
		{
			foreach (StaticEventChainRef chain in group.chains)
			{
				StaticEventRef current = info.GetCurrentEventInChain(chain);
				if (!info.IsEventChainLocked(chain) && current != null) events.Add(current.id);
			}
		}
		return "Started game:\n"
			+ "  nickname: " + info.GetNickname() + "\n"
			+ "  soft currency: " + info.GetSoftCurrencyOwned() + ", hard currency: " + info.GetHardCurrencyOwned() + "\n"
			+ "  tier: " + info.GetCurrentTier() + ", level: " + info.GetCurrentLevel() + "\n"
			+ "  bikes owned: " + string.Join(", ", bikes) + "; selected: " + info.GetSelectedVehicle().vehicle.id + "\n"
			+ "  events open: " + string.Join(", ", events);
	}
}
