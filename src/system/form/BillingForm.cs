/*
 * Shows a billing dialog of one of two kinds, chosen by the constructor's type: a purchase screen
 * for item_ (item_ must be set before Init) or a notice for a delivered ApplyTask. The purchase
 * screen moves from select to wait to result. Update reads keys and soft labels, and StartPurchase
 * hands the store request to a worker thread that writes result_. Update then polls result_ and
 * turns it into a message through ShowResult. Draw picks its text and choices from the same type
 * and state. The choice areas DrawChoices registers are read and written through GetTouchValue and
 * SetTouchValue as select_. Closing the notice hands the task to MyBilling provisioning.
 */
using System;
using System.Threading;
using java.lang;
using kairo.unity.ui;
using kairo.unity.util;
using system.billing.ui;
using form;
using main;
using surface;

namespace system.form
{
	/**
	 * 課金フォーム.
	 * type 3: item_ の購入画面 (名前と価格, 「购买」「返回」). 購入はストアに頼み、その答えを出す.
	 * type 4: 届いた商品のお知らせ. 閉じると MyBilling.Provisioning(task) で商品を渡す.
	 */
	public class BillingForm : MyFormBase
	{
		/** フォームID. */
		public const int FORMID_BILLING = 904;

		/** 購入画面 */
		public const int TYPE_BUY = 3;
		/** 届いた商品のお知らせ */
		public const int TYPE_NOTICE = 4;

		/** 「购买」「返回」を選んでいる */
		private const int STATE_SELECT = 0;
		/** ストアの答えを待っている */
		private const int STATE_WAIT = 1;
		/** 結果 (message_) を出している */
		private const int STATE_RESULT = 2;

		/** ストアの答え: 支払われなかった, 支払われた, つながらなかった */
		private const int RESULT_UNPAID = 0;
		/// <summary>
		/// StartPurchase sets result_ to -1, which matches none of these codes, so the wait state
		/// shows nothing new until the thread writes one.
		/// </summary>
		private const int RESULT_PAID = 1;
		private const int RESULT_ERROR = 2;

		/** 選択肢のタッチの種類 (下位 16 ビットが番号) */
		private const int TOUCH_SELECT = 0x020000;

		private const int KEY_LEFT = 65536;
		private const int KEY_RIGHT = 262144;
		private const int KEY_SELECT = 1048576;

		/** 購入する商品 (type 3) */
		public BillingItem item_;

		private readonly int type_;

		/// <summary>
		/// Null when the one-argument constructor is used; only the notice paths (Update and
		/// GetTaskName) read it.
		/// </summary>
		private readonly ApplyTask task_;

		private int state_;

		/// <summary>
		/// Index of the highlighted choice: 0 is buy and 1 is back, in the order Draw passes them.
		/// </summary>
		private int select_;

		private string message_;

		/** お知らせを閉じた (二度渡さない) */
		private bool closed_;

		/**
		 * コンストラクタ.
		 * @param type 3: 購入画面 (item_ を設定してから Push する).
		 */
		public BillingForm(int type) : this(type, null)
		{
		}

		/**
		 * コンストラクタ.
		 * @param type 4: お知らせ.
		 * @param task 届いた課題.
		 */
		public BillingForm(int type, ApplyTask task) : base(FORMID_BILLING)
		{
			type_ = type;
			task_ = task;
		}

		public override string ToString()
		{
			return "BillingForm";
		}

		public override bool Init()
		{
			base.Init();

			select_ = 0;
			message_ = null;
			// Init resets select_ and message_ on every call. A non-consumable item whose state is
			// not STATE_NONE skips the choice and opens straight on the result message.
			if (type_ == TYPE_BUY)
			{
				// A product that is owned (or paid and on its way) is not sold twice.
				if (!item_.IsConsumable() && item_.GetState() != BillingItem.STATE_NONE)
				{
					ShowResult(LT("「<0>」已经购买过了。", item_.GetDisplayName()));
				}
				else
				{
					state_ = STATE_SELECT;
					SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
				}
			}
			else
			{
				state_ = STATE_RESULT;
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[1], null, null);
			}
			return true;
		}

		public override bool Update()
		{
			base.Update();

			if (type_ == TYPE_NOTICE)
			{
				// closed_ keeps a second press from delivering the task twice.
				if (!closed_ && apdat_.IsPushSoftLabel(1, KEY_SELECT))
				{
					closed_ = true;
					// Popped first, so the forms the delivery shows go on the form underneath.
					Pop();
					system.billing.MyBilling.GetInstance().Provisioning(task_);
				}
				return true;
			}

			if (state_ == STATE_SELECT)
			{
				if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
				if (canvas_.CheckKeyRepeat(KEY_LEFT))
				{
					// Adding 2 keeps the dividend non-negative, because C# % keeps the dividend's
					// sign: from 0 this gives (0 - 1 + 2) % 2 = 1.
					select_ = (select_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(KEY_RIGHT))
				{
					select_ = (select_ + 1) % 2;
				}
				if (canvas_.CheckKeyPulse(KEY_SELECT))
				{
					if (select_ == 0)
					{
						StartPurchase();
					}
					else
					{
						return Pop();
					}
				}
			}
			else if (state_ == STATE_WAIT)
			{
				// result_ is set by the purchase thread.
				if (result_ == RESULT_PAID)
				{
					// ShowResult leaves STATE_WAIT, so each answer is shown once; while result_ is
					// still -1 the form stays waiting.
					ShowResult(LT("购买完成了。<br>关闭此画面后商品将送达。"));
				}
				else if (result_ == RESULT_UNPAID)
				{
					ShowResult(LT("购买没有完成。<br>没有支付费用。"));
				}
				else if (result_ == RESULT_ERROR)
				{
					ShowResult(LT("无法连接到商店。<br>购买没有完成。"));
				}
			}
			else
			{
				if (apdat_.IsPushSoftLabel(3, KEY_SELECT))
				{
					return Pop();
				}
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);

			// Centres a 240-high layout vertically, e.g. a game height of 320 gives an offset of
			// 40.
			int offsetY = (view_.GetGameHeight() - 240) / 2;
			int textColor = Graphics.GetColorOfRGB(30, 30, 30);

			apdat_.DrawWindow(g, 210, 140, offsetY, type_ == TYPE_NOTICE ? LT("商品送达") : LT("购买"));
			apdat_.DrawBox(g, 25, 72 + offsetY, 215, 156 + offsetY);

			string text;
			if (type_ == TYPE_NOTICE)
			{
				text = LT("「<0>」已送达。<br>感谢您的购买！", GetTaskName());
			}
			else if (state_ == STATE_RESULT)
			{
				text = message_;
			}
			else
			{
				text = item_.GetDisplayName();
				if (item_.GetDescription().Length > 0)
				{
					text += "<br>" + item_.GetDescription();
				}
				string price = item_.GetPriceText();
				// A null price text is replaced by a line deferring to the store's own price
				// display.
				text += "<br>" + (price != null ? LT("价格：<0>", price) : LT("价格以商店的显示为准"));
				text += "<br>" + LT("要购买吗？");
			}
			AppData.DrawTextLayout(g, text, 29, 74 + offsetY, 182, 80, textColor, 12, 34);

			if (state_ == STATE_SELECT && type_ == TYPE_BUY)
			{
				DrawChoices(g, new string[] { LT("购买"), LT("返回") }, 164 + offsetY);
			}
			else if (state_ == STATE_RESULT)
			{
				DrawChoices(g, new string[] { LT("确定") }, 164 + offsetY);
			}
			else
			{
				// Only the purchase wait state reaches here, because the notice always runs in
				// STATE_RESULT.
				ConnectForm.DrawConnect(g);
			}
		}

		/**
		 * メイン画面の生成しない
		 * @return false.
		 */
		public override bool CheckMainWindow()
		{
			return false;
		}

		public override int GetTouchValue(int type, int index)
		{
			// The upper 16 bits pick the touch kind; the lower bits carry the choice index that
			// DrawChoices registers as TOUCH_SELECT | i.
			if ((type & 0xFFFF0000) == TOUCH_SELECT)
			{
				return select_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			if ((type & 0xFFFF0000) == TOUCH_SELECT)
			{
				select_ = value;
				return;
			}
			base.SetTouchValue(type, value);
		}

		/**
		 * ストアに購入を頼む. 答えはスレッドが result_ に入れる.
		 */
		private void StartPurchase()
		{
			state_ = STATE_WAIT;
			result_ = -1;
			SetSoftLabel(string.Empty, string.Empty, null, null);
			// The thread captures this local, so it buys the item chosen now even if item_ changes
			// later.
			BillingItem item = item_;
			new JThread(new ThreadStart(() =>
			{
				try
				{
					BillingManager bm = BillingManager.GetInstance();
					// true means paid and false means unpaid; any exception from the request
					// becomes RESULT_ERROR.
					result_ = bm.RequestPurchase(item) ? RESULT_PAID : RESULT_UNPAID;
				}
				catch (System.Exception e)
				{
					Log.Info("无法向商店请求购买。", e);
					result_ = RESULT_ERROR;
				}
			})).Start();
		}

		private void ShowResult(string message)
		{
			message_ = message;
			state_ = STATE_RESULT;
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
		}

		/**
		 * 選択肢を横に並べる. 一つだけなら画面のどこを触っても決定.
		 */
		private void DrawChoices(Graphics g, string[] choices, int y)
		{
			Font font = g.GetFont((Font)null);
			int width = 0;
			for (int i = 0; i < choices.Length; i++)
			{
				int w = font.StringWidth(choices[i]);
				if (width < w)
				{
					width = w;
				}
			}
			// All highlight boxes share this width, the widest label plus 8 pixels.
			width += 8;
			int span = 68;
			for (int i = 0; i < choices.Length; i++)
			{
				// Centres the choices on x = 120, spaced 68 apart: two choices sit at 86 and 154,
				// and a single one sits at 120.
				int x = 120 - (choices.Length - 1) * span / 2 + i * span;
				if (i == select_ || choices.Length == 1)
				{
					g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
					g.FillRect(x - width / 2, y - 1, width, 14);
				}
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString(choices[i], x - font.StringWidth(choices[i]) / 2, y);
				if (choices.Length == 1)
				{
					GameView.AddTouch(2);
				}
				else
				{
					GameView.AddTouch(g, 2, x - width / 2 - 5, y - 1, width + 10, 14, TOUCH_SELECT | i);
				}
			}
		}

		/**
		 * お知らせに出す商品名.
		 */
		private string GetTaskName()
		{
			BillingItem item = null;
			// A missing product ID, or one the manager cannot find, falls back to a ticket count
			// for ticket products, otherwise to the provision type's text.
			if (task_.GetProductId() != null)
			{
				item = BillingManager.GetInstance().FindItem(task_.GetProductId());
			}
			if (item != null)
			{
				return item.GetDisplayName();
			}
			if (task_.provisionType_.Equals(system.billing.MyBilling.TICKET_PRODUCT))
			{
				return LT("券<0>张", task_.provisionValueI_.Get());
			}
			return SecureString.ToString(task_.provisionType_);
		}
	}
}
