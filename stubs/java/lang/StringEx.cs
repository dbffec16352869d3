// Stand-in for the Java class library: the java.lang.String instance methods the game calls with
// Java semantics (length, charAt, substring, getBytes), as static helpers on plain C# strings,
// written from the callers in src/.
using System;
using System.Text;

namespace java.lang
{
	public static class StringEx
	{
		// Java's UTF-8 encoder writes '?' for an unpaired surrogate (.NET would write U+FFFD).
		private static readonly Encoding utf8_ = Encoding.GetEncoding("utf-8", new EncoderReplacementFallback("?"), new DecoderReplacementFallback("\uFFFD"));

		/// <summary>Java <c>s.length()</c>: the number of UTF-16 code units.</summary>
		public static int Length(string s)
		{
			return s.Length;
		}

		/// <summary>Java <c>s.charAt(index)</c>; an index outside the string throws.</summary>
		public static char CharAt(string s, int index)
		{
			if (index < 0 || index >= s.Length)
			{
				throw new ArgumentOutOfRangeException("index", index, "String index out of range: " + index);
			}
			return s[index];
		}

		/// <summary>Java <c>s.substring(beginIndex)</c>.</summary>
		public static string SubstringJ(string s, int beginIndex)
		{
			return SubstringJ(s, beginIndex, s.Length);
		}

		/// <summary>
		/// Java <c>s.substring(beginIndex, endIndex)</c>: <paramref name="endIndex"/> is exclusive
		/// (not a length). Throws unless 0 &lt;= begin &lt;= end &lt;= length.
		/// </summary>
		public static string SubstringJ(string s, int beginIndex, int endIndex)
		{
			int length = s.Length;
			if (beginIndex < 0 || endIndex > length || beginIndex > endIndex)
			{
				throw new ArgumentOutOfRangeException("beginIndex", "begin " + beginIndex + ", end " + endIndex + ", length " + length);
			}
			return s.Substring(beginIndex, endIndex - beginIndex);
		}

		/// <summary>Java <c>s.getBytes()</c> with the default charset, UTF-8 (the inverse of JString.New).</summary>
		public static byte[] GetBytes(string s)
		{
			return utf8_.GetBytes(s);
		}
	}
}
