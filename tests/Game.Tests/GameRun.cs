using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A fresh folder for the game's saved data, and the Player's start in it.
/// </summary>
public static class GameRun
{
	public static string NewDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>
	/// Starts the game offline as the Player does; fails the test if it doesn't start.
	/// </summary>
	public static void Start(string folder)
	{
		Xunit.Assert.True(Program.Start(folder, Program.OfflineFlags, 3000), "the game did not start");
	}

	public static void Frames(int count)
	{
		FrameLoop.Run(count);
	}
}
