// Stand-in for the maker's framework, written from its callers: kairo.unity.util.Language.
// The current language and the translation of the texts the code carries. The game was written in
// Japanese; this port's source strings are Chinese and are shown as they are, with the layout the
// game was written for. No translation table ships, so every text comes back unchanged.
namespace kairo.unity.util
{
	public static class Language
	{
		/// <summary>
		/// The text shown for <paramref name="key"/>: its translation into the current language, or
		/// the key itself when no translation table has it (always, in this build).
		/// </summary>
		public static string LT(string key)
		{
			return TranslateText(key, true);
		}

		/// <summary>LT(key) with its &lt;0&gt;, &lt;1&gt;, … filled from the tab-separated <paramref name="args"/>.</summary>
		public static string LT(string key, string args)
		{
			return StringUtil.Replace(LT(key), args);
		}

		/// <summary>
		/// The translation of <paramref name="text"/>, or <paramref name="text"/> itself (the same
		/// string) when no translation table has it. <paramref name="lineBreakTags"/> says the
		/// table's keys write line breaks as &lt;br&gt;; with no table it changes nothing.
		/// </summary>
		public static string TranslateText(string text, bool lineBreakTags)
		{
			return text;
		}

		/// <summary>
		/// Whether the text is shown in the source language with the layout it was written for:
		/// always, the language shown being the one the source strings are written in.
		/// </summary>
		public static bool Japanese()
		{
			return true;
		}

		/// <summary>The current language's code: Chinese, the language of the source strings.</summary>
		public static string GetLanguageCode()
		{
			return "zh";
		}
	}
}
