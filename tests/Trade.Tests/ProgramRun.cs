using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Trade.Tests
{
	/// <summary>
	/// Runs the program in this process the way the player does, as if it had just been started:
	/// the static state of the program is put back to what it was before the first run.
	/// </summary>
	public static class ProgramRun
	{
		private static readonly List<KeyValuePair<FieldInfo, object>> statics_ = new List<KeyValuePair<FieldInfo, object>>();

		private static string server_;

		static ProgramRun()
		{
			foreach (Type t in typeof(main.Main).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters)
				{
					continue;
				}
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsLiteral && !f.IsInitOnly)
					{
						statics_.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
					}
				}
			}
		}

		private static object Copy(object value)
		{
			Array a = value as Array;
			return a != null ? a.Clone() : value;
		}

		/// <summary>
		/// Starts a server stand-in on a free port of this machine, serving the game's data and
		/// reporting <paramref name="latestVersion"/> as the app's latest version; returns its address.
		/// </summary>
		public static string StartServer(int latestVersion)
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			new server.GameServer(port, Path.Combine(AppContext.BaseDirectory, "data"), latestVersion);
			return "http://127.0.0.1:" + port + "/";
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
		/// and the server at <paramref name="server"/> (a stand-in of the app's own version when
		/// null), plays the commands and returns what it printed.
		/// </summary>
		public static string Play(string commands, string dataFolder = null, string server = null)
		{
			if (server == null)
			{
				server = server_ ?? (server_ = StartServer(106));
			}
			foreach (KeyValuePair<FieldInfo, object> kv in statics_)
			{
				kv.Key.SetValue(null, Copy(kv.Value));
			}
			Environment.SetEnvironmentVariable("TRADE_SERVER", server);
			Environment.SetEnvironmentVariable("TRADE_DATA", dataFolder ?? NewDataFolder());
			Environment.SetEnvironmentVariable("TRADE_FAST", "1");
			StringWriter output = new StringWriter();
			new Player(new StringReader(commands), output).Run();
			return output.ToString();
		}
	}
}
