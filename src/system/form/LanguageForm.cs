using kairo.unity.surface;
using form;

namespace system.form
{
	/**
	 * 言語選択フォーム.
	 * このビルドの言語は一つ (ソースの中国語) だけなので、言語選択ボタンを描かない.
	 */
	public class LanguageForm : MyFormBase
	{
		/** フォームID. */
		public const int FORMID_LANGUAGE = 907;

		/**
		 * コンストラクタ. 画面としては出さない (静的なタッチ処理だけを使う).
		 */
		private LanguageForm() : base(FORMID_LANGUAGE)
		{
		}

		public override string ToString()
		{
			return "LanguageForm";
		}

		/**
		 * 画面タッチイベント. 言語選択ボタンは描かないので、どのタッチもこのフォームのものではない.
		 * @return true (処理していない: 他の処理に回す).
		 */
		public static new bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}
	}
}
