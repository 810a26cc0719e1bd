// Stand-in for the game server's process: serves on the port given by args[0] or env PORT (none: a free port) until killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PORT");
			Server server = Server.Start(null, string.IsNullOrEmpty(port) ? 0 : int.Parse(port));
			Console.WriteLine("GameServer listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
