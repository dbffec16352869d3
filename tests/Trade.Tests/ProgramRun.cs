using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Trade.Tests
{
	/// <summary>
	/// Runs the program in this process the way the player does, each run as if the program had
	/// just been started: its own copy of the program, with static state of its own.
	/// </summary>
	public static class ProgramRun
	{
		/// <summary>
		/// Starts a server stand-in on a free port of this machine, serving the game's data and
		/// reporting <paramref name="latestVersion"/> as the app's latest version; returns its address.
		/// </summary>
		public static string StartServer(int latestVersion)
		{
			server.GameServer started;
			return StartServer(latestVersion, out started);
		}

		public static string StartServer(int latestVersion, out server.GameServer started)
		{
			int port = FreePort();
			started = new server.GameServer(port, Path.Combine(AppContext.BaseDirectory, "data"), latestVersion);
			return "http://127.0.0.1:" + port + "/";
		}

		/// <summary>An address on this machine where no server listens.</summary>
		public static string NoServer()
		{
			return "http://127.0.0.1:" + FreePort() + "/";
		}

		private static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>A new empty folder for the saves.</summary>
		public static string NewDataFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "trade-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Starts the program with the saves in <paramref name="dataFolder"/> (a new one when null)
		/// and the server at <paramref name="server"/> (a new stand-in of the app's own version when
		/// null), plays the commands and returns what it printed. <paramref name="before"/> gets the
		/// program's assembly before it starts.
		/// </summary>
		public static string Play(string commands, string dataFolder = null, string server = null, Action<Assembly> before = null)
		{
			if (server == null)
			{
				server = StartServer(106);
			}
			Environment.SetEnvironmentVariable("TRADE_SERVER", server);
			Environment.SetEnvironmentVariable("TRADE_DATA", dataFolder ?? NewDataFolder());
			Environment.SetEnvironmentVariable("TRADE_FAST", "1");
			Assembly program = new AssemblyLoadContext(null).LoadFromAssemblyPath(typeof(main.Main).Assembly.Location);
			if (before != null)
			{
				before(program);
			}
			StringWriter output = new StringWriter();
			Type player = program.GetType("UnityEngine.Player");
			object p = Activator.CreateInstance(player, new StringReader(commands), output);
			player.GetMethod("Run").Invoke(p, null);
			return output.ToString();
		}
	}
}
