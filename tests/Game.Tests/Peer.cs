using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
	// Another player's game: the host program in a process of its own (its own data folder, the online start's local.xml),
	// driven by typed lines; what it prints is kept line by line.
	public sealed class Peer : IDisposable
	{
		private readonly Process process;
		private readonly List<string> lines = new List<string>();

		public Peer(Online online, string platform = "LinuxPlayer")
		{
			var start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			foreach (var argument in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--platform", platform, "--data", GameStart.NewDataFolder(), "--cwd", online.folder })
			{
				start.ArgumentList.Add(argument);
			}
			this.process = Process.Start(start);
			this.process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (this.lines) this.lines.Add(e.Data); };
			this.process.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (this.lines) this.lines.Add(e.Data); };
			this.process.BeginOutputReadLine();
			this.process.BeginErrorReadLine();
		}

		public void Type(params string[] lines)
		{
			foreach (var line in lines) this.process.StandardInput.WriteLine(line);
			this.process.StandardInput.Flush();
		}

		// True once a printed line holds the text.
		public bool Printed(string text)
		{
			lock (this.lines) return this.lines.Any(x => x.Contains(text));
		}

		public string Output
		{
			get { lock (this.lines) return string.Join("\n", this.lines); }
		}

		// The e-mail login of the desktop UI (its form shows once the guest login is refused), up to the main console.
		public void Login(string email)
		{
			this.Type("await LoginScreen", "wait 2", "type LoginScreen email " + email, "type LoginScreen password secret", "press LoginScreen loginButton", "await MainConsoleScreen");
		}

		public void Dispose()
		{
			try
			{
				this.Type("quit");
				this.process.StandardInput.Close();
				if (this.process.WaitForExit(5000) == false) this.process.Kill(true);
			}
			catch (Exception)
			{
				if (this.process.HasExited == false) this.process.Kill(true);
			}
			this.process.Dispose();
		}
	}
}
