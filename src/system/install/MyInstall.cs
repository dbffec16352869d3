/*
 * Sets up the install-bonus manager for this game: the private constructor sets the layout ID, the
 * bonus name and a cap of 999, and GetInstance creates the single instance on first use in the
 * shared instance_ field, which Dispose clears.
 */
using FriendData = system.friend.ui.FriendData;
using system.install.ui;
using kairo.unity.util;
using kairo.common.cfg;

namespace system.install
{

	using JString = java.lang.JString;
	using Vector = java.util.Vector;
	using FormBase = kairo.unity.form.FormBase;

	public class MyInstall : InstallManager
	{

		private MyInstall() : base()
		{
			InstallManager.LAYOUT_ID = 0;
			InstallManager.BONUS_NAME = Language.LT("徽章", "");
			InstallManager.BONUS_MAX = 999;
		}

		internal override int[][] GetBonusItemRateTable()
		{
			int[][] rate = new int[][]
			{
				new int[] {0, 1000},
				new int[] {100, 3000},
			};
			return rate;
		}

		public new static MyInstall GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyInstall();
			}
			return (MyInstall) instance_;
		}

		public static void Dispose()
		{
			instance_ = null;
		}

		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Provisioning runs before the return, and the result is true in every case.
		/// </summary>
		public override bool ExecuteApplyBonus(BonusItem item)
		{
			// 報酬
			Provisioning(item);

			return true;
		}

		public override void Provisioning(BonusItem item)
		{
			base.Provisioning(item);
		}
	}
}
