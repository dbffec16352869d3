// Stand-in for the Java class library: java.lang.Integer (the boxed int kept in non-generic
// Vectors, and the parse helpers), written from the callers in src/.
using System;

namespace java.lang
{
	public sealed class JInteger
	{
		private readonly int value_;

		public JInteger(int value)
		{
			value_ = value;
		}

		public int IntValue()
		{
			return value_;
		}

		/// <summary>
		/// Java <c>Integer.parseInt(s)</c>: an optional '+' or '-', then decimal digits only, no
		/// trimming. Bad input or a value outside the int range throws <see cref="FormatException"/>
		/// (Java's NumberFormatException).
		/// </summary>
		public static int ParseInt(string s)
		{
			long value = JLong.ParseLong(s);
			if (value < int.MinValue || value > int.MaxValue)
			{
				throw new FormatException("For input string: \"" + s + "\"");
			}
			return (int)value;
		}

		/// <summary>
		/// Java <c>Integer.valueOf(s)</c>. Every caller casts the result to int, so the value is
		/// returned unboxed; parsing is that of <see cref="ParseInt"/>.
		/// </summary>
		public static int ValueOf(string s)
		{
			return ParseInt(s);
		}
	}
}
