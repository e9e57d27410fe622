// Stand-in for the game's servers (the HTTP API at the auth host, the chat server and the game server), which cannot be
// had: one process on this machine, HTTP on one port, chat TCP on another and the game server's TCP (Game.cs, Rooms.cs)
// on a third. State lives in memory; every answer is
// computed from the requests and from the catalog (Catalog.cs: the game's data and ServerData.json).
//
// HTTP: every call is a POST to /<path> with the body {"i":-1,"data":<the request TO with its "$type">} and the
// session in the "token" header; the answer is HTTP 200 with {"i":0,"data":<answer TO>,"error":null} or an error
// {"code":..,"key":..,"text":..} (the game's ResponseData). v/entryPoint, v/checkServer, v/profile/auth and v/db/*
// come before login, without a token; any other path without a known token is NOT_AUTHORIZED.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using MW2.Managers;
using MW2.ServerApi;

namespace Server {

    /// <summary>An error answer (the game's ErrorCode).</summary>
    public sealed class ApiError : Exception {

        public readonly ErrorCode code;

        public ApiError(ErrorCode code, string text = null) : base(text ?? code.ToString()) {

            this.code = code;

        }

    }

    public sealed partial class Stand : IDisposable {

        public readonly int httpPort;
        public readonly int chatPort;
        public readonly int gamePort;

        internal readonly object sync = new object();
        internal readonly Catalog catalog;
        internal readonly Chat chat;

        private readonly HttpListener http = new HttpListener();
        private readonly Thread httpThread;
        private volatile bool running = true;

        private readonly Dictionary<string, Func<User, ModelTO, object>> calls = new Dictionary<string, Func<User, ModelTO, object>>();
        /// <summary>The host the request being answered reached (the game server is on it too).</summary>
        private string requestHost;

        private Stand(int httpPort, int chatPort, int gamePort, string folder) {

            this.httpPort = httpPort;
            this.chatPort = chatPort;
            this.gamePort = gamePort;
            this.catalog = new Catalog(folder);
            this.RegisterCalls();

            this.http.Prefixes.Add(string.Format("http://*:{0}/", httpPort));
            this.http.Start();
            this.chat = new Chat(this, chatPort);
            this.StartGame();
            this.httpThread = StartThread("http", this.ServeHttp);

        }

        /// <summary>Starts listening; folder holds Resources/ (the game's data) and ServerData.json.</summary>
        public static Stand Start(int httpPort, int chatPort, int gamePort, string folder) {

            return new Stand(httpPort, chatPort, gamePort, folder);

        }

        public void Dispose() {

            this.running = false;
            this.http.Close();
            this.chat.Close();
            this.CloseGame();

        }

        // The threads resolve the game's types in this program's load context (a caller may run in another one).
        internal static Thread StartThread(string name, Action body) {

            var thread = new Thread(() => {
                using (AssemblyLoadContext.EnterContextualReflection(typeof(Stand).Assembly)) body();
            }) { IsBackground = true, Name = name };
            thread.Start();
            return thread;

        }

        private void ServeHttp() {

            while (this.running == true) {

                HttpListenerContext context;
                try {
                    context = this.http.GetContext();
                } catch (Exception) {
                    return;
                }

                try {
                    this.Answer(context);
                } catch (Exception e) {
                    Console.Error.WriteLine("server: " + e);
                    try { context.Response.Abort(); } catch (Exception) { }
                }

            }

        }

        private void Answer(HttpListenerContext context) {

            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var request = JSON.Deserialize<RequestData<ModelTO>>(body);
            var token = context.Request.Headers["token"];

            object data = null;
            Error error = null;
            lock (this.sync) {

                try {
                    data = this.Call(path, token, request != null ? request.data : null, context.Request.Url.Host);
                } catch (ApiError e) {
                    error = new Error { code = e.code, text = e.Message };
                } catch (Exception e) when (e is NullReferenceException || e is InvalidCastException) {
                    // A request without the data its path needs.
                    error = new Error { code = ErrorCode.BAD_REQUEST, text = path };
                }

            }

            var answer = "{\"i\":0,\"data\":" + JSON.Serialize(data) + ",\"error\":" + JSON.Serialize(error) + "}";
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();

        }

        private object Call(string path, string token, ModelTO to, string host) {

            switch (path) {
                // The auth host the client reached stays its auth host (the port is kept from its settings).
                case "v/entryPoint": return new EntryPointResponseTO { authHost = host, statHost = host };
                case "v/checkServer": return new CheckServerResponseTO();
                case "v/profile/auth": return this.Auth((AuthTO)to);
            }

            this.requestHost = host;
            this.sessions.TryGetValue(token ?? string.Empty, out var user);
            if (user == null && path.StartsWith("v/db/", StringComparison.Ordinal) == false) throw new ApiError(ErrorCode.NOT_AUTHORIZED);
            if (this.calls.TryGetValue(path, out var call) == false) throw new ApiError(ErrorCode.NOT_IMPLEMENTED, path);
            return call(user, to);

        }

        private void RegisterCalls() {

            this.RegisterProfileCalls();
            this.RegisterEconomyCalls();
            this.RegisterSocialCalls();
            this.RegisterRoomCalls();

        }

        private void On<T>(string path, Func<User, T, object> call) where T : ModelTO {

            this.calls.Add(path, (user, to) => call(user, to as T));

        }

    }

}
