/*
 * Shows a connecting popup: a boxed window with a label followed by a cycling row of dots.
 * DrawConnect builds one shared instance the first time it runs, then draws and updates it on
 * every call, discarding any exception. Init loads connect.dat into the static resConnect_ only if
 * it has not been loaded, and resets frame_ to zero. Update advances frame_, pops the form once
 * close_ is set, and otherwise sleeps 50 ms to pace the loop.
 */
using System;

using java.lang;

using kairo.unity.io;
using kairo.unity.ui;

namespace system.form
{
	using global::form;
	using main;

	public class ConnectForm
		:
		MyFormBase
	{
		public static int FORMID_CONNECT = 902;

		public static int frame_;

		public static bool close_;

		private static ConnectForm form_;

		internal static ResourceManager resConnect_;

		public ConnectForm()
			:
			base(FORMID_CONNECT)
		{
		}

		public override string ToString()
		{
			return "ConnectForm";
		}

		public override bool  Init()
		{
 			base.Init();
			apdat_  = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();

			if (null == resConnect_)
			{
				resConnect_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
				resConnect_.Load(Storage.Read(
					3,
					false,
					"connect.dat"),
					3);
			}

			frame_ = 0;
			
			SetSoftLabel(string.Empty, string.Empty);

			return true;
		}

		public override bool Update()
		{
			base.Update();

			// The modulo wraps frame_ to 0 when it reaches int.MaxValue, so it stays non-negative.
			frame_ = (frame_ + 1) % int.MaxValue;

			if (close_)
			{
				return Pop();
			}

			try
			{
				JThread.Yield();
				JThread.Sleep(50);
			}
			catch (System.Exception)
			{
			}

			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);

			// Centers a 240x240 area and shifts it 13 down. The finally block restores the origin
			// even if _draw throws.
			g.SetOrigin(
				(view_.GetGameWidth()  - 240) / 2, 
				(view_.GetGameHeight() - 240) / 2 + 13);

			try
			{
				_draw(g);
			}
			finally
			{
				g.SetOrigin(0, 0);
			}
		}

		private void _draw(Graphics g)
		{
			int w = 212;

			int h = 102;

			int[] ret = DrawWindow(g, w, h, string.Empty, 5, 6, 7, WNDFLAG_BOX);

			const string text = "通信中";

			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));

			int x = ret[WNDRET_BOX_LEFT] + (ret[WNDRET_BOX_RIGHT]  - ret[WNDRET_BOX_LEFT]) / 2 - 19;

			int y = ret[WNDRET_BOX_TOP]  + (ret[WNDRET_BOX_BOTTOM] - ret[WNDRET_BOX_TOP])  / 2 - 6;

			string subs = KairoText.LT(text);

			// The dot count is frame_/4%4, so each count from 0 to 3 holds for four frames. For
			// example, frame_ 13 gives 3 dots.
			for (int i = frame_ / 4 % 4; i-- > 0; )
			{
				subs += ".";
			}

			g.DrawString(LF(",-20"), subs, x, y, 1);
		}

		public static void DrawConnect(Graphics g)
		{
			try
			{
				if (null == form_)
				{
					form_ = new ConnectForm();
					form_.Init();
				}

				form_.Draw(g);

				form_.Update();
			}
			catch (System.Exception)
			{
			}
		}

		public override bool Resume()
		{
 			return base.Resume();
		}

		public override bool Finish()
		{
 			return base.Finish();
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
