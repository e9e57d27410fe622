using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Server;

namespace Game.Tests
{
	// An online start: the server stand-in on free ports of this machine (in this process, stopped at the end) and the
	// game started with a local.xml that points at it (written into a working folder of its own).
	public sealed class Online : IDisposable
	{
		public readonly int httpPort = FreePort();
		public readonly int chatPort = FreePort();
		public readonly string folder = GameStart.NewDataFolder();
		public Stand server;

		public static Online Start(bool serverUp = true)
		{
			var online = new Online();
			File.WriteAllText(Path.Combine(online.folder, "local.xml"),
				"<properties><authHost>127.0.0.1</authHost><authPort>" + online.httpPort + "</authPort></properties>");
			if (serverUp == true) online.StartServer();
			return online;
		}

		public void StartServer()
		{
			this.server = Stand.Start(this.httpPort, this.chatPort, FreePort(), AppContext.BaseDirectory);
		}

		public Host Run(string platform, StringWriter output = null)
		{
			return Host.Start(new[] { "--platform", platform, "--data", GameStart.NewDataFolder(), "--cwd", this.folder }, output ?? new StringWriter());
		}

		public void Dispose()
		{
			if (this.server != null) this.server.Dispose();
		}

		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
