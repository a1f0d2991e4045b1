// The host's part of a run (what Unity does for the game): sets where the game keeps its data,
// creates the boot scene's object(s) and runs the frame loop until the game has started or a
// frame limit passes.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 600;
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
		GameObject boot = new GameObject("Boot");
		boot.AddComponent<Boot>();
		FrameLoop.Run(maxFrames);
		Console.WriteLine("Ran " + Time.frameCount + " frames; the boot scene holds: " + boot.name);
		return 0;
	}
}
