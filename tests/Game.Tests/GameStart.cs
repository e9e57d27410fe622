using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI.Windows;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Starts the game as the program does (Host.Start) with its own data folder; run it once in an Isolated body.
	public static class GameStart
	{
		public static Host Run(string platform, StringWriter output = null, string data = null)
		{
			data = data ?? NewDataFolder();
			return Host.Start(new[] { "--platform", platform, "--data", data, "--cwd", AppContext.BaseDirectory }, output ?? new StringWriter());
		}

		public static string NewDataFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static T Shown<T>() where T : WindowBase
		{
			return WindowSystem.FindOpened<T>();
		}
	}
}
