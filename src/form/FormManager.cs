/*
 * Runs the stack of forms as a lazily created singleton with a target of 20 frames per second.
 * PreUpdate compares the current top form with the one it recorded the previous time it ran, to
 * set a wait or a touch-block time on sub-forms. Updated advances a shared loop counter, and
 * DoTerminationDialog asks for confirmation before the game ends.
 */
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.form;
using main;
using surface;
using java.util;
using java.lang;

namespace form
{
	/// <summary>
	/// フォームマネージャ
	/// </summary>
	public class FormManager : FormManagerBase
	{
		// フォーム☆
		private static FormManager instance_ = null;

		/// <summary>
		/// Id of the top form recorded by the last PreUpdate; -1 until PreUpdate first runs, so it
		/// matches neither 2 nor 4.
		/// </summary>
		private int lastTopFormId_;

		private int lastTopFormType_;

		private int lastTopFormChara_;

		// ==========================================================================
		/**
		 * 唯一のフォームマネージャを取得する.
		 * @return  FormManager
		 */
		public static FormManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new FormManager();
			}
			return instance_;
		}

		// ==========================================================================
		/**
		 * カウンタ増減.
		 */
		public int loopCounter_;

		// ==========================================================================
		//■以下protectedメソッド■//
		// ========================================================================== 

		/**
		 * 剰余待つ☆
		 */
		private int selectKeyWait_;

		/**
		 * コンストラクタ.
		 * @param   none
		 * @return  none
		 */
		internal FormManager()
		{

			SetTargetFps(20);

			lastTopFormId_ = -1;
			lastTopFormType_ = -1;
		}

		/**
		 * 再張り合わせる☆
		 */
		public override void Resume()
		{
			
			base.Resume();
		}


		// ==========================================================================
		protected override void PreUpdate()
		{
			
			base.PreUpdate();

			FormBase formBase = GetTopForm();


			if (formBase.GetId() == 4)
			{
				// サブフォーム
				SubForm subForm = (SubForm)formBase;

				// When the same type-0 sub-form stays on top but its humanCharaIndex_ has changed,
				// its wait_ is set to 5.
				if ((formBase.GetId() == lastTopFormId_)
					&& (subForm.type_ == 0)
					&& (subForm.type_ == lastTopFormType_)
					&& (subForm.humanCharaIndex_ != lastTopFormChara_))
				{
					subForm.wait_ = 5;
				}

				// A type-0 sub-form that comes right after a form with id 2 records the current
				// time in touchInvalidTime_.
				if ((lastTopFormId_ == 2)
					&& (subForm.type_ == 0))
				{
					subForm.touchInvalidTime_ = JSystem.CurrentTimeMillis();
				}

				lastTopFormType_ = subForm.type_;
				lastTopFormChara_ = subForm.humanCharaIndex_;
			}
			lastTopFormId_ = formBase.GetId();
		}

		// ==========================================================================
		protected override void Updated()
		{
			
			// loopCounter_ wraps to 0 instead of overflowing: from int.MaxValue - 1 the sum is
			// int.MaxValue, whose remainder is 0.
			AppData apdat = AppData.GetInstance();

			// ループカウンタ
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

			base.Updated();
		}

		protected override void PreDraw()
		{
			base.PreDraw();
		}

		protected override void Drawn()
		{
			base.Drawn();
		}

		/**
		 * 終了に伴うダイアログ.
		 */
		protected override bool DoTerminationDialog()
		{
			Dialog dialog = new Dialog(3, Language.LT("确认"));
			dialog.SetText(Language.LT("结束游戏"));
			// Termination goes ahead only when Show returns 4; any other result keeps the game
			// running.
			if (dialog.Show() == 4)
			{
				return true;
			}
			return false;
		}
	}
}
