// Stand-in for the game's server: a small HTTP server on loopback that answers the CGI paths the
// game calls, from the data files it is given and from what it was sent. It is not the real server;
// the player starts one (when TRADE_SERVER is not set) and tests start their own.
//   dl.php?file=NAME        the records of data file NAME (main.AppData.strDatFileName_): int n, then
//                           n records of int length + bytes (big-endian); record NN is the file
//                           records/NN.pack of the data folder, or the folder records/NN/ as a zip
//   regist.php?id=&score=   "OK\n<latest version>"; a score other than 0 is kept for the id
//   score.php?id=           "OK\n<the scores kept for the id, comma-separated>"
//   sendsave.php (POST)     keeps the body (see Received) and answers "OK"
//   version.php             the latest version
//   regist_user.php         a new user id
// Any other path answers 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using java.io;
using kairo.unity.util;

namespace server
{
	public class GameServer
	{
		private readonly HttpListener listener_ = new HttpListener();

		private readonly string dataFolder_;

		private readonly int latestVersion_;

		private readonly Dictionary<string, List<string>> scores_ = new Dictionary<string, List<string>>();

		private int lastUserId_ = 10000000;

		/// <summary>The bodies of the saves sent to support, oldest first.</summary>
		public readonly List<byte[]> Received = new List<byte[]>();

		/// <summary>
		/// Starts a server on 127.0.0.1:<paramref name="port"/> serving the data folder, which
		/// reports <paramref name="latestVersion"/> as the app's latest version.
		/// </summary>
		public GameServer(int port, string dataFolder, int latestVersion)
		{
			dataFolder_ = dataFolder;
			latestVersion_ = latestVersion;
			listener_.Prefixes.Add("http://127.0.0.1:" + port + "/");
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
				case "version.php":
					reply = Text("" + latestVersion_);
					break;
				case "regist_user.php":
					reply = Text("" + (++lastUserId_));
					break;
				default:
					reply = null;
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
			int first = main.AppData.dateFileHead_[file];
			int end = main.AppData.dateFileHead_[file + 1];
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
