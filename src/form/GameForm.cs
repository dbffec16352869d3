using kairo.unity.ui;

namespace form
{
	/// <summary>
	/// The port screen (form id 2). BootForm fills its resource packs while loading.
	/// </summary>
	public class GameForm : MyFormBase
	{
		/** 港の表示範囲 (ゲーム座標); 画面の大きさが変わると更新 */
		public static int VIEW_X = 0;
		public static int VIEW_Y = 20;
		public static int VIEW_W = 240;
		public static int VIEW_H = 240;

		/** 港 (記録1-2) */
		public ResourceManager resPort_;
		/** ワーカー (記録1-10) */
		public ResourceManager resWorker_;
		/** カイロ君 (記録1-27) */
		public ResourceManager resKairokun_;
		/** バス (記録1-11) */
		public ResourceManager resBus_;
		/** 電車 (記録1-26) */
		public ResourceManager resTrack_;
		/** チップ (記録1-3) */
		public ResourceManager resChip_;
		/** 季節のチップ (sebId_ 100 以上) */
		public ResourceManager resChipSeason_;
		/** 追加チップ (記録1-28) */
		public ResourceManager resOptChip_;
		/** 船 (記録1-15..23) */
		public ResourceManager[] resShips_ = new ResourceManager[9];

		/** 状態: 2 = 海図 */
		public int state_;
		public int buildEffectWait_;

		public GameForm() : base(2)
		{
		}
	}
}
