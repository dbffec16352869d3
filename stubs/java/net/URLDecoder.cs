// Stand-in for the Java class library: java.net.URLDecoder (HTML form decoding), written from the
// callers in src/.
using System;
using System.Globalization;
using System.Text;

namespace java.net
{
	public static class URLDecoder
	{
		/// <summary>
		/// Java <c>URLDecoder.decode(s)</c> with the default charset, UTF-8: '+' becomes a space and
		/// each run of %XX escapes is decoded as UTF-8 bytes (malformed bytes become U+FFFD). Other
		/// characters are kept. A '%' without two hex digits after it throws
		/// <see cref="ArgumentException"/> (Java's IllegalArgumentException).
		/// </summary>
		public static string Decode(string s)
		{
			int numChars = s.Length;
			StringBuilder sb = new StringBuilder(numChars > 500 ? numChars / 2 : numChars);
			byte[] bytes = null;
			int i = 0;
			while (i < numChars)
			{
				char c = s[i];
				if (c == '+')
				{
					sb.Append(' ');
					i++;
				}
				else if (c == '%')
				{
					if (bytes == null)
					{
						bytes = new byte[(numChars - i) / 3];
					}
					int pos = 0;
					while (i + 2 < numChars && c == '%')
					{
						bytes[pos++] = (byte)ParseEscape(s, i + 1);
						i += 3;
						if (i < numChars)
						{
							c = s[i];
						}
					}
					if (i < numChars && c == '%')
					{
						throw new ArgumentException("URLDecoder: Incomplete trailing escape (%) pattern");
					}
					sb.Append(Encoding.UTF8.GetString(bytes, 0, pos));
				}
				else
				{
					sb.Append(c);
					i++;
				}
			}
			return sb.ToString();
		}

		// The two characters at index, read as Java's Integer.parseInt(.., 16) reads them (which
		// also takes a sign, so "%+F" is 15); a negative value is refused.
		private static int ParseEscape(string s, int index)
		{
			char c0 = s[index];
			char c1 = s[index + 1];
			int value;
			if (c0 == '+' || c0 == '-')
			{
				int d = HexDigit(c1);
				if (d < 0)
				{
					throw IllegalHex(s, index);
				}
				value = c0 == '-' ? -d : d;
			}
			else
			{
				int d0 = HexDigit(c0);
				int d1 = HexDigit(c1);
				if (d0 < 0 || d1 < 0)
				{
					throw IllegalHex(s, index);
				}
				value = d0 * 16 + d1;
			}
			if (value < 0)
			{
				throw new ArgumentException("URLDecoder: Illegal hex characters in escape (%) pattern - negative value");
			}
			return value;
		}

		// Java's Character.digit(c, 16).
		private static int HexDigit(char c)
		{
			if (c >= '0' && c <= '9')
			{
				return c - '0';
			}
			if (c >= 'a' && c <= 'f')
			{
				return c - 'a' + 10;
			}
			if (c >= 'A' && c <= 'F')
			{
				return c - 'A' + 10;
			}
			if (c >= '\uFF21' && c <= '\uFF26')
			{
				return c - '\uFF21' + 10;
			}
			if (c >= '\uFF41' && c <= '\uFF46')
			{
				return c - '\uFF41' + 10;
			}
			if (char.IsDigit(c))
			{
				return (int)CharUnicodeInfo.GetNumericValue(c);
			}
			return -1;
		}

		private static ArgumentException IllegalHex(string s, int index)
		{
			return new ArgumentException("URLDecoder: Illegal hex characters in escape (%) pattern - For input string: \"" + s.Substring(index, 2) + "\"");
		}
	}
}
