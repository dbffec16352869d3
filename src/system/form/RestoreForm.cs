/*
 * Restores purchased items by running the billing manager's restore flow on a background thread
 * while the form shows a connecting indicator. The thread writes result_ and message_. Draw and
 * Update poll result_ each frame. When it leaves -1, Update removes this form and pushes the
 * optional next form and then any message.
 */
using System.Threading;
using java.lang;
using system.billing.ui;
using kairo.unity.form;
using kairo.unity.ui;
using form;

namespace system.form
{
	/**
	 * 購入した商品を復元するフォーム.
	 */
	public class RestoreForm : MyFormBase
	{
		/** フォームID. */
		public const int FORMID_RESTORE = 906;

		private FormBase next_;

		private string message_;

		/**
		 * コンストラクタ.
		 */
		public RestoreForm(FormBase next = null) : base(FORMID_RESTORE)
		{
			next_ = next;
		}

		/**
		 * デバッグon,
		 * @return デバック用文字列.
		 */
		public override string ToString()
		{
			return "RestoreForm";
		}

		/**
		 * 初期化処理.
		 * @return true
		 */
		public override bool Init()
		{
			base.Init();

			SetSoftLabel(string.Empty, string.Empty, null, null);

			// Setting -1 here marks the restore as pending, before the thread starts, so Draw
			// shows the indicator straight away.
			result_ = -1;

			new JThread(new ThreadStart(() =>
			{
				BillingManager bm = BillingManager.GetInstance();
				// The thread sets 1 on success and 0 on failure, and sets the message through the
				// out parameter.
				result_ = bm.CallRestoreFlow(out message_) ? 1 : 0;
			})).Start();

			return true;
		}

		/**
		 * 描画処理.
		 * @param g			Graphicsオブジェクト.
		 */
		public override void Draw(Graphics g)
		{
			base.Draw(g);

			if (result_ == -1)
			{
				ConnectForm.DrawConnect(g);
			}
		}

		/**
		 * 更新
		 * @return 必ずtrue.
		 */
		public override bool Update()
		{
			base.Update();

			if(result_ != -1)
			{
				// This form is popped before the next form is pushed, and the message is pushed
				// after it.
				Pop();

				if (next_ != null)
				{
					Push(next_);
				}
				if (null != message_)
				{
					Push(message_);
				}
			}

			return true;
		}

		/**
		 * メイン画面の生成しない
		 * @return false.
		 */
		public override bool CheckMainWindow()
		{
			return false;
		}

	}
}
