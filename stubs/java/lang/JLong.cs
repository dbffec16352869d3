// Stand-in for the Java class library: java.lang.Long, reduced to the parse the game calls,
// written from the callers in src/.
using System;
using System.Globalization;

namespace java.lang
{
	public static class JLong
	{
		/// <summary>
		/// Java <c>Long.parseLong(s)</c>: an optional '+' or '-', then at least one decimal digit
		/// (any Unicode decimal digit, as Java's Character.digit accepts), nothing else: no
		/// whitespace is trimmed. Bad input or a value outside the long range throws
		/// <see cref="FormatException"/> (Java's NumberFormatException).
		/// </summary>
		public static long ParseLong(string s)
		{
			if (s == null)
			{
				throw new FormatException("Cannot parse null string");
			}
			int len = s.Length;
			if (len == 0)
			{
				throw Bad(s);
			}

			// Accumulate negatively, as Java does, so that long.MinValue parses.
			int i = 0;
			bool negative = false;
			long limit = -long.MaxValue;
			char first = s[0];
			if (first < '0')
			{
				if (first == '-')
				{
					negative = true;
					limit = long.MinValue;
				}
				else if (first != '+')
				{
					throw Bad(s);
				}
				if (len == 1)
				{
					throw Bad(s);
				}
				i++;
			}
			long multmin = limit / 10;
			long result = 0;
			while (i < len)
			{
				int digit = Digit(s[i++]);
				if (digit < 0 || result < multmin)
				{
					throw Bad(s);
				}
				result *= 10;
				if (result < limit + digit)
				{
					throw Bad(s);
				}
				result -= digit;
			}
			return negative ? result : -result;
		}

		private static int Digit(char c)
		{
			if (c >= '0' && c <= '9')
			{
				return c - '0';
			}
			if (char.IsDigit(c))
			{
				return (int)CharUnicodeInfo.GetNumericValue(c);
			}
			return -1;
		}

		private static FormatException Bad(string s)
		{
			return new FormatException("For input string: \"" + s + "\"");
		}
	}
}
