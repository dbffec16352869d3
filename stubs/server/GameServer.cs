// Stand-in for the game's server: a small HTTP server on loopback that answers the CGI paths the
// game calls, from the data files it is given and from what it was sent. It is not the real server;
// the player starts one (when TRADE_SERVER is not set) and tests start their own.
//   dl.php?file=NAME        the records of data file NAME (main.AppData.strDatFileName_): int n, then
//                           n records of int length + bytes (big-endian); record NN is the file
//                           records/NN.pack of the data folder, or the folder records/NN/ as a zip
//   regist.php?id=&score=   "OK\n<latest version>"; a score other than 0 is kept for the id
//   score.php?id=           "OK\n<the scores kept for the id, comma-separated>"
//   sendsave.php (POST)     keeps the body (see Received) and answers "OK"
//   save.bin                the game save a test gave it (SaveBin); 404 while it has none
//   version.php             the latest version
//   regist_user.php         a new user id, which is also the player's friend id
// Every request carries the caller's identity (uid=&pid=&ver=, kairo.unity.system.KairoBase).
// Friends: the players are kept by uid (each id regist_user.php gave out; the name is empty until
// the player names itself) with their name and play minutes, and the applications and friendships
// between them, in memory. A record of a player is
//   id|name (URL-encoded)|state|minutes|updated
// where state is the other player's relation to the caller: 1 applied to the caller, 2 the caller
// applied, 3 friends (0 none), and updated counts the changes of that player's name or minutes.
//   friend/regist_friend.php?name=&m=   names the caller (name left out: kept) and keeps its
//                                       minutes (m empty or left out: kept); "OK"
//   friend/friend_get.php               the records of the players related to the caller, joined by ","
//   friend/friend_search.php?friendid=  the record of that player
//   friend/friend_apply.php?friendid=&max=    the caller applies to that player; "OK"
//   friend/friend_approve.php?friendid=&max=  the caller takes that player's application: friends; "OK"
//   friend/friend_refuse.php?friendid=  drops the application or friendship between the two; "OK"
//   friend/friend_random.php            the record of a named player not related to the caller, or ""
// A friend request that cannot be done answers 400 with the message the game shows ("main&sub";
// <0> is the other player's name, <friend_max> the friend limit): an unknown id, the caller's own
// id, a caller without a name, a full friend list, an application that is not there.
// Ranking (POSTed as p0=&p1=...; see kairo.unity.ui.IApplication.DoProcOnSrv):
//   getEncKeyOpenSSL.php     p0 plain text, p1 mode: the key of p0, Base64 of its UTF-8 bytes
//   ranking/accessRankData.php   p0 key of the pid, p1 key of the user, p2 type, p3 score: keeps the
//                            user's best score of that pid and type and answers the user's rank (1 first)
//   lineup.php               the maker's other games (a pid other than the caller's), one a line:
//                            id TAB url TAB explanation
// Any other path answers 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using java.io;
using kairo.unity.util;

namespace server
{
	public class GameServer
	{
		private readonly HttpListener listener_ = new HttpListener();

		private readonly string dataFolder_;

		private readonly int latestVersion_;

		/// <summary>The server's own address, ending with '/'.</summary>
		private readonly string address_;

		private readonly Dictionary<string, List<string>> scores_ = new Dictionary<string, List<string>>();

		private int lastUserId_ = 10000000;

		/// <summary>A player of the friend paths.</summary>
		private class Player
		{
			internal string name_ = "";
			internal int minutes_;
			internal int updated_;
		}

		/// <summary>The players by uid.</summary>
		private readonly Dictionary<string, Player> players_ = new Dictionary<string, Player>();

		/// <summary>Applications, "from>to".</summary>
		private readonly HashSet<string> applied_ = new HashSet<string>();

		/// <summary>Friendships, "a>b" for both orders.</summary>
		private readonly HashSet<string> friends_ = new HashSet<string>();

		/// <summary>The best scores of the ranking by "pid|type", each by user.</summary>
		private readonly Dictionary<string, Dictionary<string, long>> ranks_ = new Dictionary<string, Dictionary<string, long>>();

		/// <summary>The maker's games of the lineup: pid, page, explanation.</summary>
		private static readonly string[][] GAMES = new string[][] {
			new string[] { "9", "site/trade", "港口物语<br>建设集装箱港口" },
			new string[] { "12", "site/dream_house", "住宅梦物语<br>建造理想的家园" },
		};

		private readonly Random random_ = new Random();

		/// <summary>The bodies of the saves sent to support, oldest first.</summary>
		public readonly List<byte[]> Received = new List<byte[]>();

		/// <summary>The game save save.bin answers (TitleForm's debug command); null: none.</summary>
		public byte[] SaveBin;

		/// <summary>
		/// Starts a server on 127.0.0.1:<paramref name="port"/> serving the data folder, which
		/// reports <paramref name="latestVersion"/> as the app's latest version.
		/// </summary>
		public GameServer(int port, string dataFolder, int latestVersion)
		{
			dataFolder_ = dataFolder;
			latestVersion_ = latestVersion;
			address_ = "http://127.0.0.1:" + port + "/";
			listener_.Prefixes.Add(address_);
			listener_.Start();
			Thread th = new Thread(Serve);
			th.IsBackground = true;
			th.Start();
		}

		public void Stop()
		{
			listener_.Close();
		}

		private void Serve()
		{
			while (listener_.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener_.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath.TrimStart('/');
			string id = request.QueryString["id"] ?? "";
			byte[] reply;
			lock (this)
			{
				switch (path)
				{
				case "dl.php":
					reply = DataFile(request.QueryString["file"]);
					break;
				case "regist.php":
					string score = request.QueryString["score"];
					if (score != null && score != "0")
					{
						Scores(id).Add(score);
					}
					reply = Text("OK\n" + latestVersion_);
					break;
				case "score.php":
					reply = Text("OK\n" + string.Join(",", Scores(id)));
					break;
				case "sendsave.php":
					MemoryStream body = new MemoryStream();
					request.InputStream.CopyTo(body);
					Received.Add(body.ToArray());
					reply = Text("OK");
					break;
				case "save.bin":
					reply = SaveBin;
					break;
				case "version.php":
					reply = Text("" + latestVersion_);
					break;
				case "regist_user.php":
					players_["" + (++lastUserId_)] = new Player();
					reply = Text("" + lastUserId_);
					break;
				case "getEncKeyOpenSSL.php":
				case "ranking/accessRankData.php":
					reply = Text(Ranking(path, Form(request)));
					break;
				case "lineup.php":
					reply = Text(Lineup(request.QueryString["pid"]));
					break;
				default:
					reply = null;
					if (path.StartsWith("friend/"))
					{
						string error = null;
						string text = Friend(path, request.QueryString["uid"] ?? "", request.QueryString, ref error);
						if (error != null)
						{
							reply = Text(error);
							context.Response.StatusCode = 400;
						}
						else if (text != null)
						{
							reply = Text(text);
						}
					}
					break;
				}
			}
			if (reply == null)
			{
				context.Response.StatusCode = 404;
				return;
			}
			context.Response.OutputStream.Write(reply, 0, reply.Length);
		}

		/// <summary>
		/// A friend path asked by <paramref name="uid"/>: the reply's text, null for a path that is
		/// none, or the message of a request that cannot be done in <paramref name="error"/>.
		/// </summary>
		private string Friend(string path, string uid, System.Collections.Specialized.NameValueCollection query, ref string error)
		{
			Player me;
			players_.TryGetValue(uid, out me);
			if (path == "friend/regist_friend.php")
			{
				if (uid.Length == 0)
				{
					error = "还没有ID。";
					return "";
				}
				if (me == null)
				{
					me = new Player();
					players_[uid] = me;
				}
				if (query["name"] != null)
				{
					me.name_ = query["name"];
				}
				int minutes;
				if (int.TryParse(query["m"], out minutes))
				{
					me.minutes_ = minutes;
				}
				me.updated_++;
				return "OK";
			}
			if (me == null || me.name_.Length == 0)
			{
				error = "请先登录昵称。";
				return "";
			}
			List<string> records = new List<string>();
			switch (path)
			{
			case "friend/friend_get.php":
				foreach (string id in players_.Keys)
				{
					if (Relation(uid, id) != 0)
					{
						records.Add(Record(id, Relation(uid, id)));
					}
				}
				return string.Join(",", records);
			case "friend/friend_random.php":
				foreach (string id in players_.Keys)
				{
					if (id != uid && players_[id].name_.Length > 0 && Relation(uid, id) == 0)
					{
						records.Add(Record(id, 0));
					}
				}
				return records.Count == 0 ? "" : records[random_.Next(records.Count)];
			}
			string other = query["friendid"] ?? "";
			Player player;
			if (!players_.TryGetValue(other, out player) || other == uid)
			{
				error = other == uid ? "这是你自己的ID。&请输入对方的好友ID" : "没有找到ID为" + other + "的用户。&请确认好友ID";
				return "";
			}
			int max;
			int.TryParse(query["max"], out max);
			switch (path)
			{
			case "friend/friend_search.php":
				return Record(other, Relation(uid, other));
			case "friend/friend_apply.php":
				if (Relation(uid, other) != 0)
				{
					error = "已经向<0>申请过了，|或者已经是好友了。";
				}
				else if (Count(uid) >= max)
				{
					error = "好友已满。&最多可以添加<friend_max>位好友";
				}
				else
				{
					applied_.Add(uid + ">" + other);
				}
				return "OK";
			case "friend/friend_approve.php":
				if (Relation(uid, other) != 1)
				{
					error = "<0>的申请已经没有了。";
				}
				else if (Count(uid) >= max || Count(other) >= max)
				{
					error = "好友已满。&最多可以添加<friend_max>位好友";
				}
				else
				{
					applied_.Remove(other + ">" + uid);
					applied_.Remove(uid + ">" + other);
					friends_.Add(uid + ">" + other);
					friends_.Add(other + ">" + uid);
				}
				return "OK";
			case "friend/friend_refuse.php":
				applied_.Remove(other + ">" + uid);
				applied_.Remove(uid + ">" + other);
				friends_.Remove(uid + ">" + other);
				friends_.Remove(other + ">" + uid);
				return "OK";
			}
			return null;
		}

		/// <summary>What <paramref name="other"/> is to <paramref name="uid"/>: 1 applied to it, 2 applied to by it, 3 friends, 0 none.</summary>
		private int Relation(string uid, string other)
		{
			if (friends_.Contains(uid + ">" + other))
			{
				return 3;
			}
			if (applied_.Contains(other + ">" + uid))
			{
				return 1;
			}
			return applied_.Contains(uid + ">" + other) ? 2 : 0;
		}

		/// <summary>The number of friends and open applications of <paramref name="uid"/>.</summary>
		private int Count(string uid)
		{
			int n = 0;
			foreach (string id in players_.Keys)
			{
				if (Relation(uid, id) == 3 || Relation(uid, id) == 2)
				{
					n++;
				}
			}
			return n;
		}

		private string Record(string id, int state)
		{
			Player p = players_[id];
			return id + "|" + java.net.URLEncoder.Encode(p.name_) + "|" + state + "|" + p.minutes_ + "|" + p.updated_;
		}

		/// <summary>The form fields p0, p1, ... of a POSTed body.</summary>
		private static string[] Form(HttpListenerRequest request)
		{
			string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
			System.Collections.Specialized.NameValueCollection form = HttpUtility.ParseQueryString(body);
			List<string> fields = new List<string>();
			while (form["p" + fields.Count] != null)
			{
				fields.Add(form["p" + fields.Count]);
			}
			return fields.ToArray();
		}

		private string Ranking(string path, string[] p)
		{
			if (path == "getEncKeyOpenSSL.php")
			{
				return p.Length < 2 || p[0].Length == 0 ? "" : Convert.ToBase64String(Encoding.UTF8.GetBytes(p[0]));
			}
			long score;
			if (p.Length < 4 || p[0].Length == 0 || p[1].Length == 0 || !long.TryParse(p[3], out score))
			{
				return "";
			}
			string key = Encoding.UTF8.GetString(Convert.FromBase64String(p[0])) + "|" + p[2];
			Dictionary<string, long> best;
			if (!ranks_.TryGetValue(key, out best))
			{
				best = new Dictionary<string, long>();
				ranks_[key] = best;
			}
			long old;
			if (!best.TryGetValue(p[1], out old) || old < score)
			{
				best[p[1]] = score;
			}
			int rank = 1;
			foreach (long other in best.Values)
			{
				if (other > best[p[1]])
				{
					rank++;
				}
			}
			return "" + rank;
		}

		/// <summary>The maker's games other than the caller's (<paramref name="pid"/>), one a line.</summary>
		private string Lineup(string pid)
		{
			StringBuilder text = new StringBuilder();
			foreach (string[] game in GAMES)
			{
				if (game[0] != pid)
				{
					text.Append(game[0]).Append('\t').Append(address_ + game[1]).Append('\t').Append(game[2]).Append('\n');
				}
			}
			return text.ToString();
		}

		private List<string> Scores(string id)
		{
			List<string> list;
			if (!scores_.TryGetValue(id, out list))
			{
				list = new List<string>();
				scores_[id] = list;
			}
			return list;
		}

		private static byte[] Text(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}

		/// <summary>The records of one data file, or null for a name that is none.</summary>
		private byte[] DataFile(string name)
		{
			int file = Array.IndexOf(main.AppData.strDatFileName_, name);
			if (file < 0)
			{
				return null;
			}
			int first = main.AppData.dataFileHead_[file];
			int end = main.AppData.dataFileHead_[file + 1];
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, end - first);
			for (int n = first; n < end; n++)
			{
				byte[] record = Record(n);
				StreamUtil.WriteInt(os, record.Length);
				os.Write(record, 0, record.Length);
			}
			return os.ToByteArray();
		}

		/// <summary>Record n of store 1: a pack file, or a folder zipped.</summary>
		private byte[] Record(int n)
		{
			string path = Path.Combine(dataFolder_, "records", n.ToString("00"));
			if (System.IO.File.Exists(path + ".pack"))
			{
				return System.IO.File.ReadAllBytes(path + ".pack");
			}
			MemoryStream zip = new MemoryStream();
			using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			{
				string[] files = Directory.GetFiles(path);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					using (Stream entry = archive.CreateEntry(Path.GetFileName(file)).Open())
					{
						byte[] bytes = System.IO.File.ReadAllBytes(file);
						entry.Write(bytes, 0, bytes.Length);
					}
				}
			}
			return zip.ToArray();
		}
	}
}
