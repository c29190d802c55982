// Stand-in for the game's servers: `dotnet run --project stubs/GameServer -- <port> [state.json]` serves them on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 18611;
string stateFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "state.json");
GameServer server = new GameServer();
server.Start(port, stateFile);
Console.WriteLine("GameServer on http://127.0.0.1:" + port + "/ state " + stateFile);
ManualResetEventSlim stop = new ManualResetEventSlim();
Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
stop.Wait();
server.Stop();
