// Stand-in for the game's servers: the console start of the account, game and chat server stand-in.
// Start: dotnet run --project stubs/GameServer [port] [tableDir]   (port default 7001, env GAME_SERVER_PORT; 0 = a free
// port, printed as "GameServer listening on 127.0.0.1:<port>"). One listener serves the account, game and chat roles:
// point the client's account host and the server list's game host at 127.0.0.1:<port>.
// tableDir (env GAME_SERVER_TABLES; default the first res/**/TABLE folder) holds the game's CSV tables (the TABLE bundle); the
// server takes from them what it hands out: StoreTable (goods, prices; storeType 3 = charges), ItemTable (a new hero's
// equipment: the lowest id of each part, ids 1 v p iii; an item's attrs, col 13), SkillTable (skills by SkillIndex 0-4: ids v*1000+slot*100+level),
// MissionTable, EggTable, DevilTable, SceneTable (land maps: ids 5xxxx) and VipTable (needRMB).
// The account server's activation codes answer over HTTP on the same port (POST /getcode, /code).
// Tests: new GameServer().Start(0) in-process, Stop(); GameServer.markPaid(orderId) pays a charge (nothing else does);
// GameServer.setClock(timeOfDay) moves the clock it judges by (and tells the client at its next heartbeat) on to that time of day.
using System;
using System.Threading;

namespace SOLVATOR.Server
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			GameServer server = new GameServer();
			server.Start(string.IsNullOrEmpty(port) ? 7001 : int.Parse(port), args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_TABLES"));
			Console.WriteLine("GameServer listening on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
