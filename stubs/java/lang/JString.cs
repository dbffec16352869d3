// Stand-in for the Java class library: the static parts of java.lang.String that the game calls
// (new String(byte[]) and String.valueOf), written from the callers in src/. Strings themselves are
// plain C# strings.
using System;
using System.Globalization;
using System.Text;

namespace java.lang
{
	public static class JString
	{
		/// <summary>
		/// Java <c>new String(bytes)</c> with the default charset, UTF-8. Malformed input becomes
		/// U+FFFD instead of throwing; a byte order mark is kept, as in Java.
		/// </summary>
		public static string New(byte[] bytes)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>Java <c>String.valueOf(int)</c>: plain decimal, culture independent.</summary>
		public static string ValueOf(int i)
		{
			return i.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>Java <c>String.valueOf(long)</c>: plain decimal, culture independent.</summary>
		public static string ValueOf(long l)
		{
			return l.ToString(CultureInfo.InvariantCulture);
		}
	}
}
