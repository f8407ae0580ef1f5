// Stand-in for the game's servers: the console start of the account, game and chat server stand-in.
// Start: dotnet run --project stubs/GameServer [port] [tableDir]   (port default 7001, env GAME_SERVER_PORT; 0 = a free
// port, printed as "GameServer listening on 127.0.0.1:<port>"). One listener serves the account, game and chat roles:
// point the client's account host and the server list's game host at 127.0.0.1:<port>.
// tableDir (env GAME_SERVER_TABLES; default the first res/**/TABLE folder) holds the game's CSV tables; the server
// reads from them the ids it hands out: StoreTable (goods and prices), ItemTable (a new hero's equipment: the lowest
// id of each part of its vocation), SkillTable (a hero's skills: ids v*1000+i*100+level), MissionTable, EggTable,
// DevilTable and SceneTable (the map ids of the campaign).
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
