/*
 * Gives each game form the shared app objects, per-form soft-key labels, form-stack helpers,
 * centred window drawing and one app-wide screen-orientation touch setting. Init caches the shared
 * singletons and must run before the protected fields are used. Soft-key labels are kept per form
 * but reach the canvas only while that form is top of the current app's form manager stack, and
 * Resume shows them again. DrawWindow paints a window centred in a 240x240 area and returns its
 * edges in an array read through the WNDRET constants. Touch values of type 11<<16 are held in one
 * static field shared by all forms.
 */
using kairo.unity.form;
using kairo.unity.ui;
using main;
using surface;

namespace form
{
	/// <summary>
	/// The base of the game's forms: the shared objects every form works with, set by Init, and
	/// the helpers for texts, soft keys, the form stack and windows.
	/// </summary>
	public class MyFormBase : FormBase
	{
		/** DrawWindow の flag: 内側の枠を描く */
		public const int WNDFLAG_BOX = 1;

		/** DrawWindow の戻り値の添字 */
		public const int WNDRET_LEFT = 0;
		/// <summary>
		/// Indexes 0 to 9 of the ten-element array DrawWindow returns: outer edges, then inner box
		/// edges, then the inner box size.
		/// </summary>
		public const int WNDRET_TOP = 1;
		public const int WNDRET_RIGHT = 2;
		public const int WNDRET_BOTTOM = 3;
		public const int WNDRET_BOX_LEFT = 4;
		public const int WNDRET_BOX_TOP = 5;
		public const int WNDRET_BOX_RIGHT = 6;
		public const int WNDRET_BOX_BOTTOM = 7;
		public const int WNDRET_BOX_WIDTH = 8;
		public const int WNDRET_BOX_HEIGHT = 9;

		/** 画面の向きの固定 (-1: 回転自由) を表すタッチの種類 */
		private const int TOUCH_ORIENTATION = 11 << 16;

		/// <summary>
		/// Height kept for the title row; DrawWindow adds it to the inner box top even when no
		/// title is drawn.
		/// </summary>
		private const int TITLE_H = 16;

		/** 画面の向きの固定 (アプリ全体) */
		private static int orientation_;

		/// <summary>
		/// These four stay null until Init runs.
		/// </summary>
		protected AppData apdat_;
		protected Canvas canvas_;
		protected FormManagerBase formMan_;
		protected GameView view_;
		/** フォームの結果 */
		protected int result_;
		/** このフォームのソフトキーの表示 */
		private string[] softLabel_;

		public MyFormBase(int id) : base(id)
		{
		}

		public override bool Init()
		{
			// The base result is not used; this method returns true whatever it was.
			base.Init();
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = IApplication.GetCurrentApp().GetFormManager();
			view_ = GameView.GetInstance();
			return true;
		}

		/**
		 * テキストを言語に合わせて出力
		 */
		public static string LT(string text)
		{
			return system.KairoText.LT(text);
		}

		/**
		 * テキストの <0>, <1>… をタブ区切りの引数で置き換えて出力
		 */
		public static string LT(string text, string arg)
		{
			return system.KairoText.LT(text, arg);
		}

		public static string LT(string text, long arg)
		{
			// The number becomes its decimal string and is used as the single argument.
			return system.KairoText.LT(text, java.lang.JString.ValueOf(arg));
		}

		/** 日本語か */
		public static bool Jp()
		{
			return kairo.unity.util.Language.Japanese();
		}

		/**
		 * フォント指定 "大きさ,幅,縦位置" の大きさだけを使う (空欄は標準の大きさ)
		 */
		public Font LF(string spec)
		{
			// Only the text before the first comma is used: "16,0,2" gives Font(16), and ",0,2" or
			// "" gives Font(0).
			string size = spec.Split(',')[0];
			return new Font(size.Length == 0 ? 0 : java.lang.JInteger.ParseInt(size));
		}

		public void SetSoftLabel(string soft1, string soft2)
		{
			SetSoftLabel(soft1, soft2, null, null);
		}

		/**
		 * ソフトキーの表示. フォームごとに覚えておき, 一番上のフォームのものを出す
		 * (上のフォームが閉じたら Resume で出し直す)
		 */
		public void SetSoftLabel(string soft1, string soft2, string soft3, string soft4)
		{
			// Labels are kept even when this form is not on top, so Resume can show them later.
			softLabel_ = new string[] { soft1, soft2, soft3, soft4 };
			ShowSoftLabel();
		}

		public override bool Resume()
		{
			base.Resume();
			ShowSoftLabel();
			return true;
		}

		private void ShowSoftLabel()
		{
			// Nothing is shown before any labels are set, or while another form is on top.
			if (softLabel_ == null || !Active()) {
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			canvas.SetSoftLabel(softLabel_[0], softLabel_[1], softLabel_[2], softLabel_[3]);
			canvas.UpdateSoftLabel();
		}

		public bool Push(FormBase form)
		{
			return Manager().Push(form);
		}

		/**
		 * メッセージだけのダイアログを出す
		 */
		public bool Push(string message)
		{
			return Push(SubForm.MakeDialog(message));
		}

		public bool Pop()
		{
			return Manager().Pop(this);
		}

		/** 一番上のフォームか */
		public bool Active()
		{
			// A reference comparison against the manager's current top form.
			return Manager().GetTopForm() == this;
		}

		/** メイン画面を生成するか */
		public virtual bool CheckMainWindow()
		{
			return true;
		}

		public int[] DrawWindow(Graphics g, int w, int h, string title, int side, int top, int bottom, int flags)
		{
			return DrawWindow(g, w, h, title, side, top, bottom, flags, 0, 0);
		}

		/**
		 * 240x240 の中央に枠を描く. side/top/bottom は内側の枠までの余白 (top は題名の下から),
		 * pageCount が 2 以上ならページ数も描く. 戻り値は WNDRET_* の位置.
		 */
		public int[] DrawWindow(Graphics g, int w, int h, string title, int side, int top, int bottom, int flags, int page, int pageCount)
		{
			// Centres the window on 120,120; w=200 and h=160 give left 20 and wtop 40.
			int left = 120 - w / 2;
			int wtop = 120 - h / 2;
			g.SetColor(Graphics.GetColorOfRGB(250, 245, 225));
			g.FillRect(left, wtop, w, h);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			// The outline uses w-1 and h-1 so it stays inside the filled area.
			g.DrawRect(left, wtop, w - 1, h - 1);
			if (title != null && title.Length > 0) {
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(title, left + 6, wtop + 2);
			}
			if (pageCount > 1) {
				// page is zero-based, so page 0 of 3 shows "1/3", right-aligned 6 px from the
				// right edge.
				string num = (page + 1) + "/" + pageCount;
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(num, left + w - 6 - g.GetFont(null).StringWidth(num), wtop + 2);
			}
			int[] ret = new int[10];
			ret[WNDRET_LEFT] = left;
			ret[WNDRET_TOP] = wtop;
			ret[WNDRET_RIGHT] = left + w;
			ret[WNDRET_BOTTOM] = wtop + h;
			ret[WNDRET_BOX_LEFT] = left + side;
			// With the window above plus side 8, top 4 and bottom 20, the box is 28,60 to 192,180,
			// which is 164 by 120.
			ret[WNDRET_BOX_TOP] = wtop + TITLE_H + top;
			ret[WNDRET_BOX_RIGHT] = left + w - side;
			ret[WNDRET_BOX_BOTTOM] = wtop + h - bottom;
			ret[WNDRET_BOX_WIDTH] = ret[WNDRET_BOX_RIGHT] - ret[WNDRET_BOX_LEFT];
			ret[WNDRET_BOX_HEIGHT] = ret[WNDRET_BOX_BOTTOM] - ret[WNDRET_BOX_TOP];
			// The box is filled only when the flag is set; its coordinates are returned either
			// way.
			if ((flags & WNDFLAG_BOX) != 0) {
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.FillRect(ret[WNDRET_BOX_LEFT], ret[WNDRET_BOX_TOP], ret[WNDRET_BOX_WIDTH], ret[WNDRET_BOX_HEIGHT]);
			}
			return ret;
		}

		/** 内側の枠の下のボタン列の y */
		public int GetBoxFooterY(int boxBottom)
		{
			return boxBottom + 4;
		}

		public override int GetTouchValue(int type, int index)
		{
			// Only the upper 16 bits of type are compared; index is not used for this type.
			if ((type & (0xFFFF << 16)) == TOUCH_ORIENTATION) {
				return orientation_;
			}
			return base.GetTouchValue(type, index);
		}

		/**
		 * 種類 11&lt;&lt;16 は画面の向きの固定 (-1 で回転自由, 0..3 で固定), アプリ全体で一つ
		 */
		public override void SetTouchValue(int type, int value)
		{
			if ((type & (0xFFFF << 16)) == TOUCH_ORIENTATION) {
				// Kept in a static field so every form shares it, and not passed to the base.
				orientation_ = value;
				return;
			}
			base.SetTouchValue(type, value);
		}

		private static FormManagerBase Manager()
		{
			// Looks up the manager on each call instead of using the field set in Init.
			return IApplication.GetCurrentApp().GetFormManager();
		}
	}
}
