// Stand-in for the Unity engine's PlayerPrefs: int values kept in a file under TRADE_DATA.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Values reach the file only through Save, unlike Unity, which also writes them when the
	/// application quits.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> values_;

		private static string FilePath()
		{
			return Path.Combine(Player.DataFolder(), "playerprefs.txt");
		}

		private static Dictionary<string, int> Values()
		{
			if (values_ == null)
			{
				values_ = new Dictionary<string, int>();
				if (File.Exists(FilePath()))
				{
					foreach (string line in File.ReadAllLines(FilePath()))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0)
						{
							values_[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
						}
					}
				}
			}
			return values_;
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (typeof(PlayerPrefs))
			{
				int v;
				return Values().TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (typeof(PlayerPrefs))
			{
				Values()[key] = value;
			}
		}

		public static void Save()
		{
			lock (typeof(PlayerPrefs))
			{
				Directory.CreateDirectory(Player.DataFolder());
				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, int> kv in Values())
				{
					lines.Add(kv.Key + "\t" + kv.Value);
				}
				File.WriteAllLines(FilePath(), lines);
			}
		}
	}
}
