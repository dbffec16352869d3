// Stand-in for the maker's framework, written from its callers: bririlin.unity.system.lineup.ui.LineupManager.
// Its callers: system.lineup.MyLineup, system.KairoService, system.form.LineupForm. The
// cross-promotion lineup, the other games the app recommends once each. Start asks the server
// (kairo.unity.system.KairoBase.Connect) for the CGI
//   lineup.php   reply: UTF-8 text, one game a line: id TAB url TAB explanation
//                (the explanation may hold <br> line breaks); an empty reply is an empty lineup.
// The games not shown before become showable; GetShowableLineups hands them out and counts them as
// shown. Write/Load keep the ids of the games shown (int 1, int n, n strings, with StreamUtil).
// The games' pictures are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using kairo.unity.util;
using ByteArrayInputStream = java.io.ByteArrayInputStream;
using ByteArrayOutputStream = java.io.ByteArrayOutputStream;

namespace bririlin.unity.system.lineup.ui
{
	public class LineupManager
	{
		private const string LINEUP_CGI = "lineup.php";

		/// <summary>The layout version of Write's data.</summary>
		private const int SAVE_VERSION = 1;

		/// <summary>The manager; the derived class fills it in its GetInstance.</summary>
		protected static LineupManager instance_;

		private readonly object lock_ = new object();

		/// <summary>The ids of the games shown already.</summary>
		private readonly List<string> shown_ = new List<string>();

		/// <summary>The games to show next.</summary>
		private LineupData[] showable_ = new LineupData[0];

		/// <summary>The games handed out last (their pictures are dropped by UnloadImage).</summary>
		private LineupData[] handedOut_ = new LineupData[0];

		protected LineupManager()
		{
		}

		/// <summary>The manager, or null before it is created.</summary>
		public static LineupManager GetInstance()
		{
			return instance_;
		}

		/// <summary>Starts empty: nothing shown, nothing to show.</summary>
		public void Init()
		{
			lock (lock_)
			{
				shown_.Clear();
				showable_ = new LineupData[0];
				handedOut_ = new LineupData[0];
			}
		}

		/// <summary>Takes back the ids Write kept; null or empty data means none.</summary>
		public void Load(byte[] data)
		{
			List<string> ids = new List<string>();
			if (data != null && data.Length > 0)
			{
				ByteArrayInputStream stream = new ByteArrayInputStream(data);
				int version = StreamUtil.ReadInt(stream);
				if (version != SAVE_VERSION)
				{
					throw new IOException("lineup data of layout " + version + " (this build reads " + SAVE_VERSION + ")");
				}
				int n = StreamUtil.ReadInt(stream);
				for (int i = 0; i < n; i++)
				{
					ids.Add(StreamUtil.ReadString(stream));
				}
			}
			lock (lock_)
			{
				shown_.Clear();
				shown_.AddRange(ids);
			}
		}

		/// <summary>The ids of the games shown, for the system save.</summary>
		public byte[] Write()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			lock (lock_)
			{
				StreamUtil.WriteInt(os, SAVE_VERSION);
				StreamUtil.WriteInt(os, shown_.Count);
				foreach (string id in shown_)
				{
					StreamUtil.WriteString(os, id);
				}
			}
			return os.ToByteArray();
		}

		/// <summary>
		/// Asks the server for the lineup and makes up to <paramref name="max"/> of the games not
		/// shown before showable. When the server cannot be asked nothing becomes showable.
		/// </summary>
		public void Start(int max)
		{
			string text;
			try
			{
				text = Encoding.UTF8.GetString(kairo.unity.system.KairoBase.Connect(LINEUP_CGI));
			}
			catch (Exception e)
			{
				Log.Info("the lineup could not be had", e);
				return;
			}
			List<LineupData> games = new List<LineupData>();
			lock (lock_)
			{
				foreach (string line in StringUtil.Split(text, "\n", true))
				{
					string[] fields = StringUtil.Split(line.TrimEnd('\r'), "\t");
					if (fields.Length < 3 || fields[0].Length == 0)
					{
						Log.Info("lineup line left out: " + line);
						continue;
					}
					if (games.Count < max && !shown_.Contains(fields[0]))
					{
						games.Add(new LineupData(fields[0], fields[1], fields[2]));
					}
				}
				showable_ = games.ToArray();
			}
		}

		/// <summary>Whether there is a game to show.</summary>
		public bool CheckShowableLineup()
		{
			lock (lock_)
			{
				return showable_.Length > 0;
			}
		}

		/// <summary>The games to show; from now on they count as shown (kept by the next Write).</summary>
		public LineupData[] GetShowableLineups()
		{
			lock (lock_)
			{
				LineupData[] games = showable_;
				foreach (LineupData game in games)
				{
					shown_.Add(game.GetId());
				}
				showable_ = new LineupData[0];
				handedOut_ = games;
				return games;
			}
		}

		/// <summary>Drops the pictures of the games handed out last.</summary>
		public void UnloadImage()
		{
			lock (lock_)
			{
				foreach (LineupData game in handedOut_)
				{
					game.UnloadImage();
				}
			}
		}
	}
}
