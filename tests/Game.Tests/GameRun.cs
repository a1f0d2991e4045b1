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

	/// <summary>
	/// Starts the game for a player whose tutorial stands at the given state, as a start finds it
	/// saved (a new player's first start would load the tutorial's own race).
	/// </summary>
	public static void StartAt(Game.TutorialState state)
	{
		string folder = NewDataFolder();
		Start(folder);
		Env.play.SaveTutorialState(state);
		Start(folder);
	}

	public static void Frames(int count)
	{
		FrameLoop.Run(count);
	}
}
