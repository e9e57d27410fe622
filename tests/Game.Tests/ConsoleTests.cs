using System;
using System.IO;
using MW2.UI.EditorTools.Console;
using UnityEngine;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The developer console: the back-quote key opens and closes it, typed lines run through ConsoleManager.
	public class ConsoleTests
	{
		[Fact]
		public void BackQuoteOpensTheConsoleAndTypedCommandsRunOrAreRefused() => Isolated.Run(() =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			host.Execute("key BackQuote");
			Assert.NotNull(WindowSystem.FindOpened<ConsoleScreen>());
			foreach (var line in new[] { "help", "foo", "time get", "quality index 2", "productinfo version", "bind q quality index 3", "bp q" })
			{
				host.Execute("type ConsoleScreen commandLine " + line);
			}
			host.Execute("list");
			var text = output.ToString();
			Assert.Contains("productinfo\n  version: Prints current version id", text);
			Assert.Contains("Unknown command: foo (type help)", text);
			// An admin module without a developer key in local.xml.
			Assert.Contains("time: access denied", text);
			Assert.Contains("Product version: \t2.4.0b", text);
			// The bind plays its command line.
			Assert.Equal(3, QualitySettings.GetQualityLevel());
			host.Execute("key BackQuote");
			var closed = output.ToString().Length;
			host.Execute("list");
			Assert.DoesNotContain("commandLine", output.ToString().Substring(closed));
		});

		// With a developer key in local.xml the admin modules (time, window system) run.
		[Fact]
		public void AdminCommandsRunWithADeveloperKey() => Isolated.Run(() =>
		{
			var cwd = GameStart.NewDataFolder();
			File.WriteAllText(Path.Combine(cwd, "local.xml"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "local.xml")).Replace("</properties>", "<devKey>1</devKey></properties>"));
			var output = new StringWriter();
			var host = Host.Start(new[] { "--data", GameStart.NewDataFolder(), "--cwd", cwd }, output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			host.Execute("key BackQuote");
			host.Execute("type ConsoleScreen commandLine time set 2");
			host.Execute("type ConsoleScreen commandLine time get");
			host.Execute("list");
			Assert.Contains("Current: 2", output.ToString());
			Assert.Equal(2f, Time.timeScale);
			// The window-system module's states: each window's type and state, a line each.
			host.Type("type ConsoleScreen commandLine uiws state", "list");
			Assert.Contains("\"<color=#fff>MW2.UI.Consoles.MainConsole.MainConsoleScreen Shown</color>\"", output.ToString());
			// The window-system module's restart: every window goes and the default ones (the main console) come back.
			var mark = output.ToString().Length;
			host.Execute("type ConsoleScreen commandLine uiws restart");
			Assert.Contains("hidden MainConsoleScreen", output.ToString().Substring(mark));
			Assert.NotNull(WindowSystem.FindOpened<MW2.UI.Consoles.MainConsole.MainConsoleScreen>());
		});
	}
}
