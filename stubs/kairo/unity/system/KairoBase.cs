// Stand-in for the maker's framework, written from its callers: kairo.unity.system.KairoBase.
// Its callers: system.KairoService, the friend classes, FriendForm, InstallManager. The base of the
// app's online service, a singleton that system.KairoService fills.
//
// Server CGIs, relative to kairo.common.cfg.Config.SERVER. Every request is a GET whose query
// starts with the identity parameters
//     uid=<user id; empty until the server issued one>&pid=<Config.PID>&ver=<appliVersion_>
// followed by the caller's own (MakeQuery pieces):
//   version.php        reply: the app's latest version as decimal text ("106"). GetLatestVersion;
//                      on any failure the app's own version counts, so no upgrade is asked for.
//   regist_user.php    reply: a new user id, decimal digits. CheckUserId asks for one while the
//                      system data holds none. The user id is also the player's friend id.
//   any other path     what the game asks for through Connect (friend/regist_friend.php, ...).
// A failed request (unreachable, a status outside 2xx) throws from Connect; kairo.unity.io.Http
// keeps its code and the server's error text.
// There is no Kairo account sign-in in this build: login_ stays false.
//
// Entry points for the game's own code (main.Main, main.AppData):
//   void Init()                  runs OnInit once: the project's managers start. Call it right after
//                                creating the service, before the system data is loaded.
//   void Start()                 counts this start (startCount_) and saves (Save), runs OnStart and
//                                then marks the service started (start_), after which Update does
//                                its work. OnStart waits while the forms it pushes show: call Start
//                                on a thread of its own, after the system data was loaded.
//   byte[] WriteSystemData()     the service's part of the system save (below).
//   void LoadSystemData(byte[])  reads it back and runs OnLoad. Null or empty data (nothing saved yet)
//                                resets the service's fields and does not run OnLoad.
//   void NewGameData(bool take)  runs OnNewGame for a game started anew.
//   byte[] WriteGameData()       the service's part of a game save: what OnWriteGame writes.
//   void LoadGameData(byte[])    hands it to OnLoadGame. Null or empty data (a slot saved without
//                                it) runs OnNewGame(false) instead.
// System data layout (kairo.unity.util.StreamUtil): int 1 (layout version), string user id, int
// flags, int start count, a length-prefixed block holding what OnWrite wrote, int check value of
// all the bytes before it. Data whose check value does not match (edited by hand) is loaded all the
// same and marks the player as a cheater (IsCheater).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.util;
using ByteArrayInputStream = java.io.ByteArrayInputStream;
using ByteArrayOutputStream = java.io.ByteArrayOutputStream;
using InputStream = java.io.InputStream;
using OutputStream = java.io.OutputStream;

namespace kairo.unity.system
{
	public abstract class KairoBase
	{
		/// <summary>This build's version code (the boot form compares the server's against the same number).</summary>
		private const int APPLI_VERSION = 106;

		private const string VERSION_CGI = "version.php";

		private const string REGIST_USER_CGI = "regist_user.php";

		/// <summary>The layout version of the system data.</summary>
		private const int SYSTEM_DATA_VERSION = 1;

		/// <summary>Set when the system data read back had been edited.</summary>
		private const int FLAG_TAMPERED = 1 << 30;

		/// <summary>The service; the derived class fills it in its GetInstance.</summary>
		protected static KairoBase instance_;

		/// <summary>True once the start sequence (Start) has run, until Finish.</summary>
		protected volatile bool start_;

		/// <summary>Signed in to a Kairo account: never, in this build.</summary>
		protected bool login_;

		/// <summary>This build's version code.</summary>
		protected int appliVersion_ = APPLI_VERSION;

		/// <summary>How many times the app has started, this start included (kept in the system data).</summary>
		protected int startCount_;

		private readonly object lock_ = new object();

		private string userId_ = "";

		private int flags_;

		private bool initialized_;

		protected KairoBase()
		{
		}

		/// <summary>The service, or null before it is created.</summary>
		public static KairoBase GetInstance()
		{
			return instance_;
		}

		/// <summary>Runs OnInit, once.</summary>
		public void Init()
		{
			lock (lock_)
			{
				if (initialized_)
				{
					return;
				}
				initialized_ = true;
			}
			OnInit();
		}

		/// <summary>
		/// Counts this start and saves the count, runs OnStart (which may wait on forms: call on a
		/// thread of its own) and marks the service started, also when OnStart fails.
		/// </summary>
		public void Start()
		{
			lock (lock_)
			{
				startCount_++;
			}
			try
			{
				Save();
			}
			catch (Exception e)
			{
				// The count stays in memory and goes into the next save.
				Log.Info("the start count could not be saved yet", e);
			}
			try
			{
				OnStart();
			}
			finally
			{
				start_ = true;
			}
		}

		/// <summary>Called once by Init: the project starts its managers here.</summary>
		protected virtual void OnInit()
		{
			// The base service has no manager of its own to start.
		}

		/// <summary>The start sequence, run by Start.</summary>
		public virtual void OnStart()
		{
			// The base service has no start sequence of its own.
		}

		/// <summary>Called after every successful Connect with the CGI asked for.</summary>
		protected virtual void Connected(string cgi, byte[] send, bool split)
		{
			// The base service keeps nothing of a connection.
		}

		/// <summary>Called once a frame.</summary>
		public virtual void Update()
		{
			// The base service has no per-frame work: no sign-in or ad state to follow.
		}

		/// <summary>Called when the app ends: the service stops doing its per-frame work.</summary>
		public virtual void Finish()
		{
			start_ = false;
		}

		/// <summary>Saves the system data (the game's code does the writing).</summary>
		public abstract void Save();

		/// <summary>Saves everything the service keeps.</summary>
		public abstract void SaveAll();

		/// <summary>Reads the project's blocks of the system data, as OnWrite wrote them.</summary>
		protected virtual void OnLoad(InputStream stream)
		{
			// The base service writes no block of its own to read back.
		}

		/// <summary>Writes the project's blocks into the system data.</summary>
		protected virtual void OnWrite(OutputStream os)
		{
			// The base service has no block of its own to write.
		}

		/// <summary>A new game starts (<paramref name="take"/>: things carried over from the last one).</summary>
		protected virtual void OnNewGame(bool take)
		{
			// The base service keeps nothing per game.
		}

		/// <summary>Reads the project's blocks of a game save, as OnWriteGame wrote them.</summary>
		protected virtual void OnLoadGame(InputStream stream)
		{
			// The base service writes no game block of its own to read back.
		}

		/// <summary>Writes the project's blocks into a game save.</summary>
		protected virtual void OnWriteGame(OutputStream os)
		{
			// The base service has no game block of its own to write.
		}

		/// <summary>
		/// Sends <paramref name="cgi"/> (a path relative to Config.SERVER, optionally followed by
		/// MakeQuery pieces) with the identity parameters and returns the reply's body (empty for an
		/// empty reply). Throws when the server cannot be reached or answers with an error; then
		/// kairo.unity.io.Http holds the code and the server's text.
		/// </summary>
		public static byte[] Connect(string cgi)
		{
			KairoBase service = instance_;
			string path = cgi ?? "";
			string query = "";
			int q = path.IndexOfAny(new char[] { '?', '&' });
			if (q >= 0)
			{
				query = path.Substring(q + 1);
				path = path.Substring(0, q);
			}
			path = path.TrimStart('/');
			string url = Config.SERVER + path + "?" + Identity(service);
			if (query.Length > 0)
			{
				url += "&" + query;
			}
			byte[] body = Http.Connect(url, null, false);
			if (service != null)
			{
				service.Connected(cgi, null, false);
			}
			return body;
		}

		/// <summary>
		/// A query piece "&amp;key=value" (value URL-encoded, UTF-8) to add after a CGI path. A null
		/// value gives "" (the parameter is left out); "" gives "&amp;key=".
		/// </summary>
		public static string MakeQuery(string key, string value)
		{
			if (value == null)
			{
				return "";
			}
			return "&" + java.net.URLEncoder.Encode(key) + "=" + java.net.URLEncoder.Encode(value);
		}

		/// <summary>The app's latest version as the server knows it; this build's version when it cannot be asked.</summary>
		public int GetLatestVersion()
		{
			try
			{
				string text = Encoding.UTF8.GetString(Connect(VERSION_CGI)).Trim();
				return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				Log.Info("the latest version could not be asked", e);
				return appliVersion_;
			}
		}

		/// <summary>
		/// Whether the player has a user id from the server. While there is none the server is
		/// asked for one, which is kept (and saved); false when it cannot be had.
		/// </summary>
		public bool CheckUserId()
		{
			if (GetFriendId().Length > 0)
			{
				return true;
			}
			string id;
			try
			{
				id = Encoding.UTF8.GetString(Connect(REGIST_USER_CGI)).Trim();
			}
			catch (Exception e)
			{
				Log.Info("no user id could be had", e);
				return false;
			}
			if (id.Length == 0)
			{
				Log.Info("the server gave an empty user id");
				return false;
			}
			foreach (char c in id)
			{
				if (c < '0' || c > '9')
				{
					Log.Info("the server gave a user id that is not a number: " + id);
					return false;
				}
			}
			lock (lock_)
			{
				userId_ = id;
			}
			try
			{
				Save();
			}
			catch (Exception e)
			{
				// The id stays in memory and goes into the next save.
				Log.Info("the new user id could not be saved yet", e);
			}
			return true;
		}

		/// <summary>The player's id for friends (the user id, decimal digits); "" while there is none.</summary>
		public string GetFriendId()
		{
			lock (lock_)
			{
				return userId_;
			}
		}

		/// <summary>Whether any bit of <paramref name="flag"/> is set in the service's flags (kept in the system data).</summary>
		public bool Check(int flag)
		{
			lock (lock_)
			{
				return (flags_ & flag) != 0;
			}
		}

		/// <summary>Sets the bits of <paramref name="flag"/> in the service's flags.</summary>
		public void On(int flag)
		{
			lock (lock_)
			{
				flags_ |= flag;
			}
		}

		/// <summary>Whether the system data read back had been edited.</summary>
		public bool IsCheater()
		{
			return Check(FLAG_TAMPERED);
		}

		/// <summary>The service's part of the system save (layout at the top of this file).</summary>
		public byte[] WriteSystemData()
		{
			ByteArrayOutputStream hooks = new ByteArrayOutputStream();
			OnWrite(hooks);
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			lock (lock_)
			{
				StreamUtil.WriteInt(os, SYSTEM_DATA_VERSION);
				StreamUtil.WriteString(os, userId_);
				StreamUtil.WriteInt(os, flags_);
				StreamUtil.WriteInt(os, startCount_);
			}
			StreamUtil.Write(os, hooks.ToByteArray(), true);
			byte[] body = os.ToByteArray();
			StreamUtil.WriteInt(os, CheckValue(body, body.Length));
			return os.ToByteArray();
		}

		/// <summary>
		/// Reads back what WriteSystemData wrote and hands the project's blocks to OnLoad. Null or
		/// empty data resets the service's fields. Data of another layout throws.
		/// </summary>
		public void LoadSystemData(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				lock (lock_)
				{
					userId_ = "";
					flags_ = 0;
					startCount_ = 0;
				}
				return;
			}
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			int version = StreamUtil.ReadInt(stream);
			if (version != SYSTEM_DATA_VERSION)
			{
				throw new IOException("system data of layout " + version + " (this build reads " + SYSTEM_DATA_VERSION + ")");
			}
			string userId = StreamUtil.ReadString(stream);
			int flags = StreamUtil.ReadInt(stream);
			int startCount = StreamUtil.ReadInt(stream);
			byte[] hooks = StreamUtil.Read(stream, true);
			int checkedLength = data.Length - stream.Available();
			if (StreamUtil.ReadInt(stream) != CheckValue(data, checkedLength))
			{
				flags |= FLAG_TAMPERED;
			}
			lock (lock_)
			{
				userId_ = userId ?? "";
				flags_ = flags;
				startCount_ = startCount;
			}
			if (hooks != null && hooks.Length > 0)
			{
				OnLoad(new ByteArrayInputStream(hooks));
			}
		}

		/// <summary>Runs OnNewGame: a game is started anew.</summary>
		public void NewGameData(bool take)
		{
			OnNewGame(take);
		}

		/// <summary>The service's part of a game save: what OnWriteGame writes.</summary>
		public byte[] WriteGameData()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			OnWriteGame(os);
			return os.ToByteArray();
		}

		/// <summary>Hands a game save's part written by WriteGameData to OnLoadGame; null or empty runs OnNewGame(false).</summary>
		public void LoadGameData(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				OnNewGame(false);
				return;
			}
			OnLoadGame(new ByteArrayInputStream(data));
		}

		private static string Identity(KairoBase service)
		{
			string userId = service == null ? "" : service.GetFriendId();
			int version = service == null ? APPLI_VERSION : service.appliVersion_;
			return "uid=" + java.net.URLEncoder.Encode(userId) + "&pid=" + Config.PID.ToString(CultureInfo.InvariantCulture)
				+ "&ver=" + version.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>A check value over the first <paramref name="length"/> bytes of <paramref name="data"/>.</summary>
		private static int CheckValue(byte[] data, int length)
		{
			int h = 0x4B41;
			for (int i = 0; i < length; i++)
			{
				h = unchecked(h * 31 + data[i]) ^ (h >> 27);
			}
			return h;
		}
	}
}
