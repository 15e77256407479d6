using System;
using System.IO;

using UnityEngine;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, in a fresh save folder, and runs its frames.
public static class Game
{
	public static string SavePath;

	public static void Start(bool fresh = true)
	{
		EngineHost.Reset();
		if (fresh || SavePath == null)
			SavePath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(SavePath);
		EngineHost.SetDataPath(SavePath);
		GameStart.Start(GameStart.FindDataFolder());
		Run(1f);
	}

	public static void Run(float seconds)
	{
		for (float passed = 0f; passed < seconds - 0.0001f; passed += 0.05f)
			EngineHost.Step(0.05f);
	}
}
