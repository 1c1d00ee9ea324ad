// Stands in for the game's server: runs the stand-in server alone.
//
// Settings (a command-line argument wins over the environment variable):
//   --port N          GAME_SERVER_PORT         port on 127.0.0.1 (default 8080; 0 = any free port)
//   --data DIR        GAME_SERVER_DATA         the data folder (default "data")
//   --state DIR       GAME_SERVER_STATE        folder that keeps users, results and messages (default: memory only)
//   --version N       GAME_SERVER_VERSION      serverSelect.version (default 1)
//   --develop B       GAME_SERVER_DEVELOP      serverSelect.develop_flg (default true: no v<N>/ in data URLs)
//   --maintenance B   GAME_SERVER_MAINTENANCE  serverSelect.maintenance_flg (default false)
//   --host NAME       GAME_SERVER_HOST         the made-up host named in the server select (default game.server)
// Example: dotnet run --project stubs/Server -- --port 8080 --data data --state /tmp/gamestate
// Point the game at it as its HTTP proxy (http://127.0.0.1:<port>). Ctrl+C stops it.

using System;
using System.Threading;

static class Program
{
	public static void Main (string[] args)
	{
		string port = Setting(args, "port", "GAME_SERVER_PORT") ?? "8080";
		string data = Setting(args, "data", "GAME_SERVER_DATA") ?? "data";
		string state = Setting(args, "state", "GAME_SERVER_STATE");
		GameServer server = GameServer.Start(int.Parse(port), data, state);
		server.Version = int.Parse(Setting(args, "version", "GAME_SERVER_VERSION") ?? "1");
		server.DevelopFlg = bool.Parse(Setting(args, "develop", "GAME_SERVER_DEVELOP") ?? "true");
		server.MaintenanceFlg = bool.Parse(Setting(args, "maintenance", "GAME_SERVER_MAINTENANCE") ?? "false");
		server.Host = Setting(args, "host", "GAME_SERVER_HOST") ?? server.Host;
		Console.WriteLine("game server on http://127.0.0.1:" + server.Port + "/ data " + data + " state " + (state ?? "(memory)"));

		ManualResetEvent stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
		stop.WaitOne();
		server.Stop();
	}

	static string Setting (string[] args, string name, string env)
	{
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--" + name) {
				return args[i + 1];
			}
		}
		string value = Environment.GetEnvironmentVariable(env);
		return string.IsNullOrEmpty(value) ? null : value;
	}
}
