using kairo.unity.surface;

namespace system.form
{
	/**
	 * 开罗账号のログインフォーム.
	 * このビルドには开罗账号のサービスがない (代わりのサービスは決してログインしない) ので、
	 * ログインしていない状態だけを返し、ログインボタンも描かない.
	 */
	public static class LoginForm
	{
		/**
		 * 开罗账号でログインしているか.
		 * @return ログインのサービスがないので false.
		 */
		public static bool IsLogined()
		{
			return false;
		}

		/**
		 * ログインしている账号のユーザーオブジェクト ID.
		 * @return ログインしていないので "".
		 */
		public static string GetUsrObjId()
		{
			return string.Empty;
		}

		/**
		 * 画面タッチイベント. ログインボタンは描かないので、どのタッチもこのフォームのものではない.
		 * @return true (処理していない: 他の処理に回す).
		 */
		public static bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}
	}
}
