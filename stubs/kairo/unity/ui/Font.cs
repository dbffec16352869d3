// Stand-in for the maker's framework (kairo.unity.ui.Font), written from its callers.
// A fixed-width metric, no glyphs. At size S a half-width character is S/2 pixels wide and a full-width one
// (CJK, kana, hangul, full-width forms, CJK symbols) S pixels; the line height is S. The default
// size is 12, so half-width characters are 6 pixels and full-width ones 12.
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Font
	{
		private const int DEFAULT_SIZE = 12;

		private static readonly Font default_ = new Font(DEFAULT_SIZE);

		private static readonly Stack<bool> localizeSettings_ = new Stack<bool>();

		private static bool localize_ = true;

		private readonly int size_;

		/// <summary>
		/// A font of the given pixel size (MyFormBase.LF builds the fonts that Graphics.DrawString
		/// and TextLayout.Draw take). A size of 0 or less gives the default size.
		/// </summary>
		public Font(int size)
		{
			size_ = size > 0 ? size : DEFAULT_SIZE;
		}

		/// <summary>The font a Graphics starts with.</summary>
		internal static Font GetDefault()
		{
			return default_;
		}

		/// <summary>The pixel width of the string in this font.</summary>
		public int StringWidth(string s)
		{
			if (s == null)
			{
				return 0;
			}
			int width = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
				{
					i++;
					width += size_;
				}
				else
				{
					width += CharWidth(s[i]);
				}
			}
			return width;
		}

		/// <summary>The line height in pixels.</summary>
		public int GetHeight()
		{
			return size_;
		}

		/// <summary>The width of one character: a full size for full-width characters, half otherwise.</summary>
		internal int CharWidth(char c)
		{
			return IsFullWidth(c) ? size_ : size_ / 2;
		}

		/// <summary>The width of one text element (a character or a surrogate pair).</summary>
		internal int ElementWidth(string element)
		{
			if (element.Length == 1)
			{
				return CharWidth(element[0]);
			}
			return size_;
		}

		/// <summary>
		/// Saves the localized-font switch and sets it (LineupForm turns it off while it draws its own
		/// layout). With fixed metrics for every language the switch changes no width.
		/// </summary>
		public static void PushLocalizeSetting(bool localize)
		{
			lock (localizeSettings_)
			{
				localizeSettings_.Push(localize_);
				localize_ = localize;
			}
		}

		/// <summary>Restores the switch saved by the matching PushLocalizeSetting.</summary>
		public static void PopLocalizeSetting()
		{
			lock (localizeSettings_)
			{
				if (localizeSettings_.Count > 0)
				{
					localize_ = localizeSettings_.Pop();
				}
			}
		}

		private static bool IsFullWidth(char c)
		{
			return (c >= 0x1100 && c <= 0x115F)
				|| (c >= 0x2190 && c <= 0x21FF)
				|| (c >= 0x2460 && c <= 0x27BF)
				|| (c >= 0x2E80 && c <= 0xA4CF)
				|| (c >= 0xAC00 && c <= 0xD7A3)
				|| (c >= 0xF900 && c <= 0xFAFF)
				|| (c >= 0xFE30 && c <= 0xFE4F)
				|| (c >= 0xFF00 && c <= 0xFF60)
				|| (c >= 0xFFE0 && c <= 0xFFE6);
		}
	}
}
