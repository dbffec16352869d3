// Stand-in for the maker's framework, written from its callers: kairo.common.cfg.Config.
// The build settings as mutable static fields. cfg.MyConfig derives from it and hides most of them,
// so the values callers read through Config are set here to match MyConfig where it matters (PID).
// Every server address is built from one setting, the environment variable TRADE_SERVER (default
// http://127.0.0.1:18080/), returned by Config.SERVER:
//   SERVER               the game's server: KairoBase.Connect sends every CGI there
//   NUMB_SERVER          = SERVER; RankingForm adds "getEncKeyOpenSSL.php" and "ranking/accessRankData.php"
//   KAIRO_ACOUNT_SERVER  = SERVER + "account/"; pages the ranking opens in the browser
//   URL_SITE             = SERVER + "site/"; the site the title and the banners open in the browser
// The setting is read once, when Config is first used.
using System;

namespace kairo.common.cfg
{
	public class Config
	{
		/// <summary>Where the server address comes from.</summary>
		private const string SERVER_VARIABLE = "TRADE_SERVER";

		/// <summary>The server address when TRADE_SERVER is not set.</summary>
		private const string DEFAULT_SERVER = "http://127.0.0.1:18080/";

		/// <summary>Log output (kairo.unity.util.Log prints only while this is set).</summary>
		public static bool PRINT = false;

		/// <summary>Debug display (text-size check, key hints).</summary>
		public static bool DEBUG = false;

		/// <summary>The carrier id; the same as cfg.MyConfig.PID.</summary>
		public static int PID = 9;

		/// <summary>Debug commands.</summary>
		public static bool DEBUG_CMD = false;

		/// <summary>Developer keys on the title screen (# re-download, * save download).</summary>
		public static bool DEBUG_CMD_DEV = false;

		/// <summary>The boot form's registration with the server every 30 starts (as cfg.MyConfig).</summary>
		public static bool REGIST_ENABLE = true;

		/// <summary>Ads: there is no ad service in this build.</summary>
		public static bool ADMOB_ENABLE = false;

		/// <summary>The official site, opened in the browser.</summary>
		public static string URL_SITE = SERVER + "site/";

		/// <summary>Base of the score and key CGIs of the ranking (ends with '/').</summary>
		public static string NUMB_SERVER = SERVER;

		/// <summary>Base of the account pages the ranking opens in the browser (ends with '/').</summary>
		public static string KAIRO_ACOUNT_SERVER = SERVER + "account/";

		/// <summary>
		/// The game's server: TRADE_SERVER, or http://127.0.0.1:18080/ when it is not set; always
		/// ends with '/'.
		/// </summary>
		public static string SERVER
		{
			get
			{
				if (server_ == null)
				{
					string server = Environment.GetEnvironmentVariable(SERVER_VARIABLE);
					if (string.IsNullOrEmpty(server))
					{
						server = DEFAULT_SERVER;
					}
					server_ = server.EndsWith("/") ? server : server + "/";
				}
				return server_;
			}
		}

		private static string server_;
	}
}
