using kairo.unity.surface;

namespace system.form
{
	/**
	 * 言語選択フォーム.
	 * このビルドの言語は一つ (ソースの中国語) だけなので、言語選択ボタンを描かない.
	 */
	public static class LanguageForm
	{
		/**
		 * 画面タッチイベント. 言語選択ボタンは描かないので、どのタッチもこのフォームのものではない.
		 * @return true (処理していない: 他の処理に回す).
		 */
		public static bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}
	}
}
