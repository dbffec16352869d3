/*
 * Supplies the base Lobi manager with one ranking entry, the high score read from the AppData
 * singleton, and reports itself as global.
 */
using main;
namespace system.lobi {
	
	public class MyLobi: kairo.unity.system.lobi.LobiManager {
		private static bool GLOBAL = true;
		
		private AppData apdat_;
		
		public static int CHAT_NUMBER_GENERAL = 0;
		
		public static int RANKING_NUMBER_HIGHSCORE = 0;
		
		
		private  MyLobi(): base() {
			apdat_ = AppData.GetInstance();
		}
		
		/// <summary>
		/// Each inner array pairs a ranking number with a score, so this yields one pair: {0,
		/// current high score}.
		/// </summary>
		protected override long[][] GetScoreList() {
			return new long[][]{new long[]{RANKING_NUMBER_HIGHSCORE, apdat_.GetHighScore()}};
		}
		
		
		public long[][] GetScoreListExt() {
			return this.GetScoreList();
		}
		
		/// <summary>
		/// Creates the shared instance_ on first call and hides the base GetInstance, so callers
		/// get a MyLobi.
		/// </summary>
		public static new MyLobi GetInstance() {
			if (instance_ == null) {
				instance_ = new MyLobi();
			}
			return (MyLobi) instance_;
		}
		
		protected override bool IsGlobal() {
			return GLOBAL;
		}
	}
}
