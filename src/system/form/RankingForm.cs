/*
 * Draws a ranking button and, when it is touched, runs server steps that register a score and open
 * ranking pages in the browser. DrawButton saves the requested action in static fields.
 * OnTouchEvent reads those fields on a touch start and passes them to DoProcRanking, which starts
 * the matching coroutine on main_. Each server step waits for app_.DoProcOnSrv to finish and then
 * reads IApplication.GetRetOfSrvProc. An empty result pushes an error dialog whose code names the
 * step that failed. SetRankData hands its result to SetAndViewRankData through the static ret_.
 */
using System.Collections;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.common.cfg;
using form;
using surface;
using main;
using R.Library.Kairolib;
using cfg;

namespace system.form
{
	public class RankingForm : MyFormBase
	{
		/** フォーム定数 */
		public const int FORMID_RANKING = 912;

		/** 処理定数 */
		public const int PROC_TYPE_OPEN = 10;
		public const int PROC_TYPE_OPEN_ALL = 11;
		public const int PROC_TYPE_SET = 20;
		public const int PROC_TYPE_SET_VIEW = 21;
		public const int PROC_TYPE_SET_OPEN = 22;
		public const int PROC_TYPE_SET_OPEN_ALL = 23;

		/** エンコードエラー定数 */
		public const string ENC_PID_ERR_01 = "E201";
		/// <summary>
		/// Each code marks one call site in the error dialog: E201 is the platform-ID step of
		/// SetRankData and E202 the same step of OpenRankPage.
		/// </summary>
		public const string ENC_PID_ERR_02 = "E202";
		public const string ENC_USRID_ERR_01 = "E211";
		public const string ENC_USRID_ERR_02 = "E212";
		public const string ENC_USRID_ERR_03 = "E213";
		public const string ENC_RET_ERR_01 = "E221";
		public const string ENC_RET_ERR_02 = "E222";

		/** アプリケーションインスタンス */
		private static IApplication app_;

		/** メインインスタンス */
		private static Main main_;

		/** フォームマネージャインスタンス */
		private static FormManager formMan_;

		/** 初期化時用ID */
		private static string value_;

		/** 種別情報 */
		private static string type_;

		/** 処理フラグ */
		private static int proc_;

		/// <summary>
		/// The constructor refills the static app_, main_ and formMan_ that every coroutine reads,
		/// so an instance must exist before any coroutine runs; DoProcRanking creates one first for
		/// this reason.
		/// </summary>
		public RankingForm() : base(FORMID_RANKING)
		{
			/* アプリケーションインスタンスを取得する */
			app_ = IApplication.GetCurrentApp();
			/* メインのインスタンスを取得する */
			main_ = Main.GetInstance();
			/* フォームマネージャーのインスタンスを取得する */
			formMan_ = FormManager.GetInstance();
		}

		/** 
		 * デバッグ用文字列を作成する. 
		 */
		public override string ToString()
		{
			return "RankingForm";
		}

		/** 
		 * 初期化処理. 
		 */
		public override bool Init()
		{
			base.Init();
			return true;
		}

		/** 
		 * 終了する. 
		 */
		public override bool Finish()
		{
			base.Finish();
			return true;
		}
		
		/**
		 * ランキングボタンを描画する.
		 * @param g Graphicsオブジェクト.
		 * @param x X座標.
		 * @param y Y座標.
		 * @param type 種別情報.
		 * @param value 値.
		 */
		public static void DrawButton(Graphics g, int x, int y, int type = 0, string value = "0"
			, int proc = PROC_TYPE_OPEN)
		{
			// These values are read later by OnTouchEvent, so only the most recently drawn
			// button's type, value and action take effect on a touch.
			value_ = value;
			type_ = type.ToString();
			proc_ = proc;

			GameView gameView = GameView.GetInstance();
			
			g.PushOrigin(0, 0, false);
			{
				// The touch state is checked before drawing so the pressed look can be applied: an
				// additive blend and a 1.1 scale around the normal 0.5 scale, giving an effective
				// scale of 0.55.
				bool touch = gameView.CheckTouch(3, 20180209);
				
				// The sprite values are halved in the AddTouch call below, so the hit area matches
				// the 0.5 scale used for drawing.
				int[] sprite = Ranking.GetSprite(0, 0);
				
				if (touch) {
					g.PushBlendMode(BLEND.ADD, 255, 255, 255, 128);
					g.PushMatrix(Matrix.ScaleTemporary(1.1f, 1.1f));
				}
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
				
				{		
					Ranking.Draw(g, x, y);
				}
				
				g.PopMatrix();
				
				// The pops run in reverse order of the pushes, which keeps the graphics matrix and
				// blend stacks balanced.
				if (touch) {
					g.PopMatrix();
					g.PopBlendMode();
				}
				
				// The id 3 and value registered here must match the check in OnTouchEvent, or
				// touches on the button are not recognised.
				GameView.AddTouch(g, 3, x + sprite[6] / 2, y + sprite[7] / 2, sprite[4] / 2, sprite[5] / 2, 20180209);
			}
			g.PopOrigin();
		}

		/** 
		 * 画面タッチイベント.  
		*/
		public static bool OnTouchEvent(TouchEvent e)
		{
			TouchComponent component = e.component;

			// Returns false for this button's component, even for touch types that do nothing, and
			// true for any other component.
			if (component.id == 3 && component.value == 20180209)
			{
				int touchType = e.type;

				switch (touchType)
				{
					// 初めてチェックが押された時
					case TouchEvent.START:
						{
							// Only the start of a touch runs the action, so a single press
							// triggers it once.
							DoProcRanking(proc_, type_, value_);
						}
						break;
				}
				return false;
			}

			return true;
		}

		/** 
		 * ランキング表示処理を実行する. 
		 */
		public static void DoProcRanking(int proc, string type = "0", string value = "0")
		{
			RankingForm form = new RankingForm();

			// A proc value with no case here starts no coroutine.
			switch(proc)
			{
				case PROC_TYPE_OPEN:
					main_.StartCoroutine(form.OpenRankPage(type, MyConfig.PID.ToString()));
					break;
				case PROC_TYPE_SET:
					main_.StartCoroutine(form.SetRankData(value, type, MyConfig.PID.ToString()));
					break;
				case PROC_TYPE_SET_VIEW:
					main_.StartCoroutine(form.SetAndViewRankData(value, type, MyConfig.PID.ToString()));
					break;
				case PROC_TYPE_SET_OPEN:
					main_.StartCoroutine(form.SetAndOpenRankData(value, type, MyConfig.PID.ToString()));
					break;
				case PROC_TYPE_SET_OPEN_ALL:
					break;
			}
		}

		/**
		 * ランキングデータ登録処理を実行する.
		 * @param value スコア.
		 * @param type   タイプ.
		 * @param pid   プラットフォームID.
		 * @return イテレータインスタンス.
		 */
		public System.Collections.IEnumerator SetRankData(string value, string type, string pid)
		{
			// Nothing is registered when the user is not logged in, or when the score is empty or
			// "0".
			if(!LoginForm.IsLogined())
			{
				Log.Info("要登录排行榜需要连携开罗账号。");
				yield break;
			}
			if(string.Empty == value || "0" == value)
			{
				Log.Info("没有登录的排行榜。");
				yield break;
			}

			// Thousands separators are removed before sending, so "1,234,567" becomes "1234567".
			string aftValue = value.Replace(",", string.Empty);

			// 暗号化したプラットフォームIDを取得する
			string[] prm = { pid, "2" };
			// Using yield return on the started coroutine waits for the server call to finish, so
			// GetRetOfSrvProc holds this call's result on the next line.
			yield return main_.StartCoroutine(app_.DoProcOnSrv((Config.NUMB_SERVER + "getEncKeyOpenSSL.php"), prm));
			string encPid = IApplication.GetRetOfSrvProc();
			if(string.Empty == encPid)
			{
				msg_ = MyFormBase.LT("发生服务器错误。") + StringUtil.Replace("\n(<0>)", ENC_PID_ERR_01);
				formMan_.Push(SubForm.MakeDialog(msg_));
				yield break;
			}

			// 暗号化したユーザーを取得する
			string[] prm2 = { LoginForm.GetUsrObjId(), "3" };
			yield return main_.StartCoroutine(app_.DoProcOnSrv((Config.NUMB_SERVER + "getEncKeyOpenSSL.php"), prm2));
			string encUsrObjId = IApplication.GetRetOfSrvProc();
			if(string.Empty == encUsrObjId)
			{
				msg_ = MyFormBase.LT("发生服务器错误。") + StringUtil.Replace("\n(<0>)", ENC_USRID_ERR_01);
				formMan_.Push(SubForm.MakeDialog(msg_));
				yield break;
			}

			// ランキングデータの登録を行う。
			string[] prm3 = {encPid, encUsrObjId, type, aftValue};
			yield return main_.StartCoroutine(app_.DoProcOnSrv((Config.NUMB_SERVER + "ranking/accessRankData.php"), prm3));
			// The result goes into the static ret_ rather than a local, because SetAndViewRankData
			// reads it after waiting for this coroutine.
			ret_ = IApplication.GetRetOfSrvProc();

			// Debug  
			Log.Info(ret_);

			if(string.Empty == ret_)
			{
				msg_ = MyFormBase.LT("发生服务器错误。") + StringUtil.Replace("\n(<0>)", ENC_RET_ERR_01);
				formMan_.Push(SubForm.MakeDialog(msg_));
				yield break;
			}
		}

		/**
		 * ランキングデータ登録・排行榜表示処理を実行する.
		 * @param value スコア.
		 * @param type   タイプ.
		 * @param pid   プラットフォームID.
		 * @return イテレータインスタンス.
		 */
		IEnumerator SetAndViewRankData(string value, string type, string pid)
		{
			// ログインしていないと、登録しない
			if(!LoginForm.IsLogined())
			{
				yield break;
			}

			// ret_ is cleared first, so a result left over from an earlier registration cannot
			// open the browser when this registration is skipped or fails early.
			ret_ = string.Empty;
			if("0" != value && string.Empty != value)
			{
				yield return main_.StartCoroutine(SetRankData(value, type, pid));
			}

			if(string.Empty != ret_)
			{
				// The server result is joined to the score with "#"; for example "abc" and "1,200"
				// give "abc#1,200". That string is then encrypted with mode "4" before it goes
				// into the browser URL.
				ret_ = ret_ + "#" + value;

				// 暗号化したランキングデータを取得する
				string[] prm = { ret_, "4" };
				yield return main_.StartCoroutine(
					app_.DoProcOnSrv((Config.NUMB_SERVER + "getEncKeyOpenSSL.php"), prm));
				// The encrypted text is URL-encoded when it is added to the link, so characters
				// such as "+" or "/" reach the page unchanged.
				string encRet = IApplication.GetRetOfSrvProc();
				if(string.Empty == encRet)
				{
					msg_ = MyFormBase.LT("发生服务器错误。") + StringUtil.Replace("\n(<0>)", ENC_RET_ERR_02);
					formMan_.Push(SubForm.MakeDialog(msg_));
					yield break;
				}

				// リンクページを開き、登録完了を表示させる
				Canvas.OpenBrowser(Config.KAIRO_ACOUNT_SERVER + "retSetRanking.php?keyword="
					+ java.net.URLEncoder.Encode(encRet));
				// ret_ is cleared after use so the next call starts empty.
				ret_ = string.Empty;
			}
		}

		/**
		 * スコア登録後ブラウザ起動.
		 * @param value スコア.
		 * @param type   タイプ.
		 * @param pid   プラットフォームID.
		 * @return イテレータインスタンス.
		 */
		public IEnumerator SetAndOpenRankData(string value, string type, string pid)
		{
			// ログインしていないと、登録しない
			if(LoginForm.IsLogined() && "0" != value && string.Empty != value)
			{
				// Waited for, so the page opens once the score is registered.
				yield return main_.StartCoroutine(SetRankData(value, type, pid));
			}

			// The page coroutine is started but not waited on. It runs even when the user is not
			// logged in or no score was given, so the page always opens.
			main_.StartCoroutine(OpenRankPage(type, pid));
			yield break;
		}

		/**
		 * 全ランキングへアクセスする.
		 * @return イテレータインスタンス.
		*/
		public IEnumerator SetAndOpenAllRankData()
		{
			yield break;
		}

		/**
		 * ランキングページを表示する.
		 * @param type   タイプ.
		 * @param pid   プラットフォームID.
		 * @return イテレータインスタンス.
		 */
		public IEnumerator OpenRankPage(string type, string pid)
		{
			// 暗号化したプラットフォームIDを取得する
			string[] prm = { pid, "1" };
			yield return main_.StartCoroutine(app_.DoProcOnSrv((Config.NUMB_SERVER + "getEncKeyOpenSSL.php"), prm));
			string encPid = IApplication.GetRetOfSrvProc();
			if(string.Empty == encPid)
			{
				msg_ = MyFormBase.LT("发生服务器错误。") + StringUtil.Replace("\n(<0>)", ENC_PID_ERR_02);
				formMan_.Push(SubForm.MakeDialog(msg_));
				yield break;
			}
			// When the user is not logged in, the user ID stays empty and keyword2 is sent as an
			// empty value.
			string encUsrObjId = string.Empty;
			// ログイン中は、IDを渡す
			if(LoginForm.IsLogined())
			{
				// 暗号化したユーザーを取得する
				string[] prm2 = { LoginForm.GetUsrObjId(), "3" };
				yield return main_.StartCoroutine(app_.DoProcOnSrv((Config.NUMB_SERVER + "getEncKeyOpenSSL.php"), prm2));
				encUsrObjId = IApplication.GetRetOfSrvProc();
				if(string.Empty == encUsrObjId)
				{
					msg_ = MyFormBase.LT("发生服务器错误。") + StringUtil.Replace("\n(<0>)", ENC_USRID_ERR_02);
					formMan_.Push(SubForm.MakeDialog(msg_));
					yield break;
				}
			}

			// リンクページを開く
			Canvas.OpenBrowser(
				Config.KAIRO_ACOUNT_SERVER + "ranking.php?keyword1="
				+ java.net.URLEncoder.Encode(encPid) + "&keyword2="
				+ java.net.URLEncoder.Encode(encUsrObjId) + "&keyword3=" + type);
		}

		/**
		 * ランキングページを表示する.
		 * @return イテレータインスタンス.
		 */
		public IEnumerator OpenAllRankPage()
		{
			// Unlike OpenRankPage, this method needs no encrypted platform ID; only the optional
			// user ID is passed.
			string encUsrObjId = string.Empty;
			// ログイン中は、IDを渡す
			if(LoginForm.IsLogined())
			{
				// 暗号化したユーザーを取得する
				string[] prm = { LoginForm.GetUsrObjId(), "3" };
				yield return main_.StartCoroutine(app_.DoProcOnSrv((Config.NUMB_SERVER + "getEncKeyOpenSSL.php"), prm));
				encUsrObjId = IApplication.GetRetOfSrvProc();
				if(string.Empty == encUsrObjId)
				{
					msg_ = MyFormBase.LT("发生服务器错误。") + StringUtil.Replace("\n(<0>)", ENC_USRID_ERR_03);
					formMan_.Push(SubForm.MakeDialog(msg_));
					yield break;
				}
			}

			// リンクページを開く
			Canvas.OpenBrowser(
				Config.KAIRO_ACOUNT_SERVER + "scoreRanking.php?keyword=" 
				+ java.net.URLEncoder.Encode(encUsrObjId));
		}

		/** 表示メッセージ */
		private static string msg_ = string.Empty;
		/** 登録結果 */
		private static string ret_ = string.Empty;
	}
}
