namespace form
{
	using main;
	using kairo.unity.ui;
	using kairo.unity.surface;
	using RankingForm = system.form.RankingForm;

	/**
	 * 最高分フォーム. タイトルのメニューとシステムメニューから開く.
	 * この端末の最高分とその経営者の名前を出し、排行榜のボタンを置く.
	 */
	public class RankForm : MyFormBase
	{
		/** フォームID. */
		public const int FORMID_RANK = 3;

		/** 最高分 */
		private long highScore_;

		/** 最高分を出した経営者の名前 */
		private string owner_;

		/**
		 * コンストラクタ.
		 */
		public RankForm() : base(FORMID_RANK)
		{
		}

		public override string ToString()
		{
			return "RankForm";
		}

		// ==========================================================================
		/**
		 * initialize this form.
		 * @return  true
		 */
		public override bool Init()
		{
			base.Init();

			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);

			highScore_ = apdat_.GetHighScore();
			owner_ = apdat_.sysSave_.strs[0];

			return true;
		}

		// ==========================================================================
		/**
		 * update this form.
		 * @return  true
		 */
		public override bool Update()
		{
			base.Update();

			if (apdat_.IsPushSoftLabel(3))
			{
				// リターン
				return Pop();
			}

			return true;
		}

		// ==========================================================================
		/**
		 * draw this form.
		 */
		public override void Draw(Graphics g)
		{
			base.Draw(g);

			// The layout is made for a height of 240; a taller view centres it.
			int offsetY = (view_.GetGameHeight() - 240) / 2;
			int textColor = Graphics.GetColorOfRGB(30, 30, 30);

			apdat_.DrawWindow(g, 200, 170, offsetY, LT("最高分"));
			apdat_.DrawBox(g, 30, 60 + offsetY, 210, 140 + offsetY);

			if (highScore_ > 0)
			{
				AppData.DrawTextLayout(g, AppData.CommaSeparate(highScore_), 34, 64 + offsetY, 172, 36,
					Graphics.GetColorOfRGB(60, 100, 200), 20, 34);
				string owner = (owner_ != null && owner_.Length > 0) ? owner_ : LT("无名");
				AppData.DrawTextLayout(g, LT("经营者：<0>", owner), 34, 104 + offsetY, 172, 32, textColor, 12, 34);
			}
			else
			{
				AppData.DrawTextLayout(g, LT("还没有最高分的记录。"), 34, 64 + offsetY, 172, 72, textColor, 12, 34);
			}

			// 排行榜: sends the high score (when signed in) and opens the ranking page.
			RankingForm.DrawButton(g, 70, 148 + offsetY, 0,
				highScore_ > 0 ? AppData.CommaSeparate(highScore_) : "0", RankingForm.PROC_TYPE_SET_OPEN);
		}

		/**
		 * 画面タッチイベント. 排行榜のボタンへ回す.
		 * @return false: ボタンが処理した.
		 */
		public override bool OnTouchEvent(TouchEvent e)
		{
			return RankingForm.OnTouchEvent(e);
		}
	}
}
