/*
 * Turns source text into display text: the language module's result is used when it differs from
 * the input, Japanese keeps the source, and other languages look up column 1 of a static table
 * keyed by the text with newlines as <br>. The argument overloads translate first, then substitute
 * the argument.
 */
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;

namespace system
{
public class KairoText
{
	private static readonly string[][] TRANSLATE_TABLE = new string[][] {
	};
	
	public KairoText()
	{
	}
	
	/// <summary>
	/// Set once the table's newlines are converted, so conversion runs once.
	/// </summary>
	private static bool convertTranslateTable_;
	
	/**
	 * テキストの英・中・台処理
	 */
	public static string LT(string text)
	{
		string result;
		result = Language.TranslateText(text, true);
		if (result != text) {
			return result;
		}
		if (Language.Japanese()) {
			return text;
		}
		// 変換テーブル用意.改行コードの表記入力を許可
		if (!convertTranslateTable_) {
			for (int i=0; i<TRANSLATE_TABLE.Length; i++) {
				for (int j=0; j<TRANSLATE_TABLE[i].Length; j++) {
					TRANSLATE_TABLE[i][j] = StringUtil.Replace(TRANSLATE_TABLE[i][j], "\n", "<br>");
				}
			}
			convertTranslateTable_ = true;
		}
		
		//指定文字列の行間チェック
		string text2 = StringUtil.Replace(text, "\n", "<br>");
		
		int index = 1;
		for (int i=0; i<TRANSLATE_TABLE.Length; i++) {
			// Rows with fewer than two entries are skipped; with no match the original text
			// returns, newlines intact.
			if (index < TRANSLATE_TABLE[i].Length && TRANSLATE_TABLE[i][0].Equals(text2)) {
				return TRANSLATE_TABLE[i][index];
			}
		}
		
		return text;
	}
	
	/**
	 * テキスト・引数を言語配置して出力
	 */
	public static string LT(string text, string arg)
	{
		return StringUtil.Replace(LT(text), arg);
	}
	
	/**
	 * テキスト・引数を言語配置して出力
	 */
	public static string LT(string text, int arg)
	{
		return StringUtil.Replace(LT(text), java.lang.JString.ValueOf(arg));
	}
}
}
