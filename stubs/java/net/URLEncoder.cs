// Stand-in for the Java class library: java.net.URLEncoder (HTML form encoding), written from the
// callers in src/.
using System;
using System.Text;

namespace java.net
{
	public static class URLEncoder
	{
		/// <summary>Java <c>URLEncoder.encode(s)</c> with the default charset, UTF-8.</summary>
		public static string Encode(string s)
		{
			return Encode(s, "UTF-8");
		}

		/// <summary>
		/// Java <c>URLEncoder.encode(s, enc)</c>: a-z, A-Z, 0-9 and . - * _ stay as they are, a space
		/// becomes '+', and every other character becomes %XX (uppercase hex) for each byte of its
		/// encoding in <paramref name="enc"/>; a character the charset cannot encode (an unpaired
		/// surrogate, say) is encoded as '?', as Java does. An unknown charset name throws.
		/// </summary>
		public static string Encode(string s, string enc)
		{
			Encoding encoding = Encoding.GetEncoding(enc, new EncoderReplacementFallback("?"), new DecoderReplacementFallback("\uFFFD"));
			StringBuilder sb = new StringBuilder(s.Length);
			int i = 0;
			while (i < s.Length)
			{
				char c = s[i];
				if (IsKept(c))
				{
					sb.Append(c == ' ' ? '+' : c);
					i++;
					continue;
				}
				// A run of characters to encode is converted as a whole, so surrogate pairs stay whole.
				int start = i;
				do
				{
					i++;
				}
				while (i < s.Length && !IsKept(s[i]));
				byte[] bytes = encoding.GetBytes(s.Substring(start, i - start));
				foreach (byte b in bytes)
				{
					sb.Append('%');
					sb.Append("0123456789ABCDEF"[b >> 4]);
					sb.Append("0123456789ABCDEF"[b & 0xF]);
				}
			}
			return sb.ToString();
		}

		private static bool IsKept(char c)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
				|| c == ' ' || c == '-' || c == '_' || c == '.' || c == '*';
		}
	}
}
