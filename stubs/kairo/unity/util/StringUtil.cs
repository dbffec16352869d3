// Stand-in for the maker's framework, written from its callers: kairo.unity.util.StringUtil.
// Splitting on a literal delimiter, <n> placeholders, the text tables of an archive, padding.
using System;
using System.Collections.Generic;
using System.Text;

namespace kairo.unity.util
{
	public static class StringUtil
	{
		/// <summary>
		/// Splits <paramref name="src"/> at every <paramref name="delim"/> (a literal, not a
		/// pattern) and keeps every piece, empty ones too: "a||b" gives "a", "", "b" and "" gives
		/// one empty piece. A null source gives no piece.
		/// </summary>
		public static string[] Split(string src, string delim)
		{
			return Split(src, delim, false, false, true);
		}

		/// <summary>
		/// As Split(src, delim); with <paramref name="skipEmpty"/> the empty pieces are dropped,
		/// so an empty term list ("") gives no term at all.
		/// </summary>
		public static string[] Split(string src, string delim, bool skipEmpty)
		{
			return Split(src, delim, skipEmpty, false, true);
		}

		/// <summary>
		/// Splits <paramref name="src"/> at <paramref name="delim"/>. <paramref name="skipEmpty"/>
		/// drops empty pieces, <paramref name="trim"/> trims white space from each piece (before
		/// the empty test), and <paramref name="all"/> false splits at the first delimiter only, so
		/// "3,text, with commas" gives "3" and "text, with commas".
		/// </summary>
		public static string[] Split(string src, string delim, bool skipEmpty, bool trim, bool all)
		{
			if (src == null)
			{
				return new string[0];
			}
			if (string.IsNullOrEmpty(delim))
			{
				throw new ArgumentException("Split needs a delimiter", "delim");
			}
			List<string> raw = new List<string>();
			int start = 0;
			int at = src.IndexOf(delim, StringComparison.Ordinal);
			while (at >= 0 && (all || raw.Count == 0))
			{
				raw.Add(src.Substring(start, at - start));
				start = at + delim.Length;
				at = src.IndexOf(delim, start, StringComparison.Ordinal);
			}
			raw.Add(src.Substring(start));
			List<string> pieces = new List<string>(raw.Count);
			foreach (string r in raw)
			{
				string piece = trim ? r.Trim() : r;
				if (!skipEmpty || piece.Length > 0)
				{
					pieces.Add(piece);
				}
			}
			return pieces.ToArray();
		}

		/// <summary>
		/// Replaces every <paramref name="from"/> in <paramref name="src"/> with
		/// <paramref name="to"/> (null as ""). An empty <paramref name="from"/> changes nothing.
		/// </summary>
		public static string Replace(string src, string from, string to)
		{
			if (src == null || string.IsNullOrEmpty(from))
			{
				return src;
			}
			return src.Replace(from, to ?? "", StringComparison.Ordinal);
		}

		/// <summary>
		/// Fills the placeholders &lt;0&gt;, &lt;1&gt;, … of <paramref name="src"/> with the
		/// tab-separated pieces of <paramref name="args"/>: Replace("&lt;0&gt; of &lt;1&gt;", "a\tb")
		/// gives "a of b". A placeholder with no piece stays as it is; null args change nothing.
		/// </summary>
		public static string Replace(string src, string args)
		{
			if (src == null || args == null)
			{
				return src;
			}
			string[] values = Split(args, "\t");
			StringBuilder sb = new StringBuilder(src.Length);
			int i = 0;
			while (i < src.Length)
			{
				// A placeholder is '<', decimal digits, '>'; the values are not searched again.
				int close = src[i] == '<' ? src.IndexOf('>', i + 1) : -1;
				int index;
				if (close > i + 1 && int.TryParse(src.AsSpan(i + 1, close - i - 1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out index) && index < values.Length)
				{
					sb.Append(values[index]);
					i = close + 1;
				}
				else
				{
					sb.Append(src[i]);
					i++;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The lines of the text entry <paramref name="entry"/> of <paramref name="jar"/>, read as
		/// UTF-8 (a leading byte-order mark is skipped), split at "\n" with a "\r" before it
		/// dropped; blank lines at the end are left out. A missing entry throws.
		/// </summary>
		public static string[] LoadStringArray(JarInflater jar, string entry)
		{
			string text = Encoding.UTF8.GetString(jar.GetData(entry));
			if (text.Length > 0 && text[0] == '\uFEFF')
			{
				text = text.Substring(1);
			}
			List<string> lines = new List<string>(Split(text, "\n"));
			for (int i = 0; i < lines.Count; i++)
			{
				if (lines[i].EndsWith("\r"))
				{
					lines[i] = lines[i].Substring(0, lines[i].Length - 1);
				}
			}
			while (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
			{
				lines.RemoveAt(lines.Count - 1);
			}
			return lines.ToArray();
		}

		/// <summary>
		/// Pads <paramref name="src"/> with <paramref name="pad"/> to <paramref name="width"/>
		/// characters: on the left (the text right-aligned, FormatString("3", 2, ' ', false) is
		/// " 3"), or on the right when <paramref name="left"/> is true. A longer text is returned
		/// as it is.
		/// </summary>
		public static string FormatString(string src, int width, char pad, bool left)
		{
			if (src == null)
			{
				src = "";
			}
			if (src.Length >= width)
			{
				return src;
			}
			return left ? src.PadRight(width, pad) : src.PadLeft(width, pad);
		}
	}
}
