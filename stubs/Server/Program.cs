// Stand-in for the game's servers: the program (see Stand.cs). Options: --http PORT (8480), --chat PORT (8481),
// --game PORT (8482: the game server). It serves until it is stopped (Ctrl+C).
using System;
using System.Threading;

namespace Server {

    public static class Program {

        public static void Main(string[] args) {

            int http = 8480, chat = 8481, game = 8482;
            for (int i = 0; i + 1 < args.Length; i += 2) {

                switch (args[i]) {
                    case "--http": http = int.Parse(args[i + 1]); break;
                    case "--chat": chat = int.Parse(args[i + 1]); break;
                    case "--game": game = int.Parse(args[i + 1]); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }

            }

            using (Stand.Start(http, chat, game, AppContext.BaseDirectory)) {

                Console.WriteLine(string.Format("server: http {0}, chat {1}, game {2}", http, chat, game));
                Thread.Sleep(Timeout.Infinite);

            }

        }

    }

}
