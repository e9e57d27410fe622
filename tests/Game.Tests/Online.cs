using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Server;

namespace Game.Tests
{
	// An online start: the server stand-in on free ports of this machine (in this process, stopped at the end) and the
	// game started with a local.xml that points at it (written into a working folder of its own).
	public sealed class Online : IDisposable
	{
		// Chosen together (all held open until each is known), so no two are the same.
		private readonly int[] ports = FreePorts(3);
		public int httpPort => this.ports[0];
		public int chatPort => this.ports[1];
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
			this.server = Stand.Start(this.httpPort, this.chatPort, this.ports[2], AppContext.BaseDirectory);
		}

		public Host Run(string platform, StringWriter output = null, string data = null)
		{
			return Host.Start(new[] { "--platform", platform, "--data", data ?? GameStart.NewDataFolder(), "--cwd", this.folder }, output ?? new StringWriter());
		}

		// Another player's client: a guest login on the server, then calls as that player (the game's request envelope).
		public sealed class Player
		{
			private static readonly HttpClient http = new HttpClient();
			private readonly string host;
			private string token = string.Empty;
			public long id;

			public Player(Online online, string device)
			{
				this.host = "http://127.0.0.1:" + online.httpPort + "/";
				var auth = this.Call("v/profile/auth", "MW2.ServerApi.AuthTO", "\"authType\":0,\"platform\":\"android\",\"guid\":\"" + device + "\"");
				this.token = (string)auth["token"];
				this.id = (long)auth["userId"];
			}

			public JToken Call(string path, string type = null, string fields = null)
			{
				var data = (type == null ? "null" : "{\"$type\":\"" + type + ", Assembly-CSharp\"," + fields + "}");
				var request = new HttpRequestMessage(HttpMethod.Post, this.host + path) { Content = new StringContent("{\"i\":-1,\"data\":" + data + "}", Encoding.UTF8, "application/json") };
				request.Headers.Add("token", this.token);
				var answer = JObject.Parse(http.Send(request).Content.ReadAsStringAsync().Result);
				if (answer["error"].Type != JTokenType.Null) throw new InvalidOperationException(path + ": " + answer["error"]);
				return answer["data"];
			}
		}

		public void Dispose()
		{
			if (this.server != null) this.server.Dispose();
		}

		private static int[] FreePorts(int count)
		{
			var listeners = new TcpListener[count];
			for (var i = 0; i < count; i++)
			{
				listeners[i] = new TcpListener(IPAddress.Any, 0);
				listeners[i].Start();
			}
			var ports = Array.ConvertAll(listeners, x => ((IPEndPoint)x.LocalEndpoint).Port);
			foreach (var listener in listeners) listener.Stop();
			return ports;
		}
	}
}
