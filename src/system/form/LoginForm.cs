using kairo.unity.surface;
using form;

namespace system.form
{
	/**
	 * 开罗账号のログインフォーム.
	 * このビルドには开罗账号のサービスがない (代わりのサービスは決してログインしない) ので、
	 * ログインしていない状態だけを返し、ログインボタンも描かない.
	 */
	public class LoginForm : MyFormBase
	{
		/** フォームID. */
		public const int FORMID_LOGIN = 905;

		/**
		 * コンストラクタ. 画面としては出さない (静的な問い合わせだけを使う).
		 */
		private LoginForm() : base(FORMID_LOGIN)
		{
		}

		public override string ToString()
		{
			return "LoginForm";
		}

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
		public static new bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}
	}
}
