// Stand-in for the maker's framework, written from its callers: kairo.unity.util.SecureString.
// A string kept masked in memory. Equality is by content, also against a plain string.
using System;

namespace kairo.unity.util
{
	public class SecureString
	{
		private readonly int mask_;

		private readonly char[] masked_;

		/// <summary>Holds <paramref name="value"/>; null is held as "".</summary>
		public SecureString(string value)
		{
			if (value == null)
			{
				value = "";
			}
			mask_ = SecureInt.NextMask();
			masked_ = new char[value.Length];
			for (int i = 0; i < masked_.Length; i++)
			{
				masked_[i] = (char)(value[i] ^ Mask(i));
			}
		}

		/// <summary>A SecureString holding <paramref name="value"/>, or null for null.</summary>
		public static SecureString ValueOf(string value)
		{
			return value == null ? null : new SecureString(value);
		}

		/// <summary>The text of <paramref name="s"/>, or null for null.</summary>
		public static string ToString(SecureString s)
		{
			return s == null ? null : s.ToString();
		}

		public override string ToString()
		{
			char[] plain = new char[masked_.Length];
			for (int i = 0; i < plain.Length; i++)
			{
				plain[i] = (char)(masked_[i] ^ Mask(i));
			}
			return new string(plain);
		}

		/// <summary>The number of characters.</summary>
		public int Length()
		{
			return masked_.Length;
		}

		public bool EndsWith(string suffix)
		{
			return ToString().EndsWith(suffix, StringComparison.Ordinal);
		}

		/// <summary>Same text as another SecureString or as a plain string.</summary>
		public override bool Equals(object other)
		{
			if (other is SecureString)
			{
				return ToString() == other.ToString();
			}
			if (other is string)
			{
				return ToString() == (string)other;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		public static explicit operator string(SecureString s)
		{
			return ToString(s);
		}

		private char Mask(int i)
		{
			return (char)((mask_ >> (i & 15)) ^ (i * 0x9E37));
		}
	}
}
