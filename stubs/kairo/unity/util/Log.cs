// Stand-in for the maker's framework, written from its callers: kairo.unity.util.Log.
// Debug messages on standard error, printed only while kairo.common.cfg.Config.PRINT is set.
using System;
using kairo.common.cfg;

namespace kairo.unity.util
{
	public static class Log
	{
		public static void Info(string message)
		{
			Print("INFO", message, null);
		}

		public static void Info(Exception e)
		{
			Print("INFO", null, e);
		}

		/// <summary>A message and, when not null, the exception it is about.</summary>
		public static void Info(string message, Exception e)
		{
			Print("INFO", message, e);
		}

		public static void Error(string message, Exception e)
		{
			Print("ERROR", message, e);
		}

		private static void Print(string level, string message, Exception e)
		{
			if (!Config.PRINT)
			{
				return;
			}
			string text = "[" + level + "]";
			if (message != null)
			{
				text += " " + message;
			}
			if (e != null)
			{
				text += " " + e;
			}
			lock (typeof(Log))
			{
				Console.Error.WriteLine(text);
			}
		}
	}
}
